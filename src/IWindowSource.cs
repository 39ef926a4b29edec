namespace FloatingStatusWindowLibrary
{
    /// <summary>
    /// Contract each floating window's content provider fulfils. WindowSettings is read when
    /// settings are saved and holds the provider's own text; each Has…Menu flag decides whether the
    /// matching ShowSettings, Refresh or ShowAbout action is offered.
    /// </summary>
    public interface IWindowSource
    {
        /// <summary>
        /// ウィンドウ名
        /// </summary>
        string Name { get; }

        /// <summary>
        /// ウィンドウの設定データ
        /// 設定を保存するタイミングに呼ばれる
        /// </summary>
        string WindowSettings { get; set; }

        /// <summary>
        /// アイコン
        /// </summary>
        System.Drawing.Icon Icon { get; }

        /// <summary>
        /// 設定メニューを有効にするかどうか
        /// </summary>
        bool HasSettingsMenu { get; }

        /// <summary>
        /// 再取得メニューを有効にするかどうか
        /// </summary>
        bool HasRefreshMenu { get; }

        /// <summary>
        /// About メニューを有効にするかどうか
        /// </summary>
        bool HasAboutMenu { get; }

        /// <summary>
        /// 設定メニューが使用可能な場合、設定メニューを開いて設定を行う
        /// </summary>
        void ShowSettings();

        /// <summary>
        /// 再取得メニューが使用可能な場合、表示を更新する
        /// </summary>
        void Refresh();

        /// <summary>
        /// About メニューが使用可能な場合、ソフトウェアの情報を表示する
        /// </summary>
        void ShowAbout();
    }
}

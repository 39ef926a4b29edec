/*
 * A topmost window that shows a source's text, plus a tray icon, with one context menu shared by
 * the form, its label and the icon. Every move, resize, lock change, appearance change and close
 * copies the current bounds into the WindowSettings object and writes its XML back to the source.
 * A static list of loaded windows lets the all-windows items and Exit act on each open window.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FloatingStatusWindowLibrary.Properties;
using Microsoft.Win32;

namespace FloatingStatusWindowLibrary
{
    /// <summary>
    /// IWindowSource ごとの最前面のステータス ウィンドウとトレイ アイコン
    /// </summary>
    public class FloatingStatusWindow : Form
    {
        /// <summary>
        /// Per-user Run key; the value is named after the product and holds the quoted executable
        /// path.
        /// </summary>
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        // 開いているウィンドウ
        private static readonly List<FloatingStatusWindow> Windows = new List<FloatingStatusWindow>();

        private readonly IWindowSource source;
        private readonly WindowSettings settings;
        /// <summary>
        /// Fills the whole client area, so it also needs the context menu to catch right-clicks.
        /// </summary>
        private readonly Label label = new Label { Dock = DockStyle.Fill };
        private readonly NotifyIcon notifyIcon;
        /// <summary>
        /// Kept as a field so the Locked setter can keep its check mark in step.
        /// </summary>
        private readonly ToolStripMenuItem lockedItem;

        public FloatingStatusWindow(IWindowSource source)
        {
            this.source = source;
            settings = WindowSettings.Load(source.WindowSettings);
            Text = source.Name;
            TopMost = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Controls.Add(label);

            var menu = new ContextMenuStrip();
            if (source.HasSettingsMenu)
                menu.Items.Add(Resources.ContextMenuSettings, null, (s, e) => source.ShowSettings());
            if (source.HasRefreshMenu)
                menu.Items.Add(Resources.ContextMenuRefresh, null, (s, e) => source.Refresh());
            if (source.HasAboutMenu)
                menu.Items.Add(Resources.ContextMenuAbout, null, (s, e) => source.ShowAbout());

            var windowMenu = new ToolStripMenuItem(Resources.WindowMenu);
            lockedItem = new ToolStripMenuItem(Resources.ContextMenuLocked, null, (s, e) => Locked = !Locked);
            // Writes or removes the registry value and shows the new state on the clicked item.
            var autoStartItem = new ToolStripMenuItem(Resources.ContextMenuAutoStart, null, (s, e) => ((ToolStripMenuItem)s).Checked = AutoStart = !AutoStart);
            windowMenu.DropDownItems.AddRange(new ToolStripItem[] { lockedItem, autoStartItem });
            // Assigning the default rectangle fires the move and resize handlers, which save it.
            windowMenu.DropDownItems.Add(Resources.ContextMenuResetPosition, null, (s, e) => Bounds = new WindowSettings().Bounds);
            windowMenu.DropDownItems.Add(Resources.ContextMenuChangeAppearance, null, (s, e) => ChangeAppearance());
            // 自動起動は他のウィンドウでも変わるので開くたびに読む
            windowMenu.DropDownOpening += (s, e) => autoStartItem.Checked = AutoStart;

            var allWindowsMenu = new ToolStripMenuItem(Resources.AllWindowsMenu);
            allWindowsMenu.DropDownItems.Add(Resources.ContextMenuLock, null, (s, e) => Windows.ForEach(w => w.Locked = true));
            allWindowsMenu.DropDownItems.Add(Resources.ContextMenuUnlock, null, (s, e) => Windows.ForEach(w => w.Locked = false));
            allWindowsMenu.DropDownItems.Add(Resources.ContextMenuClose, null, (s, e) => CloseAll());

            menu.Items.AddRange(new ToolStripItem[] { windowMenu, allWindowsMenu });
            // Each window saves as it closes, before the application is told to exit.
            menu.Items.Add(Resources.ContextMenuExit, null, (s, e) =>
            {
                CloseAll();
                Application.Exit();
            });

            ContextMenuStrip = label.ContextMenuStrip = menu;
            notifyIcon = new NotifyIcon { Icon = source.Icon, Text = source.Name, ContextMenuStrip = menu };

            // 適用中の保存で上書きされる前に位置を取っておく
            var bounds = settings.Bounds;
            Locked = settings.Locked;
            ApplyAppearance();
            // The handlers are attached only after the setup above, and Bounds is assigned last,
            // so the restored rectangle ends up both on screen and in the saved settings.
            LocationChanged += (s, e) => Save();
            SizeChanged += (s, e) => Save();
            Bounds = bounds;
        }

        public void SetText(string text)
        {
            label.Text = text;
        }

        private bool Locked
        {
            get { return settings.Locked; }
            set
            {
                settings.Locked = lockedItem.Checked = value;
                // Locked windows have no border or title bar, so they cannot be dragged or
                // resized; unlocked ones get a sizable tool-window frame.
                FormBorderStyle = value ? FormBorderStyle.None : FormBorderStyle.SizableToolWindow;
                Save();
            }
        }

        /// <summary>
        /// Static because the Run value belongs to the product and user, so every window shares it;
        /// the getter reports false when the key or the value is absent.
        /// </summary>
        private static bool AutoStart
        {
            get
            {
                using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
                    return key?.GetValue(Application.ProductName) != null;
            }
            set
            {
                // CreateSubKey opens the key or creates it; DeleteValue with false does nothing
                // when the value is missing.
                using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
                {
                    if (value)
                        key.SetValue(Application.ProductName, "\"" + Application.ExecutablePath + "\"");
                    else
                        key.DeleteValue(Application.ProductName, false);
                }
            }
        }

        private static void CloseAll()
        {
            // Copied first because each Close removes its window from the list in OnFormClosed.
            foreach (var window in Windows.ToArray())
                window.Close();
        }

        private void ChangeAppearance()
        {
            // The dialog edits the shared settings object in place; only an OK result re-applies
            // and saves it.
            using (var dialog = new ChangeAppearanceWindow(settings))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    ApplyAppearance();
            }
        }

        private void ApplyAppearance()
        {
            label.Font = new Font(settings.FontName, settings.FontSize);
            label.ForeColor = ColorTranslator.FromHtml(settings.ForegroundColor);
            // ContentAlignment values are single bits from TopLeft = 1 to BottomRight = 1024, with
            // each row four bits apart; for Right (2) and Center (1) the shift is 2 + 4 = 6,
            // giving 64, MiddleRight.
            label.TextAlign = (ContentAlignment)(1 << ((int)settings.HorizontalAlignment + 4 * (int)settings.VerticalAlignment));
            label.Padding = new Padding(settings.Padding);
            Save();
        }

        private void Save()
        {
            // The only place settings.Bounds is updated, so the saved bounds change only through
            // Save.
            settings.Bounds = Bounds;
            source.WindowSettings = settings.ToString();
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Registered when first shown rather than when constructed, so only loaded windows
            // take part in the all-windows actions; the tray icon appears at the same time.
            Windows.Add(this);
            notifyIcon.Visible = true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Saved before the window leaves the list; disposing the icon removes it from the
            // tray.
            Save();
            Windows.Remove(this);
            notifyIcon.Dispose();
            base.OnFormClosed(e);
        }
    }
}

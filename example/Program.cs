/*
 * Runs two clock windows from the library in one message loop. Each window is backed by a
 * ClockSource that keeps its window settings in an XML file beside the executable. Main shows each
 * window with the time filled in once, and ends the loop when the last window closes. When no
 * saved file exists, the second window starts 320 pixels right of the first.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FloatingStatusWindowLibrary;

namespace Example
{
    /// <summary>
    /// 現在時刻を表示するソース (設定はソース名のファイルに保存する)
    /// </summary>
    internal class ClockSource : IWindowSource
    {
        /// <summary>
        /// Must be assigned before Refresh is called, since Refresh writes the text through it.
        /// </summary>
        public FloatingStatusWindow Window;

        public ClockSource(string name) => Name = name;

        public string Name { get; }

        private string SettingsFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Name + ".xml");

        public string WindowSettings
        {
            // A missing file yields an empty string, which WindowSettings.Load turns into default
            // settings.
            get => File.Exists(SettingsFile) ? File.ReadAllText(SettingsFile) : "";
            set => File.WriteAllText(SettingsFile, value);
        }

        public Icon Icon => SystemIcons.Information;

        public bool HasSettingsMenu => true;

        public bool HasRefreshMenu => true;

        public bool HasAboutMenu => true;

        public void ShowSettings() => MessageBox.Show("Settings: " + Name);

        public void Refresh() => Window.SetText(Name + " " + DateTime.Now.ToLongTimeString());

        public void ShowAbout() => MessageBox.Show("About: " + Name);
    }

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var open = 0;
            foreach (var name in new[] { "Clock 1", "Clock 2" })
            {
                var source = new ClockSource(name);
                var saved = source.WindowSettings != "";
                // The saved check above has to come before this line, because the window's
                // constructor saves its settings and so creates the file.
                source.Window = new FloatingStatusWindow(source);
                // 初回は二つ目を横に並べる
                if (!saved)
                    source.Window.Left += 320 * open;
                source.Refresh();
                source.Window.FormClosed += (s, e) =>
                {
                    // Counts down on each close; once every window is closed, ExitThread ends the
                    // message loop started by Application.Run.
                    if (--open == 0)
                        Application.ExitThread();
                };
                source.Window.Show();
                open++;
            }
            Application.Run();
        }
    }
}

/*
 * xUnit tests that open real FloatingStatusWindow forms over a fake source and click their
 * context-menu items by text path. Each test checks the result through the window's controls, the
 * registry or the settings string the source received. Tests that reuse one Source see what the
 * previous window saved, since a window reads that string in its constructor.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FloatingStatusWindowLibrary.Properties;
using Microsoft.Win32;
using Xunit;

namespace FloatingStatusWindowLibrary.Tests
{
    public class WindowTests
    {
        private class Source : IWindowSource
        {
            /// <summary>
            /// Settings, Refresh and About add 1, 10 and 100, so the sum shows which actions ran:
            /// 111 means each ran once.
            /// </summary>
            public int Calls;
            /// <summary>
            /// Switches all three menu flags together.
            /// </summary>
            public bool Menus = true;
            public string Name => "test";
            public string WindowSettings { get; set; } = "";
            public Icon Icon => SystemIcons.Information;
            public bool HasSettingsMenu => Menus;
            public bool HasRefreshMenu => Menus;
            public bool HasAboutMenu => Menus;
            public void ShowSettings() => Calls += 1;
            public void Refresh() => Calls += 10;
            public void ShowAbout() => Calls += 100;
        }

        private static FloatingStatusWindow Open(Source source)
        {
            var window = new FloatingStatusWindow(source);
            // Showing runs OnLoad, which adds the window to the shared list that the all-windows
            // items use.
            window.Show();
            return window;
        }

        private static ToolStripMenuItem Item(Form window, params string[] path)
        {
            var items = window.ContextMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (var text in path)
            {
                // Single throws if no item, or more than one, has the text, so a renamed or
                // duplicated entry fails the test here.
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        /// <summary>
        /// Parses whatever the window saved last.
        /// </summary>
        private static WindowSettings Saved(Source source) => WindowSettings.Load(source.WindowSettings);

        [Fact]
        public void WindowShowsTextUnderSourceName()
        {
            var window = Open(new Source());
            window.SetText("hello");
            Assert.Equal("test", window.Text);
            Assert.True(window.TopMost);
            Assert.Equal("hello", window.Controls[0].Text);
            Assert.Same(window.ContextMenuStrip, window.Controls[0].ContextMenuStrip);
            window.Close();
        }

        [Fact]
        public void SourceActionsFollowHasMenuFlags()
        {
            var source = new Source();
            var window = Open(source);
            foreach (var text in new[] { Resources.ContextMenuSettings, Resources.ContextMenuRefresh, Resources.ContextMenuAbout })
                Item(window, text).PerformClick();
            Assert.Equal(111, source.Calls);
            window.Close();

            window = Open(new Source { Menus = false });
            // With no source items, only the window menu, the all-windows menu and Exit remain.
            Assert.Equal(3, window.ContextMenuStrip.Items.Count);
            window.Close();
        }

        [Fact]
        public void SettingsComeBackInNewWindow()
        {
            var source = new Source();
            var window = Open(source);
            Assert.Equal(new WindowSettings().Bounds, window.Bounds);
            window.Bounds = new Rectangle(40, 50, 200, 60);
            // Moving and locking each save at once, so the reopened window reads both back.
            Item(window, Resources.WindowMenu, Resources.ContextMenuLocked).PerformClick();
            window.Close();

            window = Open(source);
            Assert.Equal(new Rectangle(40, 50, 200, 60), window.Bounds);
            Assert.Equal(FormBorderStyle.None, window.FormBorderStyle);
            window.Close();
        }

        [Fact]
        public void LockedAndResetPositionAreSaved()
        {
            var source = new Source();
            var window = Open(source);
            var locked = Item(window, Resources.WindowMenu, Resources.ContextMenuLocked);
            locked.PerformClick();
            Assert.True(locked.Checked && Saved(source).Locked);
            locked.PerformClick();
            // The second click unlocks, clearing the check mark and the saved flag and restoring
            // the frame.
            Assert.False(locked.Checked || Saved(source).Locked);
            Assert.Equal(FormBorderStyle.SizableToolWindow, window.FormBorderStyle);

            window.Location = new Point(300, 300);
            Item(window, Resources.WindowMenu, Resources.ContextMenuResetPosition).PerformClick();
            Assert.Equal(new WindowSettings().Bounds, window.Bounds);
            Assert.Equal(window.Bounds, Saved(source).Bounds);
            window.Close();
        }

        private static string[] RunValues()
        {
            // Reads the real per-user Run key, so this test changes the machine's registry and
            // relies on the second click to remove the value.
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                return key.GetValueNames().Select(name => (string)key.GetValue(name)).ToArray();
        }

        [Fact]
        public void AutoStartWritesAndRemovesRunValue()
        {
            var window = Open(new Source());
            var autoStart = Item(window, Resources.WindowMenu, Resources.ContextMenuAutoStart);
            var path = "\"" + Application.ExecutablePath + "\"";
            autoStart.PerformClick();
            Assert.True(autoStart.Checked);
            Assert.Contains(path, RunValues());
            autoStart.PerformClick();
            Assert.False(autoStart.Checked);
            Assert.DoesNotContain(path, RunValues());
            window.Close();
        }

        [Fact]
        public void AppearanceDialogAppliesOnOkOnly()
        {
            var source = new Source();
            var window = Open(source);
            foreach (var ok in new[] { false, true })
            {
                // ShowDialog の中でタイマーから操作する
                var timer = new Timer { Interval = 50, Enabled = true };
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<Form>().SingleOrDefault(f => f.Text == Resources.ChangeAppearanceWindow);
                    if (dialog == null)
                        return;
                    timer.Stop();
                    // The table's controls alternate caption and field, so the fields sit at odd
                    // indices (size 3, color 5, horizontal 7, vertical 9, padding 11), followed by
                    // OK at 12 and Cancel at 13.
                    var fields = dialog.Controls[0].Controls;
                    ((NumericUpDown)fields[3]).Value = 20;
                    // Set on the button directly, without opening the color dialog.
                    fields[5].BackColor = Color.Red;
                    ((ComboBox)fields[7]).SelectedIndex = 2;
                    ((ComboBox)fields[9]).SelectedIndex = 1;
                    ((NumericUpDown)fields[11]).Value = 10;
                    ((Button)fields[ok ? 12 : 13]).PerformClick();
                };
                var before = source.WindowSettings;
                Item(window, Resources.WindowMenu, Resources.ContextMenuChangeAppearance).PerformClick();
                // The first pass cancels, so the saved string and the default size 12 stay; the
                // second pass clicks OK, and both change.
                Assert.Equal(ok, before != source.WindowSettings);
                Assert.Equal(ok ? 20 : 12, ((Label)window.Controls[0]).Font.Size);
            }
            window.Close();
            // A fresh window built from the saved string shows the values chosen in the OK pass:
            // Right and Center give MiddleRight.
            var label = (Label)Open(source).Controls[0];
            // Compared as ARGB values, so only the color itself matters, not how it is named.
            Assert.Equal(Color.Red.ToArgb(), label.ForeColor.ToArgb());
            Assert.Equal(ContentAlignment.MiddleRight, label.TextAlign);
            Assert.Equal(new Padding(10), label.Padding);
            label.FindForm().Close();
        }

        [Fact]
        public void AllWindowsMenuActsOnEveryWindow()
        {
            var sources = new[] { new Source(), new Source() };
            var windows = sources.Select(Open).ToArray();
            // Lock clicked in the first window and Unlock clicked in the second each reach both
            // windows.
            Item(windows[0], Resources.AllWindowsMenu, Resources.ContextMenuLock).PerformClick();
            Assert.All(sources, s => Assert.True(Saved(s).Locked));
            Item(windows[1], Resources.AllWindowsMenu, Resources.ContextMenuUnlock).PerformClick();
            Assert.All(sources, s => Assert.False(Saved(s).Locked));
            // Cleared so that the assertion below can pass only if closing saved again.
            sources[0].WindowSettings = "";
            Item(windows[0], Resources.AllWindowsMenu, Resources.ContextMenuClose).PerformClick();
            Assert.All(windows, w => Assert.True(w.IsDisposed));
            Assert.NotEqual("", sources[0].WindowSettings);
        }

        [Fact]
        public void ExitClosesAndSavesEveryWindow()
        {
            var sources = new[] { new Source(), new Source() };
            var windows = sources.Select(Open).ToArray();
            sources[0].WindowSettings = "";
            // The top-level Exit item is found by its literal text.
            Item(windows[1], "終了する").PerformClick();
            // Application.Exit の終了メッセージを受け取っておく
            Application.DoEvents();
            Assert.All(windows, w => Assert.True(w.IsDisposed));
            Assert.NotEqual("", sources[0].WindowSettings);
        }
    }
}

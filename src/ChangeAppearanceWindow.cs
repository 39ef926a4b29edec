/*
 * A modal editor for a WindowSettings object. The constructor fills one input per setting from
 * that object. Only the OK button's click handler copies the inputs back into the same object, so
 * Cancel or closing the dialog leaves it unchanged. Both buttons carry a DialogResult, so either
 * click ends ShowDialog, and the OK handler runs before it returns. Inputs are laid out as caption
 * and field pairs in a two-column table.
 */
using System.Drawing;
using System.Windows.Forms;
using FloatingStatusWindowLibrary.Properties;

namespace FloatingStatusWindowLibrary
{
    /// <summary>
    /// 表示の編集画面 (OK で設定に書き込む)
    /// </summary>
    internal class ChangeAppearanceWindow : Form
    {
        public ChangeAppearanceWindow(WindowSettings settings)
        {
            Text = Resources.ChangeAppearanceWindow;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            StartPosition = FormStartPosition.CenterParent;

            // The default DropDown style keeps a saved font name even when it is not in the
            // installed list, and allows typing one.
            var fontName = new ComboBox { Text = settings.FontName };
            foreach (var family in FontFamily.Families)
                fontName.Items.Add(family.Name);
            // Minimum and Maximum are set before Value in the initializer, so a saved size from 1
            // to 200 is accepted; a size outside that range makes the Value assignment throw.
            var fontSize = new NumericUpDown { DecimalPlaces = 1, Minimum = 1, Maximum = 200, Value = (decimal)settings.FontSize };
            // The button's BackColor holds the chosen color; the stored HTML string, such as
            // "Black", is parsed here and written back with ColorTranslator.ToHtml on OK.
            var foregroundColor = new Button { BackColor = ColorTranslator.FromHtml(settings.ForegroundColor) };
            foregroundColor.Click += (s, e) =>
            {
                using (var dialog = new ColorDialog { Color = foregroundColor.BackColor })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        foregroundColor.BackColor = dialog.Color;
                }
            };
            var horizontalAlignment = Choices((int)settings.HorizontalAlignment, Resources.Left, Resources.Center, Resources.Right);
            var verticalAlignment = Choices((int)settings.VerticalAlignment, Resources.Top, Resources.Center, Resources.Bottom);
            // Uses the control's default range of 0 to 100, so the saved padding must fall within
            // it.
            var padding = new NumericUpDown { Value = settings.Padding };

            var ok = new Button { Text = Resources.OK, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = Resources.Cancel, DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) =>
            {
                settings.FontName = fontName.Text;
                settings.FontSize = (float)fontSize.Value;
                settings.ForegroundColor = ColorTranslator.ToHtml(foregroundColor.BackColor);
                // The combo index is cast straight to the enum, so the item order must match the
                // enum's declaration order.
                settings.HorizontalAlignment = (HorizontalAlignment)horizontalAlignment.SelectedIndex;
                settings.VerticalAlignment = (VerticalAlignment)verticalAlignment.SelectedIndex;
                settings.Padding = (int)padding.Value;
            };
            AcceptButton = ok;
            CancelButton = cancel;
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            // With two columns the controls fill row by row, each caption left of its field and OK
            // beside Cancel; the tests reach the fields by these positions (font size at 3, OK at
            // 12, Cancel at 13).
            table.Controls.AddRange(new Control[]
            {
                Caption(Resources.FontName), fontName,
                Caption(Resources.FontSize), fontSize,
                Caption(Resources.ForegroundColor), foregroundColor,
                Caption(Resources.HorizontalAlignment), horizontalAlignment,
                Caption(Resources.VerticalAlignment), verticalAlignment,
                Caption(Resources.Padding), padding,
                ok, cancel,
            });
            Controls.Add(table);
        }

        private static Label Caption(string text)
        {
            return new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left };
        }

        /// <summary>
        /// DropDownList allows no free text, so SelectedIndex stays a valid item index once it is
        /// set from the enum value.
        /// </summary>
        private static ComboBox Choices(int selected, params string[] items)
        {
            var comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            comboBox.Items.AddRange(items);
            comboBox.SelectedIndex = selected;
            return comboBox;
        }
    }
}

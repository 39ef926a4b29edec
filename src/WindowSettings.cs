/*
 * Holds a window's layout and look as public fields that XmlSerializer turns to and from text,
 * with the field initializers as the defaults.
 */
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace FloatingStatusWindowLibrary
{
    public enum HorizontalAlignment { Left, Center, Right }

    public enum VerticalAlignment { Top, Center, Bottom }

    /// <summary>
    /// ウィンドウの位置・大きさ・固定状態・表示の設定 (IWindowSource.WindowSettings にテキストとして保存する)
    /// </summary>
    public class WindowSettings
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(WindowSettings));

        public Rectangle Bounds = new Rectangle(100, 100, 300, 80);
        public bool Locked;
        public string FontName = SystemFonts.DefaultFont.Name;
        public float FontSize = 12;
        public string ForegroundColor = "Black";
        /// <summary>
        /// Both enums default to their first member, Left and Top; their member order is also the
        /// combo index and feeds the alignment bit shift.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment;
        public VerticalAlignment VerticalAlignment;
        public int Padding = 4;

        /// <summary>
        /// 空のテキストは既定値
        /// </summary>
        public static WindowSettings Load(string text)
        {
            // Null or empty text gives defaults; elements missing from the XML keep their
            // initializer values.
            return string.IsNullOrEmpty(text) ? new WindowSettings() : (WindowSettings)Serializer.Deserialize(new StringReader(text));
        }

        public override string ToString()
        {
            var writer = new StringWriter();
            Serializer.Serialize(writer, this);
            return writer.ToString();
        }
    }
}

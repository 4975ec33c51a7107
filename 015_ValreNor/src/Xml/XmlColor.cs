using System.Drawing;
using System.Xml.Serialization;

namespace ValreNor.Xml
{
    /// <summary>
    /// A Color as XmlSerializer can write it: its ARGB value as hex text.
    /// </summary>
    public class XmlColor
    {
        private Color _color = Color.Empty;

        public XmlColor() { }
        public XmlColor(Color color) { _color = color; }

        [XmlText]
        public string Argb
        {
            get { return _color.ToArgb().ToString("X8"); }
            set { _color = Color.FromArgb(int.Parse(value, System.Globalization.NumberStyles.HexNumber)); }
        }

        public static implicit operator Color(XmlColor x) { return x == null ? Color.Empty : x._color; }
        public static implicit operator XmlColor(Color c) { return new XmlColor(c); }
    }
}

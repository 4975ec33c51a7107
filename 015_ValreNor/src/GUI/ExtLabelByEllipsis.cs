/*
 * Label that, when AutoEllipsis is not None, paints its own text: StringLib.Compact shortens Text
 * to fit the area inside Padding, and the result is drawn on one line, placed as TextAlign says;
 * with None the base Label paints as usual.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValreNor.GUI
{
    /// <summary>
    /// Label whose text too long for it is shortened with an ellipsis as AutoEllipsis says.
    /// </summary>
    public class ExtLabelByEllipsis : Label
    {
        private StringLib.EllipsisFormat _autoEllipsis = StringLib.EllipsisFormat.None;

        /// <summary>
        /// Hides Label's bool AutoEllipsis; setting it repaints so the new shortening shows at
        /// once.
        /// </summary>
        public new StringLib.EllipsisFormat AutoEllipsis
        {
            get { return _autoEllipsis; }
            set
            {
                _autoEllipsis = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_autoEllipsis == StringLib.EllipsisFormat.None)
            {
                base.OnPaint(e);
                return;
            }
            Rectangle rect = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
            string text = StringLib.Compact(Text, rect, e.Graphics, Font, _autoEllipsis);
            int align = (int)TextAlign;
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            using (Brush brush = new SolidBrush(ForeColor))
            {
                // ContentAlignment keeps columns in bit groups: 0x111 is every Left value and
                // 0x222 every Center value, so MiddleRight (0x40) falls through to Far.
                format.Alignment = (align & 0x111) != 0 ? StringAlignment.Near : ((align & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far);
                // Rows grow by powers of 16: below 0x10 is the top row, below 0x100 the middle, so
                // MiddleLeft (0x10) gives Center.
                format.LineAlignment = align < 0x10 ? StringAlignment.Near : (align < 0x100 ? StringAlignment.Center : StringAlignment.Far);
                e.Graphics.DrawString(text, Font, brush, rect, format);
            }
        }
    }
}

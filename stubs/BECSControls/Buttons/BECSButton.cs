// Stand-in for BECSControls.Buttons.BECSButton (a painted button of the BECSControls library, not served here): the
// members 007 sets, doing the painting they describe.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BECSControls.Buttons
{
    /// <summary>
    /// A Button painted with a vertical gradient from BackColor to BackColor2, an outer border whose colour follows
    /// the state (normal, focused, mouse over) and an inner border. The image follows the state too (pressed, mouse
    /// over, focused, disabled), Spacing apart from the text.
    /// </summary>
    public class BECSButton : Button
    {
        private bool _mouseOver;
        private bool _pressed;
        private Color _backColor2 = SystemColors.ButtonFace;
        private Color _borderColor = Color.DimGray;
        private Color _borderColorFocus = Color.LightBlue;
        private Color _borderColorMouseOver = Color.Gold;
        private Color _innerBorderColor = Color.LightGray;
        private Color _imageBorderColor = Color.Chocolate;
        private int _spacing = 5;

        public BECSButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw, true);
        }

        public Color BackColor2
        {
            get { return _backColor2; }
            set { _backColor2 = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Invalidate(); }
        }

        public Color BorderColor_Focus
        {
            get { return _borderColorFocus; }
            set { _borderColorFocus = value; Invalidate(); }
        }

        public Color BorderColor_MouseOver
        {
            get { return _borderColorMouseOver; }
            set { _borderColorMouseOver = value; Invalidate(); }
        }

        public Color InnerBorderColor
        {
            get { return _innerBorderColor; }
            set { _innerBorderColor = value; Invalidate(); }
        }

        public Color ImageBorderColor
        {
            get { return _imageBorderColor; }
            set { _imageBorderColor = value; Invalidate(); }
        }

        public bool ImageBorderEnabled { get; set; }

        public bool ImageDropShadow { get; set; }

        public bool TextDropShadow { get; set; }

        public bool FocusRectangleEnabled { get; set; }

        /// <summary>Draws grip dots at the left end, as on a toolbar handle.</summary>
        public bool GripVisible { get; set; }

        /// <summary>Moves image and text one pixel down and right while the button is pressed.</summary>
        public bool OffsetPressedContent { get; set; }

        /// <summary>Stretches the image over the whole button, under the text.</summary>
        public bool StretchImage { get; set; }

        /// <summary>Pixels between the image and the text.</summary>
        public int Spacing
        {
            get { return _spacing; }
            set { _spacing = value; Invalidate(); }
        }

        public Image ImageFocused { get; set; }

        public Image ImageInactive { get; set; }

        public Image ImageMouseOver { get; set; }

        public Image ImagePressed { get; set; }

        /// <summary>Sets the gradient colours and the three border colours at once.</summary>
        public void SetColors(Color backColor, Color backColor2, Color borderColor, Color borderColorFocus, Color borderColorMouseOver)
        {
            BackColor = backColor;
            _backColor2 = backColor2;
            _borderColor = borderColor;
            _borderColorFocus = borderColorFocus;
            _borderColorMouseOver = borderColorMouseOver;
            Invalidate();
        }

        /// <summary>Sets the colours of every BECSButton among the controls, and among their children.</summary>
        public static void SetColors(Control.ControlCollection controls, Color backColor, Color backColor2, Color borderColor,
            Color borderColorFocus, Color borderColorMouseOver)
        {
            foreach (Control control in controls)
            {
                BECSButton button = control as BECSButton;
                if (button != null)
                    button.SetColors(backColor, backColor2, borderColor, borderColorFocus, borderColorMouseOver);
                SetColors(control.Controls, backColor, backColor2, borderColor, borderColorFocus, borderColorMouseOver);
            }
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            _mouseOver = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            _mouseOver = false;
            _pressed = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (mevent.Button == MouseButtons.Left)
            {
                _pressed = true;
                Invalidate();
            }
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            _pressed = false;
            Invalidate();
            base.OnMouseUp(mevent);
        }

        private Image CurrentImage
        {
            get
            {
                if (!Enabled && ImageInactive != null)
                    return ImageInactive;
                if (_pressed && ImagePressed != null)
                    return ImagePressed;
                if (_mouseOver && ImageMouseOver != null)
                    return ImageMouseOver;
                if (Focused && ImageFocused != null)
                    return ImageFocused;
                return Image;
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;
            g.SmoothingMode = SmoothingMode.None;
            var bounds = new Rectangle(0, 0, Width, Height);
            Color top = _pressed ? _backColor2 : BackColor;
            Color bottom = _pressed ? BackColor : _backColor2;
            using (var brush = new LinearGradientBrush(bounds, top, bottom, LinearGradientMode.Vertical))
                g.FillRectangle(brush, bounds);

            Rectangle content = Rectangle.Inflate(bounds, -3, -3);
            if (GripVisible)
            {
                for (int y = content.Top + 2; y < content.Bottom - 2; y += 4)
                {
                    g.FillRectangle(SystemBrushes.ControlDark, content.Left, y, 2, 2);
                    g.FillRectangle(SystemBrushes.ControlLightLight, content.Left + 1, y + 1, 2, 2);
                }
                content.X += 5;
                content.Width -= 5;
            }
            if (OffsetPressedContent && _pressed)
                content.Offset(1, 1);

            Image image = CurrentImage;
            string text = Text;
            Size textSize = string.IsNullOrEmpty(text) ? Size.Empty : TextRenderer.MeasureText(g, text, Font);
            if (image != null && StretchImage)
            {
                g.DrawImage(image, content);
            }
            else if (image != null)
            {
                int width = image.Width + (textSize.Width > 0 ? _spacing + textSize.Width : 0);
                var block = new Rectangle(0, 0, width, System.Math.Max(image.Height, textSize.Height));
                Rectangle placed = Align(block.Size, content, textSize.Width > 0 ? ImageAlign : ContentAlignment.MiddleCenter);
                var imageRect = new Rectangle(placed.X, placed.Y + (placed.Height - image.Height) / 2, image.Width, image.Height);
                if (ImageDropShadow)
                    ControlPaint.DrawImageDisabled(g, image, imageRect.X + 2, imageRect.Y + 2, Color.Transparent);
                if (Enabled || ImageInactive != null)
                    g.DrawImage(image, imageRect);
                else
                    ControlPaint.DrawImageDisabled(g, image, imageRect.X, imageRect.Y, BackColor);
                if (ImageBorderEnabled)
                {
                    using (var pen = new Pen(_imageBorderColor))
                        g.DrawRectangle(pen, imageRect.X - 1, imageRect.Y - 1, imageRect.Width + 1, imageRect.Height + 1);
                }
                content = new Rectangle(imageRect.Right + _spacing, content.Y, System.Math.Max(0, content.Right - imageRect.Right - _spacing), content.Height);
            }
            if (textSize.Width > 0)
            {
                TextFormatFlags flags = ToFlags(image != null && !StretchImage ? ContentAlignment.MiddleLeft : TextAlign) | TextFormatFlags.EndEllipsis;
                if (TextDropShadow)
                    TextRenderer.DrawText(g, text, Font, new Rectangle(content.X + 1, content.Y + 1, content.Width, content.Height), SystemColors.ControlDark, flags);
                TextRenderer.DrawText(g, text, Font, content, Enabled ? ForeColor : SystemColors.GrayText, flags);
            }

            using (var inner = new Pen(_innerBorderColor))
                g.DrawRectangle(inner, 1, 1, Width - 3, Height - 3);
            Color border = _mouseOver ? _borderColorMouseOver : Focused ? _borderColorFocus : _borderColor;
            using (var outer = new Pen(border))
                g.DrawRectangle(outer, 0, 0, Width - 1, Height - 1);
            if (FocusRectangleEnabled && Focused && ShowFocusCues)
                ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(bounds, -3, -3));
        }

        private static Rectangle Align(Size size, Rectangle area, ContentAlignment alignment)
        {
            int x = area.X, y = area.Y;
            if ((alignment & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
                x += (area.Width - size.Width) / 2;
            else if ((alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
                x += area.Width - size.Width;
            if ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
                y += (area.Height - size.Height) / 2;
            else if ((alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
                y += area.Height - size.Height;
            return new Rectangle(new Point(x, y), size);
        }

        private static TextFormatFlags ToFlags(ContentAlignment alignment)
        {
            TextFormatFlags flags = TextFormatFlags.SingleLine;
            if ((alignment & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
                flags |= TextFormatFlags.HorizontalCenter;
            else if ((alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
                flags |= TextFormatFlags.Right;
            if ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
                flags |= TextFormatFlags.VerticalCenter;
            else if ((alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
                flags |= TextFormatFlags.Bottom;
            return flags;
        }
    }
}

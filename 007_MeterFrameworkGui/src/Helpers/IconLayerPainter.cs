/*
 * Builds small icons by stacking layers. Each IconLayerPainter subclass draws one thing onto a
 * shared Graphics at its X/Y offset, and the static builders create a bitmap and call the layers
 * in enumeration order, so later layers cover earlier ones. Every layer receives the background
 * colour even when it is not painted, so it can pick contrasting colours. The subclasses draw a
 * centred character, a two-line frame, a recoloured pictogram or a plain image.
 */
namespace MeterFramework.Gui.Helpers
{
    using System.Collections.Generic;
    using System.Drawing;

    using MeterFramework.Core;

    using ValreNor;

    /// <summary>
    /// Представляет слой иконки.
    /// </summary>
    public abstract class IconLayerPainter
    {
        /// <summary>
        /// Получает или устанавливает координату верхней левой границы рисуемого элемента.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Получает или устанавливает координату верхней левой границы рисуемого элемента.
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// A new Bitmap starts fully transparent, and backColor is never painted here; it only
        /// guides the layers' colour choices. The caller owns the returned image.
        /// </summary>
        public static Image GetTransparentIcon(int width, int height, Color backColor, IEnumerable<IconLayerPainter> layers)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                foreach (var layer in layers)
                {
                    layer.DrawLayer(bmp, backColor, g);
                }
            }
            return bmp;
        }

        /// <summary>
        /// Unlike GetTransparentIcon, this fills the whole bitmap with backColor first, so the
        /// layers draw over an opaque background.
        /// </summary>
        public static Image GetIcon(int width, int height, Color backColor, IEnumerable<IconLayerPainter> layers)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                using (SolidBrush b = new SolidBrush(backColor))
                {
                    g.FillRectangle(b, 0, 0, width, height);
                }

                foreach (var layer in layers)
                {
                    layer.DrawLayer(bmp, backColor, g);
                }
            }

            return bmp;
        }

        /// <summary>
        /// Creates and disposes its own Graphics; use the three-argument overload when a Graphics
        /// is already open.
        /// </summary>
        public void DrawLayer(Image icon, Color background)
        {
            using (Graphics g = Graphics.FromImage(icon))
            {
                DrawLayer(icon, background, g);
            }
        }

        public abstract void DrawLayer(Image icon, Color background, Graphics g);
    }

    public class SymbolPainter : IconLayerPainter
    {
        private Color _LightColor;
        private Color _DarkColor;
        private float _BrightnessThreshold;
        private Font _Font;

        public SymbolPainter(string symbol)
            : this(symbol, new Font("Microsoft Sans Serif", 10), Color.White, Color.Black, 0.5f)
        {
        }

        public SymbolPainter(string symbol, Color color)
            : this(symbol, new Font("Microsoft Sans Serif", 10), color, color, 0.5f)
        {
        }

        public SymbolPainter(string symbol, Color color, int fontSize)
            : this(symbol, new Font("Microsoft Sans Serif", fontSize), color, color, 0.5f)
        {
        }

        /// <summary>
        /// The truncation happens only in this constructor; the Symbol setter stores whatever
        /// string it is given.
        /// </summary>
        public SymbolPainter(string symbol, Font font, Color lightColor, Color darkColor, float threshold)
        {
            Symbol = symbol;
            //Если буква состоит из нескольких символов, то удаляем все кроме первого
            if (Symbol != null)
                if (Symbol.Length > 1)
                    Symbol = Symbol.Remove(1);

            _LightColor = lightColor;
            _DarkColor = darkColor;
            _BrightnessThreshold = threshold;
            _Font = font;
        }

        public string Symbol { get; set; }

        public override void DrawLayer(Image icon, Color background, Graphics g)
        {
            if (string.IsNullOrEmpty(Symbol))
                return;

            // The text colour follows the background: if Utils.GetBrightness of the background is
            // above the threshold, the dark colour is used, otherwise the light one. With the
            // first constructor's defaults, a brightness of 0.8 gives black text and 0.3 gives
            // white.
            using (SolidBrush b = new SolidBrush(Utils.GetBrightness(background) > _BrightnessThreshold ? _DarkColor : _LightColor))
            {
                using (StringFormat f = new StringFormat())
                {
                    f.Alignment = StringAlignment.Center;
                    f.LineAlignment = StringAlignment.Center;
                    // Centre alignment makes this point the middle of the text, so the character
                    // sits at the icon centre shifted by X and Y; a 16x16 icon with X = 1 puts it
                    // at (9, 8).
                    g.DrawString(Symbol, _Font, b, (float)(icon.Width * 0.5 + X), (float)(icon.Height * 0.5 + Y), f);
                }

            }
        }
    }

    public class IconBorderPainter : IconLayerPainter
    {
        private Color BorderColor;
        private int PaddingX;
        private int PaddingY;
        private int Width;
        private Point[] _LinePoints = new Point[4]{new Point(),new Point(),new Point(),new Point()};
        private Point[] _BorderPoints = new Point[4] { new Point(), new Point(), new Point(), new Point() };

        public IconBorderPainter(Color borderColor, int paddingX, int paddingY, int width)
        {
            this.BorderColor = borderColor;
            Color = Color.Green;
            PaddingX = paddingX;
            PaddingY = paddingY;
            Width = width;
        }

        public Color Color { get; set; }

        /// <summary>
        /// Computes two rectangles inset by the padding: the border on the outermost pixels of the
        /// padded area and the line one pixel inside it. For a 16x16 icon with no padding, the
        /// border runs from (0,0) to (15,15) and the line from (1,1) to (14,14), because the last
        /// pixel index is the size minus one.
        /// </summary>
        private void CalcPoints(int iconWidth, int iconHeight)
        {
            _LinePoints[0].X = PaddingX + 1;
            _LinePoints[0].Y = PaddingY + 1;

            _LinePoints[1].X = iconWidth - PaddingX - 2;
            _LinePoints[1].Y = PaddingY + 1;

            _LinePoints[2].X = iconWidth - PaddingX - 2;
            _LinePoints[2].Y = iconHeight - PaddingY - 2;

            _LinePoints[3].X = PaddingX + 1;
            _LinePoints[3].Y = iconHeight - PaddingY - 2;

            _BorderPoints[0].X = PaddingX;
            _BorderPoints[0].Y = PaddingY;

            _BorderPoints[1].X = iconWidth - PaddingX - 1;
            _BorderPoints[1].Y = PaddingY;

            _BorderPoints[2].X = iconWidth - PaddingX - 1;
            _BorderPoints[2].Y = iconHeight - PaddingY - 1;

            _BorderPoints[3].X = PaddingX;
            _BorderPoints[3].Y = iconHeight - PaddingY - 1;
        }

        public override void DrawLayer(Image icon, Color background, Graphics g)
        {
            CalcPoints(icon.Width, icon.Height);

            using (Pen p = new Pen(Color, Width))
            {
                using (Pen bp = new Pen(BorderColor))
                {
                    // The inner line, drawn in Color with a pen of Width, comes first; the
                    // one-pixel BorderColor outline is drawn on top, so it covers a wide line
                    // where the two meet.
                    g.DrawPolygon(p, _LinePoints);
                    g.DrawPolygon(bp, _BorderPoints);
                }
            }
        }
    }

    /// <summary>
    /// Отвечает за отрисовку пиктограмм.
    /// </summary>
    public class PictogramPainter : IconLayerPainter
    {
        private Image _sourceIcon;

        public PictogramPainter(Image sourceIcon)
        {
            _sourceIcon = sourceIcon;
        }

        public override void DrawLayer(Image icon, Color background, Graphics g)
        {
            if (_sourceIcon == null)
                return;

            // The source goes through Utils.ExchangeColors up to three times: black to transparent
            // always, white to black when the background brightness is above 0.5, and red to blue
            // when R is above 0xB0 and B is below it, e.g. (200, 60, 60) but not (200, 60, 200).
            Bitmap bmp = Utils.ExchangeColors(_sourceIcon, Color.Black, Color.Transparent) as Bitmap;

            if (Utils.GetBrightness(background) > 0.5)
            {
                bmp = Utils.ExchangeColors(bmp, Color.White, Color.Black) as Bitmap;
            }

            if (background.R > 0xB0 && background.B < 0xB0)
            {
                bmp = Utils.ExchangeColors(bmp, Color.Red, Color.Blue) as Bitmap;
            }

            // Drawn at native size with its top-left corner at X, Y; unlike SymbolPainter, it is
            // not centred.
            g.DrawImageUnscaled(bmp, X, Y);

        }
    }

    public class ImagePainter : IconLayerPainter
    {
        public ImagePainter(Image image)
        {
            Image = image;
        }

        public Image Image { get; set; }

        public override void DrawLayer(Image icon, Color background, Graphics g)
        {
            g.DrawImageUnscaled(Image, X, Y);
        }
    }
}

/*
 * Draws a frame of two rectangles onto an icon: an outer one-pixel outline in the constructor's
 * border color, and one pixel inside it a line in the settable Color with the given pen width.
 * DrawLayer recomputes both corner sets from the icon size on every call, writing into arrays that
 * are reused between calls. It then draws the inner polygon before the outer one.
 */
using System.Drawing;

namespace ValreNor.Drawing
{
    public class ImageBorderPainter : ImageLayerPainter
    {
        private readonly Color _borderColor;
        private readonly int _paddingX;
        private readonly int _paddingY;
        private readonly int _width;
        /// <summary>
        /// Corner arrays run clockwise from the top-left corner and are overwritten by CalcPoints
        /// on each DrawLayer call.
        /// </summary>
        private readonly Point[] _linePoints = new Point[4];
        private readonly Point[] _borderPoints = new Point[4];

        #region Constructor

        public ImageBorderPainter(Color borderColor, int paddingX, int paddingY, int width)
        {
            this._borderColor = borderColor;
            // Color defaults to green and is separate from the borderColor argument, which only
            // sets the outer outline.
            this.Color = Color.Green;
            this._paddingX = paddingX;
            this._paddingY = paddingY;
            this._width = width;
        }

        #endregion

        #region Public Properties

        public Color Color { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Calculate frame coordinates with the specified padding
        /// </summary>
        /// <param name="iconWidth">icon width</param>
        /// <param name="iconHeight">icon height</param>
        private void CalcPoints(int iconWidth, int iconHeight)
        {
            // Inner corners sit one pixel inside the outer ones; for a 32x32 icon with padding 2,
            // the outer frame runs from (2,2) to (29,29) and the inner one from (3,3) to (28,28).
            _linePoints[0].X = _paddingX + 1;
            _linePoints[0].Y = _paddingY + 1;

            _linePoints[1].X = iconWidth - _paddingX - 2;
            _linePoints[1].Y = _paddingY + 1;

            _linePoints[2].X = iconWidth - _paddingX - 2;
            _linePoints[2].Y = iconHeight - _paddingY - 2;

            _linePoints[3].X = _paddingX + 1;
            _linePoints[3].Y = iconHeight - _paddingY - 2;

            _borderPoints[0].X = _paddingX;
            _borderPoints[0].Y = _paddingY;

            _borderPoints[1].X = iconWidth - _paddingX - 1;
            _borderPoints[1].Y = _paddingY;

            _borderPoints[2].X = iconWidth - _paddingX - 1;
            _borderPoints[2].Y = iconHeight - _paddingY - 1;

            _borderPoints[3].X = _paddingX;
            _borderPoints[3].Y = iconHeight - _paddingY - 1;
        }

        #endregion

        #region Public API

        /// <summary>
        /// Draw border layer
        /// </summary>
        /// <param name="icon">the icon raster</param>
        /// <param name="background">background drawing object</param>
        /// <param name="g">graphics</param>
        public override void DrawLayer(Image icon, Color background, Graphics g)
        {
            CalcPoints(icon.Width, icon.Height);
            using (var pen = new Pen(Color, _width))
            using (var pen1 = new Pen(_borderColor))
            {
                // The outer outline is drawn last, so it paints over any part of the wider inner
                // line that reaches it, since a pen wider than 1 spreads to both sides of its
                // line.
                g.DrawPolygon(pen, _linePoints);
                g.DrawPolygon(pen1, _borderPoints);
            }
        }

        #endregion
    }
}

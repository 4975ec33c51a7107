using System.Drawing;

namespace ValreNor.Drawing
{
    /// <summary>
    /// Draws a fixed image at the layer's position, with no scaling.
    /// </summary>
    public class ImagePainter : ImageLayerPainter
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="image">drawing object</param>
        public ImagePainter(Image image)
        {
            Image = image;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the drawing object
        /// </summary>
        public Image Image { get; set; }

        #endregion

        #region Public API

        /// <summary>
        /// Draw center icon
        /// </summary>
        /// <param name="icon">icon raster</param>
        /// <param name="background">background drawing object</param>
        /// <param name="g">graphics</param>
        public override void DrawLayer(Image icon, Color background, Graphics g)
        {
            // Draws the image at its native size. The background argument is not used here.
            g.DrawImageUnscaled(Image, X, Y);
        }

        #endregion
    }
}

using System.Drawing;

namespace ValreNor.Drawing
{
    /// <summary>
    /// Функции рисования: смешение цветов, составные картинки, рамки.
    /// </summary>
    public static class DrawLib
    {
        /// <summary>
        /// Mixes percent of color2 into color1: 0 gives color1, 100 gives color2.
        /// </summary>
        public static Color Blend(Color color1, Color color2, int percent)
        {
            return LinearBlend(color1, color2, percent / 100.0);
        }

        public static Color LinearBlend(Color color1, Color color2, double part)
        {
            part = MathLib.Bound(part, 0.0, 1.0);
            return Color.FromArgb(
                MathLib.RoundToInt32(color1.A + (color2.A - color1.A) * part),
                MathLib.RoundToInt32(color1.R + (color2.R - color1.R) * part),
                MathLib.RoundToInt32(color1.G + (color2.G - color1.G) * part),
                MathLib.RoundToInt32(color1.B + (color2.B - color1.B) * part));
        }

        /// <summary>
        /// One picture holding the small image and, gap pixels to its right, the large one; both are
        /// centred vertically.
        /// </summary>
        public static Image ComposeImages(Image small, Image large, int gap)
        {
            int height = System.Math.Max(small.Height, large.Height);
            Bitmap result = new Bitmap(small.Width + gap + large.Width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(small, 0, (height - small.Height) / 2, small.Width, small.Height);
                g.DrawImage(large, small.Width + gap, (height - large.Height) / 2, large.Width, large.Height);
            }
            return result;
        }

        /// <summary>
        /// Corners of the line that a pen of the given width draws so that the whole line stays
        /// inside rect.
        /// </summary>
        public static Point[] GetBorderPoints(Rectangle rect, int width)
        {
            int near = width / 2;
            int far = (width - 1) / 2 + 1;
            return new[]
            {
                new Point(rect.Left + near, rect.Top + near),
                new Point(rect.Right - far, rect.Top + near),
                new Point(rect.Right - far, rect.Bottom - far),
                new Point(rect.Left + near, rect.Bottom - far)
            };
        }
    }
}

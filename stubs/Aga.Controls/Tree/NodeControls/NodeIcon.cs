// Stand-in for Aga.Controls.Tree.NodeControls.NodeIcon and NodeStateIcon (TreeViewAdv icon cells, not served here).
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>Draws the Image that DataPropertyName names, at its own size (ImageScaleMode.Clip), centred in the row.</summary>
    public class NodeIcon : BindableControl
    {
        public ImageScaleMode ScaleMode { get; set; }

        internal virtual Image GetIcon(TreeNodeAdv node)
        {
            return GetValue(node) as Image;
        }

        internal override int MeasureWidth(TreeNodeAdv node, DrawContext context)
        {
            Image image = GetIcon(node);
            return image != null ? image.Width : 0;
        }

        internal override void Draw(TreeNodeAdv node, DrawContext context, Rectangle bounds)
        {
            Image image = GetIcon(node);
            if (image == null)
                return;
            Graphics g = context.Graphics;
            Region clip = g.Clip;
            g.SetClip(bounds);
            g.DrawImage(image, bounds.X, bounds.Y + (bounds.Height - image.Height) / 2, image.Width, image.Height);
            g.Clip = clip;
        }
    }

    /// <summary>
    /// A NodeIcon that, where the node gives no image, shows its state: a folder (open or closed) for a node with
    /// children, a page for a leaf.
    /// </summary>
    public class NodeStateIcon : NodeIcon
    {
        private static readonly Image Leaf = DrawGlyph(false, false);
        private static readonly Image Opened = DrawGlyph(true, true);
        private static readonly Image Closed = DrawGlyph(true, false);

        internal override Image GetIcon(TreeNodeAdv node)
        {
            Image image = base.GetIcon(node);
            if (image != null)
                return image;
            if (node.IsLeaf)
                return Leaf;
            return node.IsExpanded ? Opened : Closed;
        }

        private static Image DrawGlyph(bool folder, bool open)
        {
            var bitmap = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                if (folder)
                {
                    g.FillRectangle(Brushes.Goldenrod, 1, 3, 6, 2);
                    g.FillRectangle(open ? Brushes.Khaki : Brushes.Gold, 1, 5, 14, 9);
                    g.DrawRectangle(Pens.DarkGoldenrod, 1, 5, 13, 8);
                }
                else
                {
                    g.FillRectangle(Brushes.White, 3, 1, 10, 14);
                    g.DrawRectangle(Pens.Gray, 3, 1, 9, 13);
                    for (int y = 4; y < 13; y += 3)
                        g.DrawLine(Pens.Silver, 5, y, 10, y);
                }
            }
            return bitmap;
        }
    }
}

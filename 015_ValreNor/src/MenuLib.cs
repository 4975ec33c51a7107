/*
 * Finds or creates a chain of menu items from a slash-separated path and returns the deepest one.
 * Each level reuses the first existing item whose Text equals that segment, or else appends a new
 * one; for example, "File/Open" called twice yields one File item holding one Open item.
 */
using System.Linq;
using System.Windows.Forms;

namespace ValreNor
{
    public static class MenuLib
    {
        public static ToolStripMenuItem AddMenuPath(this ToolStripItemCollection rootCollection, string path)
        {
            var paths = path.Split('/');
            var root = rootCollection.OfType<ToolStripMenuItem>().FirstOrDefault(item => item.Text == paths[0]);
            if (root == null)
            {
                root = new ToolStripMenuItem(paths[0]);
                rootCollection.Add(root);
            }

            for (int i = 1; i < paths.Length; i++)
            {
                var item = root.DropDownItems.OfType<ToolStripMenuItem>().FirstOrDefault(item1 => item1.Text == paths[i]);
                if (item == null)
                {
                    item = new ToolStripMenuItem(paths[i]);
                    root.DropDownItems.Add(item);
                }
                root = item;
            }

            return root;
        }
    }
}

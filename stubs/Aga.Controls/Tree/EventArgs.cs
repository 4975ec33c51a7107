// Stand-in for the event argument types of Aga.Controls.Tree (TreeViewAdv, not served here).
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree
{
    /// <summary>What a node control draws with.</summary>
    public struct DrawContext
    {
        public Graphics Graphics { get; set; }
        public Font Font { get; set; }
        public DrawSelectionMode DrawSelection { get; set; }
    }

    /// <summary>A mouse event on a node, in the tree's client coordinates. Handled stops the tree's own handling.</summary>
    public class TreeNodeAdvMouseEventArgs : MouseEventArgs
    {
        public TreeNodeAdvMouseEventArgs(MouseEventArgs args, TreeNodeAdv node)
            : base(args.Button, args.Clicks, args.X, args.Y, args.Delta)
        {
            Node = node;
        }

        public TreeNodeAdv Node { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>Gives the tool tip of a node control; the tree shows none while its provider is null.</summary>
    public interface IToolTipProvider
    {
        string GetToolTip(TreeNodeAdv node, NodeControls.NodeControl nodeControl);
    }
}

namespace Aga.Controls.Tree.NodeControls
{
    public class NodeEventArgs : System.EventArgs
    {
        public NodeEventArgs(TreeNodeAdv node)
        {
            Node = node;
        }

        public TreeNodeAdv Node { get; private set; }
    }

    /// <summary>Asks the handler for a value about a node (shown, editable); Value holds the default on entry.</summary>
    public class NodeControlValueEventArgs : NodeEventArgs
    {
        public NodeControlValueEventArgs(TreeNodeAdv node)
            : base(node)
        {
        }

        public object Value { get; set; }
    }

    /// <summary>Lets the handler change the colour a node's text is drawn in.</summary>
    public class DrawEventArgs : NodeEventArgs
    {
        public DrawEventArgs(TreeNodeAdv node, DrawContext context, Color textColor)
            : base(node)
        {
            Context = context;
            TextColor = textColor;
        }

        public DrawContext Context { get; private set; }

        public Color TextColor { get; set; }
    }
}

// Stand-in for Aga.Controls.Tree.TreeModel (TreeViewAdv's plain model, not served here).
using System;
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// A tree of Node objects under an invisible Root; Nodes are the first-level nodes.
    /// </summary>
    public class TreeModel
    {
        private readonly Node _root;

        public TreeModel()
        {
            _root = new Node();
            _root.Model = this;
        }

        public Node Root
        {
            get { return _root; }
        }

        public Collection<Node> Nodes
        {
            get { return _root.Nodes; }
        }

        /// <summary>Raised when a node is added, removed or renamed anywhere in the tree.</summary>
        internal event EventHandler Changed;

        internal void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }
}

// Stand-in for Aga.Controls.Tree.TreeNodeAdv (a node as TreeViewAdv shows it, not served here).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// The view's node for one model node (Tag). It keeps its expanded state while the model changes around it.
    /// </summary>
    public class TreeNodeAdv
    {
        private readonly TreeViewAdv _tree;
        internal readonly List<TreeNodeAdv> ChildList = new List<TreeNodeAdv>();
        private readonly ReadOnlyCollection<TreeNodeAdv> _children;
        private bool _isExpanded;

        internal TreeNodeAdv(TreeViewAdv tree, object tag)
        {
            _tree = tree;
            Tag = tag;
            _children = new ReadOnlyCollection<TreeNodeAdv>(ChildList);
        }

        public object Tag { get; private set; }

        public TreeNodeAdv Parent { get; internal set; }

        public ReadOnlyCollection<TreeNodeAdv> Children
        {
            get
            {
                _tree.SyncWithModel();
                return _children;
            }
        }

        public TreeNodeAdv PreviousNode
        {
            get
            {
                if (Parent == null)
                    return null;
                int index = Parent.ChildList.IndexOf(this);
                return index > 0 ? Parent.ChildList[index - 1] : null;
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                _tree.OnExpandedChanged(this);
            }
        }

        public void Expand()
        {
            IsExpanded = true;
        }

        public bool IsSelected
        {
            get { return _tree.SelectedNode == this; }
        }

        internal int Level
        {
            get
            {
                int level = 0;
                for (TreeNodeAdv node = Parent; node != null; node = node.Parent)
                    level++;
                return level;
            }
        }

        internal bool IsLeaf
        {
            get
            {
                Node node = Tag as Node;
                return node != null && node.IsLeaf;
            }
        }
    }
}

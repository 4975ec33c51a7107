// Stand-in for Aga.Controls.Tree.Node (TreeViewAdv's model node, not served here): text, children, parent, tag.
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// A node of a TreeModel. Adding to or removing from Nodes tells the model, so a tree view on it follows.
    /// </summary>
    public class Node
    {
        private readonly NodeCollection _nodes;
        private Node _parent;
        private string _text;
        internal TreeModel Model;

        public Node()
            : this(string.Empty)
        {
        }

        public Node(string text)
        {
            _text = text;
            _nodes = new NodeCollection(this);
        }

        public virtual string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                NotifyModel();
            }
        }

        public virtual bool IsLeaf
        {
            get { return false; }
        }

        public Collection<Node> Nodes
        {
            get { return _nodes; }
        }

        public Node Parent
        {
            get { return _parent; }
        }

        public object Tag { get; set; }

        private void NotifyModel()
        {
            Node node = this;
            while (node._parent != null)
                node = node._parent;
            if (node.Model != null)
                node.Model.OnChanged();
        }

        private class NodeCollection : Collection<Node>
        {
            private readonly Node _owner;

            public NodeCollection(Node owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, Node item)
            {
                // A node has one parent: adding it here takes it out of its old collection.
                if (item._parent != null)
                    item._parent.Nodes.Remove(item);
                item._parent = _owner;
                base.InsertItem(index, item);
                _owner.NotifyModel();
            }

            protected override void RemoveItem(int index)
            {
                this[index]._parent = null;
                base.RemoveItem(index);
                _owner.NotifyModel();
            }

            protected override void SetItem(int index, Node item)
            {
                this[index]._parent = null;
                item._parent = _owner;
                base.SetItem(index, item);
                _owner.NotifyModel();
            }

            protected override void ClearItems()
            {
                foreach (Node node in this)
                    node._parent = null;
                base.ClearItems();
                _owner.NotifyModel();
            }
        }
    }
}

/*
 * Adapts a BaseTreeNode for display in an Aga.Controls.Tree model. It pairs the source node with
 * the id it is stored under and an optional localized caption. Text shows the translation when
 * there is one and the id otherwise, and setting Text renames the entry inside the parent's source
 * node. IsLeaf and Icon are taken from the source node and its type.
 */
using System;
using System.Drawing;
using Aga.Controls.Tree;
using Altalia.Globalization;
using BrireDex.Properties;
using ValreNor;

namespace BrireDex.Theme
{
    public class TreeNodeNode : Node
    {
        private BaseTreeNode _SourceNode;
        private string _id;
        private LocalizSentence _localization;

        public TreeNodeNode(string id, BaseTreeNode srcNode, LocalizSentence localization)
        {
            // A null source is rejected here, so SourceNode, IsLeaf and Icon can dereference it
            // without checks.
            if (srcNode == null) throw new ArgumentNullException("srcNode");
            _SourceNode = srcNode;
            _id = id;
            _localization = localization;
        }

        public TreeNodeNode(string id, BaseTreeNode srcNode)
            : this(id, srcNode, null)
        {
        }

        public BaseTreeNode SourceNode
        {
            get { return _SourceNode; }
        }

        public string ID
        {
            get { return _id; }
        }

        public override string Text
        {
            get
            {
                if (_localization != null)
                    return _localization.GetTranslation();
                else
                    return _id;
            }
            set
            {
                // Renaming moves the source node to the new id in its parent group, so the theme keeps the
                // name; the caption then shows the id. The root has no parent group and changes only its caption.
                TreeNodeNode parent = Parent as TreeNodeNode;
                // The value != _id guard matters because Add followed by Remove under the same key
                // would delete the entry that was just re-added.
                if (parent != null && value != _id)
                {
                    parent.SourceNode.Add(value, _SourceNode);
                    parent.SourceNode.Remove(_id);
                }
                _id = value;
                // Dropping the localization makes the getter return the new id from now on.
                _localization = null;
                base.Text = value;
            }
        }

        public override bool IsLeaf
        {
            get
            {
                return _SourceNode.IsLeaf;
            }
        }

        public Image Icon
        {
            get
            {
                if (SourceNode.IsLeaf)
                {
                    if (SourceNode is ThemeFontV3) return Resources.FontIco_16px;
                    else if (SourceNode is ThemePenV3) return Resources.ColorLineIco_16px;
                    else if (SourceNode is ThemeColorV3) return Resources.ColorBandsIco_16px;
                    // Leaf types without their own icon get the generic document icon; group nodes
                    // return null.
                    return Resources.DocumentIco_16px;
                }
                return null;
            }
        }
    }
}

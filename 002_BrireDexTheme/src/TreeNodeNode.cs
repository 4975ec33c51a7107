using System;
using System.Drawing;
using Aga.Controls.Tree;
using Libraries.Globalization;
using BrireDex.Properties;
using ValreNor.GDI;

namespace BrireDex.Theme
{
    /// <summary>
    /// Tree view adapter over a theme tree node. The source node is required; the id and the
    /// localization may be null.
    /// </summary>
    public class TreeNodeNode : Node
    {
        private BaseTreeNode _SourceNode;
        private string _id;
        private LocalizSentence _localization;

        public TreeNodeNode(string id, BaseTreeNode srcNode, LocalizSentence localization)
        {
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

        public override string Text
        {
            get
            {
                // A localized caption wins over the raw id. The id is shown only when no sentence
                // was given.
                if (_localization != null)
                    return _localization.GetTranslation();
                else
                    return _id;
            }
        }

        public override bool IsLeaf
        {
            get
            {
                return _SourceNode.IsLeaf;
            }
        }

        /// <summary>
        /// Non-leaf nodes get no icon. A leaf of any type not listed here falls back to the generic
        /// document icon.
        /// </summary>
        public Image Icon
        {
            get
            {
                if (SourceNode.IsLeaf)
                {
                    if (SourceNode is ThemeFontV3) return Resources.FontIco_16px;
                    else if (SourceNode is ThemePenV3) return Resources.ColorLineIco_16px;
                    else if (SourceNode is ThemeColorV3) return Resources.ColorBandsIco_16px;
                    return Resources.DocumentIco_16px;
                }
                return null;
            }
        }
    }
}

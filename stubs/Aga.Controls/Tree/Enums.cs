// Stand-in for the enums of Aga.Controls.Tree (TreeViewAdv, not served here) that its users name.
using System;

namespace Aga.Controls.Tree
{
    /// <summary>Which grid lines the tree draws between rows and columns.</summary>
    [Flags]
    public enum GridLineStyle
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2
    }

    /// <summary>How a node icon fits its cell; Clip draws the image at its own size, cut to the cell.</summary>
    public enum ImageScaleMode
    {
        Clip
    }

    /// <summary>How the selected node is being drawn: not at all, as in a focused tree, or as in an unfocused one.</summary>
    public enum DrawSelectionMode
    {
        None,
        Active,
        Inactive
    }
}

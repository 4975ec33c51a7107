using System;
using System.Linq;

namespace Altalia.Themes
{
    //Horizontal label anchoring
    [Flags]
    public enum AnchorX
    {
        //LeftAlign
        Left = 1,
        //Center
        Center = 2,
        //RightAlign
        Right = 4
    }

    //Vertical label anchoring
    [Flags]
    public enum AnchorY
    {
        //BottomAlign
        Bottom = 8,
        //Middle
        Middle = 16,
        //TopAlign
        Top = 32
    }

    //Full label anchoring
    //Unique flags from AnchorX & AnchorY
    public enum AnchorXY
    {
        /// <summary>
        /// The X flags (1, 2, 4) and Y flags (8, 16, 32) use separate bits, so each combined value
        /// is unique and either part can be masked back out.
        /// </summary>
        Undefined = 0,
        //Horizontal - LeftAlign, Vertical - BottomAlign
        LeftBottom = AnchorX.Left | AnchorY.Bottom,
        //Horizontal - LeftAlign, Vertical - Middle
        LeftMiddle = AnchorX.Left | AnchorY.Middle,
        //Horizontal - LeftAlign, Vertical - TopAlign
        LeftTop = AnchorX.Left | AnchorY.Top,
        //Horizontal - Center, Vertical - BottomAlign
        CenterBottom = AnchorX.Center | AnchorY.Bottom,
        //Horizontal - Center, Vertical - Middle
        CenterMiddle = AnchorX.Center | AnchorY.Middle,
        //Horizontal - Center, Vertical - TopAlign
        CenterTop = AnchorX.Center | AnchorY.Top,
        //Horizontal - RightAlign, Vertical - BottomAlign
        RightBottom = AnchorX.Right | AnchorY.Bottom,
        //Horizontal - RightAlign, Vertical - Middle
        RightMiddle = AnchorX.Right | AnchorY.Middle,
        //Horizontal - RightAlign, Vertical - TopAlign
        RightTop = AnchorX.Right | AnchorY.Top
    }
}

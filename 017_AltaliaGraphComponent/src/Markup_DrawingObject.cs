/*
 * Defines the stages at which an object can be painted relative to the grid, graphs and markers,
 * and the draw-and-restyle contract such objects implement.
 */
using Altalia.DoubleBufferPanel;
using Altalia.Themes;
using System.Drawing;

namespace Altalia.GraphComponent
{
    public enum DrawingOrder
    {
        BeforeGrid,
        AfterGridBeforeGraphs,
        AfterGraphsBeforeMarkers,
        AfterMarkers,
        MaxIndex
    }

    public interface IDrawingObject
    {
        void Draw(DrawBuffer g, Rectangle clipRectangle);

        void UpdateStyleFromTheme(Theme theme);
    }

}

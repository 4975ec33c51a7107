namespace Altalia.GraphComponent.Graph.Marker;
using System.Drawing;

/// <summary>
/// A set of marker parameters in view pixels.
/// </summary>
public struct MarkerViewInfo
{
    /// <summary>
    /// All positions are in view pixels. MarkerPos is the data point, while TextRect and TextPos
    /// are derived from the anchor and text size.
    /// </summary>
    public GraphWrapper GraphWrapper;
    /// <summary>
    /// A point in view coordinates corresponding to marker position in graph data.
    /// </summary>
    public Point MarkerPos;
    /// <summary>
    /// A point in view coordinates to start text drawing (taking in account alignment).
    /// </summary>
    public Point TextPos;
    /// <summary>
    /// A rectangle in view coordinates where the text frame corresponding to the marker is located.
    /// </summary>
    public Rectangle TextRect;

    /// <summary>
    /// When the marker is not visible, GetMarkerViewInfo sets TextPos to (-1, -1) and TextRect to
    /// an empty rectangle at (-1, -1).
    /// </summary>
    public MarkerViewInfo(GraphWrapper graph, Point markerPos, Point textPos, Rectangle textRect)
    {
        GraphWrapper = graph;
        MarkerPos = markerPos;
        TextPos = textPos;
        TextRect = textRect;
    }
}

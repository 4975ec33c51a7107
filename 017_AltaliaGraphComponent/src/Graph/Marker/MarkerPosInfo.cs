/*
 * Holds a marker candidate in plotter data units, together with the graph it lies on and the
 * point's index. It can be built from a raw position, with the anchor defaulting to CenterTop, or
 * from an existing Marker, copying its point, anchor and caption.
 */
namespace Altalia.GraphComponent.Graph.Marker;

using Altalia.Common;
using Themes;

/// <summary>
/// A set of marker position parameters in plotter's units.
/// </summary>
public class MarkerPosInfo
{
    public GraphWrapper ConnectedGraph;
    public BrushDescr? MarkerBrushOverride;
    // ReSharper disable once MemberCanBePrivate.Global
    public PointD Position;
    public long PointIndex;
    public bool ForbidStaticMarkerCreation;
    public string? Text;
    public AnchorXY Anchor;

    public MarkerPosInfo(PointD position, GraphWrapper graph, long pointIndex)
    {
        Position = position;
        ConnectedGraph = graph;
        PointIndex = pointIndex;
        Anchor = AnchorXY.CenterTop;
    }

    /// <summary>
    /// Text stays null in the other constructor.
    /// </summary>
    public MarkerPosInfo(Marker marker, GraphWrapper graph, long pointIndex): this(
        new PointD(marker.X, marker.Y), graph, pointIndex)
    {
        Anchor = marker.Anchor;
        Text = marker.Caption;
    }
}

namespace Altalia.GraphComponent.Graph.Plotter;


using Altalia.Common;
using Axes;
using Marker;

using Point = System.Drawing.Point;

/// <inheritdoc />
public class SubPlotterMarkersIgnore : SubPlotterIntf
{
    /// <inheritdoc cref="SubPlotterIntf.SubPlotterIntf"/>
    public SubPlotterMarkersIgnore(Plotter subPlotter) : base(subPlotter)
    {
    }

    /// <inheritdoc />
    public override SubPlotterIntf Clone()
        => new SubPlotterMarkersIgnore((Plotter)Plotter.Clone());
    
    /// <inheritdoc />
    public override bool FindNearestPoint
        (IPlotter parentPlotter, Point ptCur, Axis xAxis, GraphWrapper connectedGraph, int spyX, int spyY
        , out MarkerPosInfo pos, out int dist2)
        => parentPlotter.FindNearestPoint(ptCur, xAxis, connectedGraph, spyX, spyY, null, out pos, out dist2);
}

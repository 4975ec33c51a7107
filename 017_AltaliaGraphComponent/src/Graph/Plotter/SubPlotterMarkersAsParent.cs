namespace Altalia.GraphComponent.Graph.Plotter;

using System;

using Altalia.Common;
using Axes;
using Marker;

using Point = System.Drawing.Point;

/// <summary>
/// Sub-plotter that uses currently selected signal of parent plotter (i.e. <see cref="IPlotter"/> from chart options)
/// IMPORTANT: to be able to switch the signal of parent plotter, you MUST create your own <see cref="ExtraSignaledPlotter"/>
/// descendant (NOT just plain <see cref="ExtraSignaledPlotter"/>) which overrides <see cref="Plotter.CurrentSignalName"/> property
/// (or other methods used for selecting, e.g. CreateDataSignalList).
/// </summary>
public class SubPlotterMarkersAsParent : SubPlotterIntf
{
    private string? _SignalNameOverride;
    /// <summary>
    /// Optional SubPlotter signal override. If set, the signal is used instead of the currently selected parent's signal.
    /// </summary>
    public string? SignalNameOverride { get => _SignalNameOverride;
        set => _SignalNameOverride = value; }

    /// <summary>
    /// Decides ties only: when both searches succeed at the same squared distance, true returns the
    /// parent's point and false returns this plotter's point.
    /// </summary>
    private readonly bool _ParentPrirityHigher;

    /// <inheritdoc cref="SubPlotterIntf.SubPlotterIntf"/>
    public SubPlotterMarkersAsParent(Plotter subPlotter, bool parentPrirityHigher = true
        , string? signalNameOverride = null) : base(subPlotter)
    {
        SignalNameOverride = signalNameOverride;
        _ParentPrirityHigher = parentPrirityHigher;
    }

    /// <inheritdoc />
    public override SubPlotterIntf Clone()
        => new SubPlotterMarkersAsParent((Plotter)Plotter.Clone(), _ParentPrirityHigher, SignalNameOverride);

    /// <inheritdoc />
    public override bool FindNearestPoint
        (IPlotter parentPlotter, Point ptCur, Axis xAxis, GraphWrapper connectedGraph, int spyX, int spyY
        , out MarkerPosInfo pos, out int dist2)
    {
        // Both searches always run, even if one is expected to fail, because the result is picked
        // by comparing their squared distances.
        var parentSucceeded = parentPlotter.FindNearestPoint
            (ptCur, xAxis, connectedGraph, spyX, spyY, null, out var parentMarkerPos
            , out var distParentSqr);
        // Unlike the parent search, this one passes SignalNameOverride, so a null override falls
        // back to whatever signal this plotter selects itself.
        var thisSucceeded = Plotter.FindNearestPoint(
            ptCur, xAxis, connectedGraph, spyX, spyY, SignalNameOverride
            , out var thisMarkerPos, out var distMarkerSqr);

        // When neither search succeeds, pos is left null and dist2 is Int32.MaxValue, so callers
        // must check the return value before using pos.
        if (!parentSucceeded)
        {
            if (!thisSucceeded)
            {
                pos = null!;
                dist2 = Int32.MaxValue;
                return false;
            }
            pos = thisMarkerPos;
            dist2 = distMarkerSqr;
            return true;
        }

        if (!thisSucceeded)
        {
            pos = parentMarkerPos;
            dist2 = distParentSqr;
            return true;
        }

        // Distances are squared pixel distances, so comparing them directly picks the nearer point
        // without taking a square root.
        if (distMarkerSqr < distParentSqr)
        {
            pos = thisMarkerPos;
            dist2 = distMarkerSqr;
        }
        else if (distMarkerSqr > distParentSqr)
        {
            pos = parentMarkerPos;
            dist2 = distParentSqr;
        }
        else
        {
            if (_ParentPrirityHigher)
            {
                pos = parentMarkerPos;
                dist2 = distParentSqr;
            }
            else
            {
                pos = thisMarkerPos;
                dist2 = distMarkerSqr;
            }
        }

        return true;
    }
}

/*
 * Describes a disposable, clonable plotter for one data series. It reports its full_data_range,
 * full_sensor_range and point count, and refreshes cached data for an X axis with abort support.
 * It draws into a buffer within a window rectangle, finds the point nearest a cursor for a marker
 * and fills that marker's text. It also carries line style, colour and theme pen settings.
 */
using System;
using System.Drawing;
using Altalia.DoubleBufferPanel;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Plotter;
using Altalia.GraphComponent.Signals;
using Altalia.GraphComponent.Table;
using Altalia.Signals;
using Altalia.Themes;
using Altalia.GraphComponent.Graph.Marker;

namespace Altalia.GraphComponent.Graph.Plotter
{
    public interface IPlotter : IDisposable
    {
        IPlotter Clone();
        bool FindNearestPoint(Point ptCur, Axis xAxis, GraphWrapper connectedGraph, int spyX, int spyY,
            string yAxisNameOverride, out MarkerPosInfo pos, out int dist2);
        void FillMarkerText(MarkerPosInfo pos, Axis xAxis, string yAxisNameOverride, string comment);

        void GetDataRange(out RectD full_data_range, out RectD full_sensor_range);
        void ClearCachePoints();
        void UpdateData(Axis xAxis, bool bForceUpdate, DelayedFinalizer fin, AbortFlag asyncAbort);
        bool DrawGraph(DrawBuffer gg, Axis xAxis, Axis yAxis, Rectangle rtWindow);

        long PointsCnt { get; }

        LineStyle LineStyle { get; set; }
        Color Color { get; set; }
        ThemePen ThemePen { get; set; }
        BrushDescr ThemePenToBrush { get; }

        SubPlotterIntf SubPlotterAdaptor { get; set; }
    }
}

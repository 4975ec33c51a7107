/*
 * Declares what a provider of axis labels offers: an X label range, pixel-placed labels for the X
 * axis or a set of Y axes, and a row count. One variant can also scroll a given row along X.
 */
using System.Collections.Generic;
using Altalia.Signals;
using Altalia.Themes;

namespace Altalia.GraphComponent.Graph.Axes.XLabels
{
    public interface IXLabelSource
    {
        ValueTypes.RangeD GetXAxisLabelsRange();
        XLabelPixelated[] GetXAxisLabels(Axis axis, Theme theme, AbortFlag asyncAbort);
        int RowCount { get; }
    }

    public interface IXLabelSourceMulti : IXLabelSource
    {
        bool ScrollByX(int rowIndex, double xAxisOffset);
    }

    public interface IYAxesLabelsSource
    {
        IList<XLabelPixelated> GetYAxesLabels(List<Axis> yAxes, int axisWidth);
        int RowCount { get; }
    }


}

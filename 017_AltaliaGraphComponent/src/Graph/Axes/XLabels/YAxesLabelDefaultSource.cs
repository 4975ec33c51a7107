/*
 * Merges neighbouring Y axes whose labels match case-insensitively into one caption span, each
 * axis taking axisWidth pixels from 0 rightwards. With width 40 and labels A, a, B, it yields A
 * over 0..80 and B over 80..119.
 */
using System;
using System.Collections.Generic;

namespace Altalia.GraphComponent.Graph.Axes.XLabels
{
public class YAxesLabelDefaultSource : IYAxesLabelsSource
{
    public IList<XLabelPixelated> GetYAxesLabels(List<Axis> yAxes, int axisWidth)
    {
        if (yAxes.Count == 0) return XLabelCollection.Empty;

        var list = new List<XLabelPixelated>(yAxes.Count);

        int lastLeftPos = 0, rightPos = lastLeftPos;
        string previousCaption = yAxes[0].Label;
        for (var i = 0; i < yAxes.Count; i++)
        {
            rightPos += axisWidth;
            if (i + 1 >= yAxes.Count)
            {
                list.Add(new XLabelPixelated(previousCaption, lastLeftPos, rightPos - 1));
                break;
            }
            var currentCaption = yAxes[i + 1].Label;
            if(!string.Equals(previousCaption, currentCaption, StringComparison.OrdinalIgnoreCase))
            {
                list.Add(new XLabelPixelated(previousCaption, lastLeftPos, rightPos));
                previousCaption = currentCaption;
                lastLeftPos = rightPos;
            }
        }

        return list;
    }

    public int RowCount => 1;
}
}

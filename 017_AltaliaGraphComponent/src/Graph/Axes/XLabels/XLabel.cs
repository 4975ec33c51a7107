/*
 * Holds a captioned X-axis interval with Left never above Right. Overlapping intervals compare as
 * equal, so sorting and binary search order labels by position, and a zero-width template finds
 * the label covering a value.
 */
using System;

namespace Altalia.GraphComponent.Graph.Axes.XLabels
{
public class XLabel : IComparable<XLabel>
{
    public readonly string Caption;
    public readonly double Left;
    public readonly double Right;

    public XLabel(string caption, double left, double right)
    {
        Caption = caption;
        Left = Math.Min(left, right);
        Right = Math.Max(left, right);
    }

    public static XLabel CreateSearchTemplate(double value)
    {
        return new XLabel(null, value, value);
    }

    public int CompareTo(XLabel other)
    {
        if (Left >= other.Right) return 1;
        if (Right <= other.Left) return -1;
        return 0;
    }
}
}

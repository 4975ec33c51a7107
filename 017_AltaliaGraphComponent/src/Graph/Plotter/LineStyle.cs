/*
 * Lists the ways a plotter can draw a series line, including none.
 */
using Altalia.GraphComponent.Table;

namespace  Altalia.GraphComponent.Graph.Plotter
{
    public enum LineStyle
    {
        None,
        Linear,
        LinearDotted,
        LinearAutoDotted,
        Stepwise
    }
}

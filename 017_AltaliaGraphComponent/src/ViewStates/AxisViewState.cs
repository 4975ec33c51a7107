/*
 * Saves an axis's name, units, visible value range and sort key as XML attributes, and writes them
 * back to an axis. The range is applied only when it is a proper interval.
 */
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;

namespace Altalia.GraphComponent.ViewStates
{
    public class AxisViewState
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("units"), DefaultValue("")]
        public string Units;

        [XmlAttribute("min")]
        public double MinValue;

        [XmlAttribute("max")]
        public double MaxValue;

        [XmlAttribute("sortkey")]
        public string SortKey;

        internal AxisViewState()
        {
        }

        public AxisViewState(Graph.Axes.Axis axis)
        {
            MinValue = axis.MinValue;
            MaxValue = axis.MaxValue;
            Name = axis.Name;
            Units = axis.Units;
            SortKey = axis.SortKey;
        }

        public bool Valid
        {
            get
            {
                // Equal or reversed limits count as invalid.
                return MinValue < MaxValue;
            }
        }

        public void Restore(Graph.Axes.Axis axis)
        {
            axis.Name = Name;
            axis.Units = Units;
            if (Valid)
            {
                // With an invalid saved range the axis view is left as it is, while name, units
                // and sort key are still restored.
                axis.SetView(MinValue, MaxValue, 0, axis.Length);
            }
            axis.SortKey = SortKey;
        }
    }
}

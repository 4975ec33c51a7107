/*
 * Saves one marker's caption, position, anchor and group to XML, and rebuilds a new marker from
 * them with a theme supplied at restore time.
 */
using System.Xml.Serialization;
using Altalia.Themes;

namespace Altalia.GraphComponent.ViewStates
{
    public class MarkerViewState
    {
        /// <summary>
        /// Without an attribute mapping, the caption is written as a child element.
        /// </summary>
        public string Caption;

        [XmlAttribute("x")]
        public double X;

        [XmlAttribute("y")]
        public double Y;

        [XmlAttribute("anchor")]
        public AnchorXY Anchor;

        /// <summary>
        /// The group number is written under the attribute name style.
        /// </summary>
        [XmlAttribute("style")]
        public int Group;

        internal MarkerViewState()
        {
        }

        public MarkerViewState(Graph.Marker.Marker marker)
        {
            Caption = marker.Caption;
            X = marker.X;
            Y = marker.Y;
            Group = marker.Group;
            Anchor = marker.Anchor;
        }

        public bool Valid
        {
            get
            {
                return true;
            }
        }

        public Graph.Marker.Marker Restore(Altalia.Themes.Theme theme)
        {
            return new Graph.Marker.Marker(X, Y, Caption, Anchor, Group, theme);
        }
    }
}

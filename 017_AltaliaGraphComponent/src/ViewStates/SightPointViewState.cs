/*
 * Saves the control's sight point position and whether it is shown, and writes both back.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Altalia.GraphComponent.ViewStates
{
    public class SightPointViewState
    {
        [XmlAttribute("visible")]
        public bool Visible;

        [XmlAttribute("position")]
        public double Position;

        internal SightPointViewState()
        {
        }

        public SightPointViewState(GraphControl graphctrl)
        {
            Visible = graphctrl.ShowSightPoint;
            Position = graphctrl.SightPoint;
        }

        public bool Valid
        {
            get
            {
                return true;
            }
        }

        public void Restore(GraphControl graphctrl)
        {
            // Position is set before visibility, so the point already holds its saved position
            // when visibility is applied.
            graphctrl.SightPoint = Position;
            graphctrl.ShowSightPoint = Visible;
        }
    }
}

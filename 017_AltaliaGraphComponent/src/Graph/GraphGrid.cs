/*
 * Holds grid drawing settings: cross and tick sizes, a visibility flag and a step defaulting to
 * 50, with a constructor that copies all four from a template.
 */
namespace Altalia.GraphComponent.Graph
{
	public class GraphGrid
	{
		public int CrossSize;
		public int TickSize;
		public bool Visible = true;
		public int GridStep = 50;

		public GraphGrid() { }

		public GraphGrid(GraphGrid template)
		{
			Visible = template.Visible;
			CrossSize = template.CrossSize;
			TickSize = template.TickSize;
			GridStep = template.GridStep;
		}
	}
}

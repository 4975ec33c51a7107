/*
 * Stores a synchronization source's edge selection and level. In exclusive mode, turning one edge
 * on turns the other off, and Enabled is true while either edge is on.
 */
namespace MeterFramework.Core.Helpers
{
	public class CoreSynchSourceSettings
	{
		private bool _exlusiveMode;

		public CoreSynchSourceSettings(bool mode)
		{
			_exlusiveMode = mode;
			_negativeEdge = false;
			_positiveEdge = false;
			Level = 0.0;
		}

		private bool _positiveEdge;

		public bool PositiveEdge
		{
			get { return _positiveEdge; }
			set
			{
				_positiveEdge = value;
				// Turning an edge off never touches the other edge, so both edges may end up off
				// and Enabled becomes false.
				if (_exlusiveMode && _positiveEdge)
					_negativeEdge = false;
			}
		}

		private bool _negativeEdge;

		public bool NegativeEdge
		{
			get { return _negativeEdge; }
			set
			{
				_negativeEdge = value;
				if (_exlusiveMode && _negativeEdge)
					_positiveEdge = false;
			}
		}

		public double Level;


		// Признак доступности синхронизации
		public bool Enabled { get { return (NegativeEdge || PositiveEdge); } }
	}
}

/*
 * Holds two optional callbacks, one for finishing and one for aborting delayed work, and runs
 * whichever one is raised; a null callback is skipped.
 */
using Altalia.Common;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.Signals;

namespace Altalia.GraphComponent.Graph.Plotter
{
	public class DelayedFinalizer
	{
		public delegate void ActionDeleg();
		public ActionDeleg OnFinalize;
		public ActionDeleg OnAbort;

		public void RaiseFinalize()
		{
			OnFinalize?.Invoke();
		}

		public void RaiseAbort()
		{
			OnAbort?.Invoke();
		}
	}
}

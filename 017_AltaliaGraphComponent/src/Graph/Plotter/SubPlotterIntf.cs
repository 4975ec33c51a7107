/*
 * Abstract holder for a secondary Plotter, declaring a nearest-point search that also receives the
 * parent plotter.
 */
using System;
using Altalia.Serialization;
using System.Drawing;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.GraphComponent.Graph.Axes;

namespace Altalia.GraphComponent.Graph.Plotter
{
	public abstract class SubPlotterIntf : IDisposable
	{
		private Plotter _subPlotter;
		public abstract SubPlotterIntf Clone();
		public abstract bool FindNearestPoint(
			IPlotter parentPlotter,
			Point ptCur, 
			Axis xAxis,
			GraphWrapper connectedGraph,
			int spyX,
			int spyY,
			out MarkerPosInfo pos, 
			out int dist2);
		public Plotter Plotter
		{
			get
			{
				return _subPlotter;
			}
			set
			{
				_subPlotter=value;
			}
		}

		#region constructor
		public SubPlotterIntf(
			Plotter subPlotter)
		{
			_subPlotter=subPlotter;

		}
		#endregion
		#region Disposable implementation
		/// <summary>
		/// Disposes whichever plotter is held at that moment and drops it. The Plotter setter only
		/// swaps the reference.
		/// </summary>
		public virtual void Dispose()
		{
			if(_subPlotter!=null)
				_subPlotter.Dispose();
			_subPlotter=null;
		}

		#endregion
	}
}

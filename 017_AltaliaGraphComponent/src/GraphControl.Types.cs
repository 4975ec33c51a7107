#nullable enable

using Altalia.DoubleBufferPanel;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.GraphComponent.Resources;
using Altalia.Menu;
using Altalia.Themes;
using Altalia.Serialization;
using Altalia.Signals;
using System;
using System.Windows.Forms;
using System.Drawing;


namespace Altalia.GraphComponent
{
	public partial class GraphControl: UserControl
	{
		#region ImageChangedProxy nested class
		/// <summary>
		/// Helper class for updating graph menu with wave image
		/// </summary>
		class ImageChangedProxy: IDisposable
		{
			Graph.GraphWrapper GrpWrapper;
			MenuBuilder.ItemInfo MenuItem;

			/// <summary>
			/// Initialize class and subscribe for wrapper events
			/// </summary>
			public ImageChangedProxy(Graph.GraphWrapper grpw, MenuBuilder.ItemInfo mnuItem)
			{
				this.GrpWrapper = grpw;
				this.MenuItem = mnuItem;

				GrpWrapper.ImageModified += new Graph.GraphWrapper.ImageModifiedDelegate(OnImageModified);
			}

			/// <summary>
			/// Unsubscribe events
			/// </summary>
			public void Dispose()
			{
				GrpWrapper.ImageModified -= new Graph.GraphWrapper.ImageModifiedDelegate(OnImageModified);
			}
			
			private void OnImageModified(Graph.GraphWrapper gw, System.Drawing.Size oldSize, System.Drawing.Size newSize)
			{
				if (GrpWrapper.Image != null)
				{
					this.MenuItem.Image = GrpWrapper.Image;
					this.MenuItem.CheckColor = Color.Empty;
				}
				else
				{
					this.MenuItem.Image = null;
					this.MenuItem.CheckColor = GrpWrapper.Color;
				}
			}
		}
		#endregion

		#region GraphChangedEventArgs nested class
		/// <summary>
		/// Represents graph added or removed event arguments
		/// </summary>
		public class GraphChangedEventArgs: EventArgs
		{
			public readonly Graph.SimpleGraph Graph;
			public readonly int GraphIndex;
			
			/// <summary>
			/// Initialize new instance
			/// </summary>
			public GraphChangedEventArgs(Graph.SimpleGraph graph, int graphIndex)
			{
				this.Graph = graph;
				this.GraphIndex = graphIndex;
			}
		}
		#endregion

		#region Delegates
		public delegate void AbstractEvent();
		public delegate void FiltersStateChangedDelegate(Graph.GraphFilter changedFilter);
		public delegate void OnCursorMoved(Graph.Marker.MarkerPosInfo e);
		public delegate void OnCursorRemoved();
		public delegate void OnGraphPanelMouseEvent(MouseEventArgs e, ref bool Handled);
		public delegate void OnMarkerAdded(Graph.Marker.MarkerPosInfo e);
		public delegate void OnMarkerAdding(Graph.Marker.MarkerPosInfo e, int markerGroup, ref Graph.Marker.Marker newMarker);
		public delegate void OnMarkerRemoved(Graph.Marker.MarkerPosInfo e);
		public delegate void OnSightPointStateChanged(object sender);
		#endregion

		private enum EnmToolstripState
		{
			Hidden, Empty, Visible
		}

		#region MarkersModeEnum enum
		public enum MarkersModeEnum
		{
			ForbidManipulate_HideMarkers,
			ForbidManipulate_ShowMarkers,
			AllowManipulate_HideMarkers,
			AllowManipulate_ShowMarkers
		}
		#endregion

		#region Flags
		[Flags]
		public enum ToolStripItemHandling
		{
			None = 0,

			/// <summary>
			/// Allow disabling of commands.
			/// GraphControl will track selection and avail of provided menu strip items,
			/// enabling or disabling them according to execution flow.
			/// </summary>
			AutoDisable = 1
		}
		#endregion

		#region Insert mode enum
		/// <summary>
		/// Specify where to insert provided item
		/// </summary>
		public enum ToolStripItemInsert
		{
			/// <summary>
			/// Insert provided item before built one
			/// </summary>
			Before,

			/// <summary>
			/// Insert provided item after built one
			/// </summary>
			After
		}
		#endregion
	}
}

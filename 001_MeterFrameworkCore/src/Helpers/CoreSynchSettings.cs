/*
 * Keeps synchronization settings. The Mode, Edge and FilterLP setters raise OnModeAndEdgeChange
 * only when the value actually changes, while Level, Source and Filter are plain settings objects
 * that raise nothing here. IsNull is true when Level and Source are both null.
 */
namespace MeterFramework.Core.Helpers
{
	public class CoreSynchSettings : ICoreSynchSettings
	{
		//This is delegate and event for On Change Mode and Edge
		public delegate void DelegateOnChange();

		public event DelegateOnChange OnModeAndEdgeChange;

		private EnumSynchMode _Mode;

		//source of Synch
		public EnumSynchMode Mode
		{
			get { return _Mode; }
			set
			{
				if (Mode == value)
					return;
				_Mode = value;
				EmitOnChanged();
			}
		}

		//phase of Synch( positive or negative )
		private EnumSynchEdge _Edge;

		public EnumSynchEdge Edge
		{
			get { return _Edge; }
			set
			{
				if (Edge == value)
					return;
				_Edge = value;
				EmitOnChanged();
			}
		}

		public bool IsNull
		{
			get { return Level == null && Source == null; }
		}

		#region ICoreSynchSettings interface implementation

		public ISettingsAsValue<double> Level { get; set; }

		public ISettingsAsCode<string> Source { get; set; }

		public ISettingsAsCode<string> Filter { get; set; }

		ISettingsAsValue<double> ICoreSynchSettings.Level
		{
			get { return Level; }
		}

		ISettingsAsCode<string> ICoreSynchSettings.Source
		{
			get { return Source; }
		}

		ISettingsAsCode<string> ICoreSynchSettings.Filter
		{
			get { return Filter; }
		}

		#endregion //ICoreSynchSettings interface implementation

		private LowPassFilter _lowPassFilter;

		public LowPassFilter FilterLP
		{
			get { return _lowPassFilter; }
			set
			{
				if (_lowPassFilter == value)
					return;
				_lowPassFilter = value;
				EmitOnChanged();
			}
		}

		#region Methods

		private void EmitOnChanged()
		{
			// The handler is copied to a local before the null test so that an unsubscribe on
			// another thread, between the test and the call, cannot leave a null delegate to
			// invoke.
			DelegateOnChange tmp = OnModeAndEdgeChange;
			if (tmp != null)
				tmp();
		}

		#endregion //Methods
	}
}

/*
 * CoreSource is the base for units that produce data. It keeps a SourceDescription that holds the
 * running state, which the scheme reads in MeasurementState. It hands out time-base and synch
 * settings for the scheme's current working mode; in this base class both are null. Start, Stop
 * and Abort are empty virtual hooks. OnMeasAction sends start, stopping and stopped events to
 * handlers, which take _DataLocker, set _NeedStop, and raise scheme and unit change events. The
 * constructor subscribes to the scheme's OnWorkingModeChanged event, and Dispose unsubscribes.
 */
namespace MeterFramework.Core
{
	using System;
	using Devices;
	using Helpers;
    using ValreNor.Xml;

	public class CoreSource : CoreUnit
	{
		protected SourceDescription _Description;
        /// <summary>
        /// Starts true, so no acquisition counts as running until OnStart clears it; it is volatile
        /// because other threads read it outside the lock.
        /// </summary>
        protected volatile bool _NeedStop = true;

		// --------------------------------------
        protected CoreSource(CoreScheme scheme)
            : base(scheme)
		{
			DefaultInit();
		}

		// ---------------------------------------
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removes the subscription added in DefaultInit, so the scheme keeps no reference
				// to a disposed source.
				Scheme.OnWorkingModeChanged -= Scheme_OnWorkingModeChanged;
			}
			base.Dispose(disposing);
		}

		// -------------------------------------
		private void DefaultInit()
		{
			CreateDescription();

			Scheme.OnWorkingModeChanged += Scheme_OnWorkingModeChanged;
		}

        // ---------------------------------------
        public ISourceDescription Description
        {
            get { return _Description; }
        }

        // ---------------------------------------
        private void CreateDescription()
        {
            _Description = new SourceDescription(this);
            // New descriptions start as emulation with all modes supported, zero channels and
            // state NotReady; derived sources change these values.
            _Description.SetType("-", "-", EnumDeviceInterface.Emulation, EnumSupportedModes.All);
            _Description.ChannelCount = 0;
            _Description.State = EnumSourceState.NotReady;
            _Description.Serial = null;
            _Description.FirmVer = null;
            _Description.HardVer = null;
        }

        #region TimeBase settings

        // ---------------------------------------
        public virtual CoreTimeBaseSettings GetTimeBaseSettings(EnumWorkingMode mode)
        {
            return null;
        }

        /// <summary>
        /// Uses the current working mode, so the settings returned change when the mode changes.
        /// </summary>
        public CoreTimeBaseSettings CurrentTimeBaseSettings => GetTimeBaseSettings(WorkingMode);

        #endregion

        #region Synch settings

        // ---------------------------------------
        public virtual CoreSynchSettings GetSynchSettings(EnumWorkingMode mode)
        {
            return null;
        }

        public CoreSynchSettings CurrentSynchSettings => GetSynchSettings(WorkingMode);

        #endregion

        // ---------------------------------------
        protected void SetRunningState(object dummy, EnumRunningState state)
        {
            // Only the running state is updated, and no event is raised; the first parameter is
            // not used.
            _Description.RunningState = state;
        }

        // ---------------------------------------
        public virtual void Start()
        {
        }

        // ---------------------------------------
        public virtual void Stop()
        {
        }
        
        // ---------------------------------------
        public virtual void Abort()
        {
        }

        // ---------------------------------------
        protected void OnMeasAction(EnumNeedActionType needAction)
        {
            switch (needAction)
            {
                case EnumNeedActionType.OnStart:
                    OnStart();
                    break;
                case EnumNeedActionType.OnStopping:
                    OnStopping();
                    break;
                case EnumNeedActionType.OnStopped:
                    OnStop();
                    break;
                default:
                    // Action types other than these three throw.
                    throw new ArgumentOutOfRangeException(nameof(needAction), needAction, null);
            }
        }

        // ---------------------------------------
        void OnStopping()
        {
            Scheme.SourceStateChanged();
            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.StateChanged);
        }

        // ---------------------------------------
        protected virtual void OnStart()
        {
            // Outputs are cleared and NewData is flagged under _DataLocker, so other code that
            // locks on it does not see a half-reset state; the events are raised after the lock is
            // released.
            lock (_DataLocker)
            {
                _NeedStop = false;
                Outputs.ClearAllData();
                ProcessCoreMessage(EnumCoreMessage.NewData);
            }
            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.DataChanged);
            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.StateChanged);
        }

        // ---------------------------------------
        protected virtual void OnStop()
        {
            lock (_DataLocker)
            {
                _NeedStop = true;
                // Wakes every thread waiting on _DataLocker so it can see _NeedStop set to true.
                System.Threading.Monitor.PulseAll(_DataLocker);
            }
            Scheme.SourceStateChanged();
            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.StateChanged);
        }

        // ---------------------------------------
        protected virtual void Scheme_OnWorkingModeChanged()
        {
        }

        // ---------------------------------------
        public void ClearData()
        {
            Outputs.ClearAllData();

            // After the data is cleared, a NewData message starts a full rebuild in the units
            // downstream.
            ProcessCoreMessage(EnumCoreMessage.NewData);

            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.DataChanged);
        }

		// ---------------------------------------
		public void ClearData(int outputIdx)
		{
			// Only the chosen output is cleared, but the NewData message and the change event
			// cover the whole unit.
			Outputs[outputIdx].ClearData();

			ProcessCoreMessage(EnumCoreMessage.NewData);

			EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.DataChanged);
		}

		// ---------------------------------------
		public bool HasData()
		{
			return Outputs.HasData;
		}

		// ---------------------------------------
		public bool HasData(int outputIdx)
		{
			return Outputs[outputIdx].HasData;
		}

        // ---------------------------------------
        public override void LoadFromXml(System.Xml.XmlNode sourceNode)
        {
            base.LoadFromXml(sourceNode);
            var nodes = sourceNode.SelectNodes("Outputs/Output/ID");
            var list = new System.Collections.Generic.List<Guid>(nodes.Count);
            foreach(System.Xml.XmlNode node in nodes)
            {
                list.Add(node.NodeToGuid());
            }
            // Output ids are matched to outputs by position, and the count must match exactly,
            // otherwise an exception is thrown before any signal is opened.
            if(list.Count != Outputs.Count)
                throw new Exception("Число сигналов не соответствует количеству выходов");
            Outputs.OpenSignals(list);
        }

        // ------------------------------------
        public virtual bool EmulationMode { get; set; }
	}
}

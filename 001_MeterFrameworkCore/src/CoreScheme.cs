/*
 * CoreScheme owns a measurement setup: a NetScheme graph of CoreUnit objects, a CoreSynchronizer
 * task queue, and the shared working mode. Units are found through the graph nodes; sources are
 * the units that derive from CoreSource and static signals those that derive from
 * CoreStaticSignal. StartAll, StopAll and AbortAll send the command to every source, and
 * MeasurementState sums up the sources' running states. Sources report state changes through
 * SourceStateChanged, which raises OnSourcesStatesChanged. When the scheme is loaded from XML, the
 * units are rebuilt by class id and attached to nodes that must already exist in NetScheme, and
 * the working mode is applied last.
 */
namespace MeterFramework.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using ValreNor;
    using ValreNor.Xml;
    using GraphNetwork;
    using Helpers;

	public class CoreScheme : DisposableClass
	{
        /// <summary>
        /// Set only by StartAll; it holds the wall-clock time of the most recent start.
        /// </summary>
        protected DateTime _StartTime;
        EnumWorkingMode _WorkingMode;

        // -----------------------------------
		public CoreScheme(string workSpace, string storageDir)
		{
			Synchronizer = new CoreSynchronizer();
			NetScheme = new NetScheme<CoreUnit>();
		    WorkSpace = workSpace;
		    StorageDir = storageDir;
		}

		// ---------------------------------------
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // The synchronizer is stopped before the units are disposed, and the unit list is
                // copied first so the loop does not enumerate a live query while units are
                // disposed.
                Synchronizer.Dispose();
                var units = Units.ToList();
                for(int i = 0; i < units.Count; i++)
                {
                    units[i].Dispose();
                }
            }
            base.Dispose(disposing);
        }

        // ---------------------------------------
        public string WorkSpace { get; }

        public string StorageDir { get; }

		// ---------------------------------------
		public CoreSynchronizer Synchronizer { get; private set; }

		// ---------------------------------------
		public NetScheme<CoreUnit> NetScheme { get; private set; }

        // ---------------------------------------
        public DateTime StartTime
        {
            get { return _StartTime; }
        }

        // ---------------------------------------
        public event Action OnWorkingModeChanged;

        // ---------------------------------------
        void EmitOnWorkingModeChanged()
        {
            OnWorkingModeChanged?.Invoke();
        }

        // ----------------------------------------
        public EnumWorkingMode WorkingMode
        {
            get => _WorkingMode;
            set
            {
                // Setting the current value again raises no event, so listeners such as sources
                // run only on a real change.
                if (_WorkingMode == value)
                    return;
                _WorkingMode = value;
                EmitOnWorkingModeChanged();
            }
        }

        // ---------------------------------------
        public NetLink<CoreUnit> CreateLink(CoreUnit source, int outputIndex, CoreUnit dest, int inputIndex)
        {
            return NetScheme<CoreUnit>.CreateLink(source.NetUnit, outputIndex, dest.NetUnit, inputIndex);
        }

        // ---------------------------------------
        public IEnumerable<CoreUnit> Units => NetScheme.Units.Select(unit=>unit.Object).Where(unit=>unit != null);

        // ----------------------------------------
        public CoreUnit UnitBy(Guid id)
        {
            // Returns null when no unit has this id; when ids repeat, the first match in graph
            // order wins.
            return Units.FirstOrDefault(unit => (unit != null) && (unit.ID == id));
        }

        // ----------------------------------------
        public IEnumerable<CoreSource> Sources => Units.OfType<CoreSource>();

        // ----------------------------------------
        public IEnumerable<CoreStaticSignal> Signals => Units.OfType<CoreStaticSignal>();

        // ---------------------------------------
        public bool CanStart()
        {
            // A scheme can start only if it contains at least one source unit.
            return Sources.Any();
        }

        // ---------------------------------------
        public DateTime StartAll()
        {
	        // The start time is recorded before any source is started, so it is never later than
	        // the start of the first source.
	        _StartTime = DateTime.Now;
            foreach (var source in Sources)
            {
                source.Start();
            }
	        return _StartTime;
        }

        // ---------------------------------------
        public void StopAll()
        {
            foreach (var source in Sources)
            {
                source.Stop();
            }
        }

        // ---------------------------------------
        public void AbortAll()
        {
            foreach (var source in Sources)
            {
                source.Abort();
            }
        }

        // ---------------------------------------
        public event Action OnSourcesStatesChanged;

        // ---------------------------------------
        public EnumMeasurementState MeasurementState
        {
            get
            {
                // Stopped and StoppedWithError both count as ready; states other than Stopping
                // count toward running. With no sources ready equals i at 0, so the result is Ready.
                int ready = 0; int stopping = 0; int i = 0;
                foreach (var source in Sources)
                {
                    i++;
                    switch (source.Description.RunningState)
                    {
                        case EnumRunningState.Stopped:
                        case EnumRunningState.StoppedWithError:
                            ready++;
                            break;
                        case EnumRunningState.Stopping:
                            stopping++;
                            break;
                    }
                }
                // Example: with three sources, two Stopped and one running, ready is 2 and not 3,
                // and stopping is 0, so the result is Running; if that third source were Stopping
                // instead, the result would be Stopping.
                if (ready == i)
                    return EnumMeasurementState.Ready;
                if (stopping == 0)
                    return EnumMeasurementState.Running;
                return EnumMeasurementState.Stopping;
            }
        }

        // ---------------------------------------
        public void SourceStateChanged()
        {
            OnSourcesStatesChanged?.Invoke();
        }

        // ---------------------------------------
        public virtual void SaveToXml(XmlNode destNode)
        {
            // The working mode is written before the units, but LoadFromXml applies it after the
            // units are built.
            destNode.AddXmlNode("WorkingMode", WorkingMode);
            foreach(var unit in Units)
            {
                var node = destNode.AddXmlNode("Unit", "");
                unit.SaveToXml(node);
            }
        }

        // ---------------------------------------
        public void LoadFromXml(XmlNode sourceNode)
        {
            var nodes = sourceNode.SelectNodes("Unit");
            // A Unit node is rebuilt only when it has a NetUnit attribute, a non-empty class id,
            // and a matching node already in NetScheme, so the graph must be loaded before this
            // call; nodes that fail any of these checks are skipped without an error.
            if(nodes.Count > 0)
            {
                foreach(XmlNode node in nodes)
                {
                    var netUnit = node.GetXmlAttribute("NetUnit");
                    var clsid = Utils.GetCLSIDFromXML(node);
                    if(netUnit != null && clsid != Guid.Empty)
                    {
                        var unitNet = NetScheme.UnitBy(netUnit.AttributeToGuid());
                        if(unitNet != null)
                        {
                            var unit = CreateUnit(clsid, node);
                            if(unit != null)
                            {
                                // The graph node is attached before the unit's own LoadFromXml
                                // runs, so the unit's loading code can use it.
                                unit.NetUnit = unitNet;
                                unit.LoadFromXml(node);
                            }
                        }
                    }
                }
            }

            var workModeNode = sourceNode.GetXmlNode("WorkingMode");
            if (workModeNode != null)
            {
                // The mode is set after all units exist, so each loaded source is already
                // subscribed when OnWorkingModeChanged fires.
                WorkingMode = (EnumWorkingMode)workModeNode.NodeToEnum(typeof(EnumWorkingMode));
            }
        }

        // ---------------------------------------
        public void SaveToFile(string fileName)
        {
            var xml = XMLLib.CreateEmptyXml();
            SaveToXml(xml.DocumentElement);
            XMLLib.SaveXmlToFile(xml, fileName, true);
        }

        // ---------------------------------------
        public void LoadFromFile(string fileName)
        {
            var xml = XMLLib.LoadXmlFromFile(fileName, true);
            LoadFromXml(xml.DocumentElement);
        }

        // ---------------------------------------
        CoreUnit CreateUnit(Guid clsid, XmlNode sourceNode)
        {
            CoreUnit unit = null;
            // The concrete type is found in TypeLib.Types by matching its Guid attribute against
            // the class id stored in the XML.
            var type = TypeLib.Types.FirstOrDefault(t => t.GUID == clsid);
            if (type != null)
            {
                try
                {
                    // Only for this one class id does the constructor also receive the XML node;
                    // every other type is built from the scheme alone.
                    if (clsid == new Guid("137EB42A-1544-4675-8030-A8A1736F7B4A"))
                        unit = (CoreUnit)Activator.CreateInstance(type, this, sourceNode);
                    else
                        unit = (CoreUnit)Activator.CreateInstance(type, this);
                }
                catch (Exception e)
                {
                    // A failed construction is reported and null is returned, so the caller skips
                    // that unit.
                    MessageLib.OutputException(e);
                }
            }
            return unit;
        }
	}
}

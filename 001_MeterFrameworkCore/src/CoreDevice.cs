/*
 * CoreDevice is a source unit that keeps two time-base settings objects and one synch settings
 * object, and saves and loads the time-base pair to and from XML. Frame and OneFrame modes share
 * the first time-base object, and every other mode uses the second. Save and load call the base
 * class first, then handle one TimeBaseSettings child per group, marked with a Mode attribute of
 * "Osc" or "Log". A device starts with one input, and CreateChannels sets how many outputs it has.
 */
namespace MeterFramework.Core
{
    using ValreNor.Xml;
    using MeterFramework.Core.Helpers;

    public class CoreDevice : CoreSource
	{
        /// <summary>
        /// Index 0 serves Frame and OneFrame, index 1 every other working mode; both slots are
        /// filled at construction, so GetTimeBaseSettings never returns null.
        /// </summary>
        private CoreTimeBaseSettings[] _TimeBaseSettings =
            new[] {new CoreTimeBaseSettings(), new CoreTimeBaseSettings()};
        private CoreSynchSettings[] _SynchSettings =
            new[] {new CoreSynchSettings() };

        // ---------------------------------------
        protected virtual void CreateChannels(int channelCount)
        {
            // The output count equals the channel count, so one output per channel.
            SetOutputsCount(channelCount);
        }

        // ---------------------------------------
        protected virtual void DeleteChannels()
        {
        }

        // --------------------------------------
        public CoreDevice(CoreScheme scheme)
            : base(scheme)
        {
	        DefaultInit();
        }

		// ---------------------------------------
		private void DefaultInit()
		{
		    SetInputsCount(1);
		}

		// ---------------------------------------
		public override void SaveToXml(System.Xml.XmlNode destNode)
		{
			base.SaveToXml(destNode);
            var node = destNode.AddXmlNode("TimeBaseSettings");
		    // The "Osc" node holds the frame-mode settings and the "Log" node the continuous-mode
		    // settings; LoadFromXml searches for these same attribute values.
		    node.AddXmlAttribute("Mode", "Osc");
            GetTimeBaseSettings(EnumWorkingMode.Frame).SaveToXml(node);
            node = destNode.AddXmlNode("TimeBaseSettings");
		    node.AddXmlAttribute("Mode", "Log");
            GetTimeBaseSettings(EnumWorkingMode.Continuous).SaveToXml(node);
		}

		// ---------------------------------------
		public override void LoadFromXml(System.Xml.XmlNode sourceNode)
		{
			base.LoadFromXml(sourceNode);
		    var node = sourceNode.GetXmlNode("TimeBaseSettings[@Mode=\"Osc\"]");
            // If a node is missing, the settings already held are kept as they are, so an older
            // file without these nodes still loads.
            if (node != null)
		        GetTimeBaseSettings(EnumWorkingMode.Frame).LoadFromXml(node);
            node = sourceNode.GetXmlNode("TimeBaseSettings[@Mode=\"Log\"]");
            if (node != null)
		        GetTimeBaseSettings(EnumWorkingMode.Continuous).LoadFromXml(node);
		}

        // ---------------------------------------
        public override CoreTimeBaseSettings GetTimeBaseSettings(EnumWorkingMode mode)
        {
            // Example: OneFrame gives slot 0 and Continuous gives slot 1; any mode other than the
            // two frame modes also gives slot 1.
            return ((mode == EnumWorkingMode.Frame) || (mode == EnumWorkingMode.OneFrame))
                ? _TimeBaseSettings[0]
                : _TimeBaseSettings[1];
        }

        // ---------------------------------------
        public override CoreSynchSettings GetSynchSettings(EnumWorkingMode mode)
        {
            // The mode is ignored, so every mode shares this one instance.
            return _SynchSettings[0];
        }
    }
}

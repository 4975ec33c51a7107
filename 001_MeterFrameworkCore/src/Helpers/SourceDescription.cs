/*
 * Holds the identity and state of a CoreSource: type names, interface, supported modes, channel
 * count, serial, versions and state. Each setter returns early when the value is unchanged, and
 * otherwise stores it and raises SettingsChanged on the owning device. SetType changes four fields
 * together with a single notification, and RunningState records a timestamp instead of notifying.
 * SaveToXml writes a Description node with everything except the running state.
 */
using System;
using System.Xml;
using ValreNor;
using ValreNor.Xml;

namespace MeterFramework.Core.Helpers
{
    public class SourceDescription: ISourceDescription
    {
        /// <summary>
        /// Starts at construction time and moves forward only when RunningState actually changes.
        /// </summary>
        public DateTime LastUpdateRunningState { get; private set; } = DateTime.Now;

        public SourceDescription(CoreSource device)
        {
            if (device == null) { throw new ArgumentNullException("device"); }
            _Device = device;
        }

        #region Type
        private CoreSource _Device;
        private string _Type;
        private string _ShortType;
        private EnumDeviceInterface _Interface;
        private EnumSupportedModes _supportedModes;

        public string Type
        {
            get { return _Type; }
        }

        public string ShortType
        {
            get { return _ShortType; }
        }

        public EnumDeviceInterface Interface
        {
            get { return _Interface; }
            // Unlike the other setters, this one notifies even when the value is unchanged.
            set
            {
                _Interface = value;
                _Device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            }
        }

        public EnumSupportedModes SupportedModes
        {
            get { return _supportedModes; }
        }

        public void SetType(string type, string shortType, EnumDeviceInterface intrf, EnumSupportedModes modes)
        {
            // When all four values already match, nothing changes and no event is raised.
            if (Type == type && ShortType == shortType && Interface == intrf && SupportedModes == modes) { return; }
            _Type = type;
            _ShortType = shortType;
            _Interface = intrf;
            _supportedModes = modes;
            
            _Device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
        }
        #endregion
        #region Channels
        private int _ChannelCount;

        public int ChannelCount
        {
            get { return _ChannelCount; }
            set
            {
                if (ChannelCount == value) { return; }
                _ChannelCount = value;
                _Device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            }
        }
        #endregion
        #region Serial
        private string _Serial;

        public string Serial
        {
            get { return _Serial; }
            set
            {
                // String comparison with == compares contents, so assigning an equal string raises
                // no event.
                if (Serial == value) { return; }
                _Serial = value;
                _Device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            }
        }
        #endregion
        #region HardVer
        private string _HardVer;

        public string HardVer
        {
            get { return _HardVer; }
            set
            {
                if (HardVer == value) { return; }
                _HardVer = value;
                _Device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            }
        }
        #endregion
        #region FirmVer
        private string _FirmVer;

        public string FirmVer
        {
            get { return _FirmVer; }
            set
            {
                if (FirmVer == value) { return; }
                _FirmVer = value;
                _Device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            }
        }
        #endregion
        #region State
        private EnumSourceState _State;

        public EnumSourceState State
        {
            get { return _State; }
            set
            {
                if (State == value) { return; }
                _State = value;
                _Device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            }
        }
        #endregion

        #region RunningState
        private EnumRunningState _runningState;

        public EnumRunningState RunningState
        {
            get { return _runningState; }
            // Raises no change event and only updates LastUpdateRunningState, so polling it shows
            // how long the source has stayed in a state.
            set
            {
                if (RunningState == value) { return; }
                _runningState = value;
                LastUpdateRunningState = DateTime.Now;
            }
        }

        #endregion

        public void SaveToXml(XmlNode destNode)
        {
            // All fields are written under a single new Description child of destNode.
            XmlNode descrNode = XMLLib.AddXmlNode(destNode, "Description");
            XMLLib.AddXmlNode(descrNode, "Type", Type);
            XMLLib.AddXmlNode(descrNode, "ShortType", ShortType);
            XMLLib.AddXmlNode(descrNode, "ChannelCount", ChannelCount);
            XMLLib.AddXmlNode(descrNode, "Serial", Serial);
            XMLLib.AddXmlNode(descrNode, "HardVer", HardVer);
            XMLLib.AddXmlNode(descrNode, "FirmVer", FirmVer);
            XMLLib.AddXmlNode(descrNode, "Interface", Interface);
            XMLLib.AddXmlNode(descrNode, "SupportedModes", SupportedModes);
            XMLLib.AddXmlNode(descrNode, "State", State);
        }
    }
}

/*
 * Drives a B362 device whose four channels are used in different ways: channels 0 and 1 are
 * voltage inputs with a selectable sensor type, channel 2 is decoded by an encoder converter, and
 * channel 3 reports a single bit. Sensor types are buffered and turned into gain settings sent
 * with SetChannel. The User type takes its gains from the editable UserSensors entries. Sensor
 * types and user gains are written to XML and read back from it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;

using ValreNor;
using ValreNor.Transport;
using ValreNor.Xml;
using MeterFramework.Core;
using MeterFramework.Core.RawDataConverters;

namespace MeterFramework.SellaLio
{
	[Guid("4219A417-399C-41CE-ADFA-FB1BABEF2BA6")]
	public class CoreB362 : CoreADCBase
	{
        #region OldCore
        private B362 _SpecDevice;

		/// <summary>
		/// Upper output limits indexed by the sensor type's integer value: index 0 gives 0.015,
		/// index 1 gives 0.010 and index 2 gives NaN.
		/// </summary>
		private static double[] _maxvalues = new double[] { 15/1000.0, 10/1000.0, double.NaN };
		/// <summary>
		/// Per-channel gains for channels 0 and 1, used when the sensor type is User; they can be
		/// changed through UserSensors and are saved to XML.
		/// </summary>
		private readonly ChGains[] _userSensors = new[] {new ChGains(60, 4, 10), new ChGains(60, 4, 10)};
		/// <summary>
		/// Built-in gains indexed by the integer value of a non-User sensor type.
		/// </summary>
		private static List<ChGains> _ChRangesList = new List<ChGains>(new[]{ new ChGains(0x57, 3, 10), new ChGains(0x3C, 4, 10)});

		private BufferedArray<EnumB362SensorType> _SensorsType = new BufferedArray<EnumB362SensorType>(4, EnumB362SensorType.Range10mV);

		public CoreB362(CoreScheme scheme) : base(scheme, TypeProtocol.TCP)
		{
		}

		protected override void CreateSpecDevice()
		{
			_SpecDevice = new B362(_Transport);
			_Device = _SpecDevice;
		}

		protected override void InitDescription()
		{
			_Description.SetType("АЦП B362", "B362", Core.Helpers.EnumDeviceInterface.RS232,Core.Helpers.EnumSupportedModes.All);
			base.InitDescription();
		}

	    /// <summary>
	    /// Gain triple stored with the configuration; ReadFromXml leaves any field whose child node
	    /// is missing at its current value.
	    /// </summary>
	    public class ChGains : IXmlWritable, IXmlReadable
	    {
	        public ChGains(byte gain0, byte gain1, byte offset)
	        {
	            Gain0 = gain0;
	            Gain1 = gain1;
	            Offset = offset;
	        }

	        public byte Gain0;
	        public byte Gain1;
	        public byte Offset;

	        public void WriteToXml(XmlNode dest)
	        {
	            XMLLib.AddXmlNode(dest, "Gain0", Gain0);
	            XMLLib.AddXmlNode(dest, "Gain1", Gain1);
	            XMLLib.AddXmlNode(dest, "Offset", Offset);
	        }

	        public void ReadFromXml(XmlNode src, string version)
	        {
	            XmlNode node = XMLLib.GetXmlNode(src, "Gain0");
	            if (node != null)
	                Gain0 = XMLLib.NodeToByte(node);
	            node = XMLLib.GetXmlNode(src, "Gain1");
	            if (node != null)
	                Gain1 = XMLLib.NodeToByte(node);
	            node = XMLLib.GetXmlNode(src, "Offset");
	            if (node != null)
	                Offset = XMLLib.NodeToByte(node);
	        }
        }

	    /// <summary>
	    /// Returns the live array, so edits made through it change the gains used for User channels
	    /// and what SaveToXml writes.
	    /// </summary>
	    public ChGains[] UserSensors { get { return _userSensors; } }

		public EnumB362SensorType GetSensor(int ch)
		{
			return _SensorsType[ch].Public;
		}

		public void SetSensor(int ch, EnumB362SensorType value)
		{
			if (_SensorsType[ch].Public == value) return;
			_SensorsType[ch].Public = value;
			EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.OutputsSettingsChanged);
		    Outputs[ch].SetMinMax(0, _maxvalues[(int)value]);
		}

		public override int CurrentRange(int ch)
		{
			// Channels 2 and 3 always report range 1, and on channels 0 and 1 types above 1 are
			// clamped to 1; for example, a type with integer value 2 reports 1.
			if (ch>=2) return 1;
			int range = (int)_SensorsType[ch].Public;
            if (range > 1) range = 1;
            return range;
		}

		protected override int AppliedRange(int ch)
		{
			if (ch >= 2) return 1;
			int range = ((int)_SensorsType[ch].Protected);
            if (range > 1) range = 1;
			return range;
		}


		protected override void InitChannelSettings()
		{
			base.InitChannelSettings();
			InitOutputsUnits();
		}

		private void InitOutputsUnits()
		{
            int ch = 0;
		    for (; ch < 2; ch++)
		    {
                Outputs[ch].DefUnits = Properties.Resources.Units_V;
                Outputs[ch].SetMinMax(0, _maxvalues[(int)_SensorsType[ch].Public]);
		    }
            // Channel 2 carries the encoder-converted value, with the unit string "м" and limits
            // of -100 to 100.
            Outputs[ch].DefUnits = "м";
            Outputs[ch].SetMinMax(-100, 100);
		    ch++;
            // Channel 3 holds the 0 or 1 flag produced by ParseRawData, hence limits of 0 to 1.
            Outputs[ch].SetMinMax(0, 1);
        }


		protected override void ApplyOscSettings(bool forceAll)
		{
		    base.ApplyOscSettings(forceAll);
			for (int ch = 0; ch < 2; ch++)
			{
				if (_SensorsType[ch].Synchronize() | forceAll)
				{
				    // Start from the user gains and replace them with the built-in entry for any
				    // non-User type.
				    var g = _userSensors[ch];
				    EnumB362SensorType stype = _SensorsType[ch].Protected;
					if (stype != EnumB362SensorType.User)
					    g = _ChRangesList[(int)stype];
				    _SpecDevice.SetChannel(g.Gain0, g.Gain1, g.Offset, ch);
				}
			}
		}

		protected override void ApplyLoggerSettings()
		{
			base.ApplyLoggerSettings();

			_SensorsType.SynchronizeAll();

			for (int ch = 0; ch < 2; ch++)
			{
                var g = _userSensors[ch];
                EnumB362SensorType stype = _SensorsType[ch].Protected;
                if (stype != EnumB362SensorType.User)
                    g = _ChRangesList[(int)stype];
                _SpecDevice.SetChannel(g.Gain0, g.Gain1, g.Offset, ch);
			}
		}

		protected override bool CheckOscSettings()
		{
		    return base.CheckOscSettings() || _SensorsType.AnyChanged;
		}

		protected override void AfterCapture()
		{
		    base.AfterCapture();
			_SpecDevice.SetPower(true, true);
		}

		protected override void BeforeRelease(bool isReady)
		{
			if (isReady)
				_SpecDevice.SetPower(false, true);
			base.BeforeRelease(isReady);
		}

        public float EncoderTickFactor
        {
            get { return _encoderRawDataConverter.TickFactor; }
            set { _encoderRawDataConverter.TickFactor = value; }
        }

        EncoderDataToPositionDataConverter _encoderRawDataConverter = new EncoderDataToPositionDataConverter() { TickFactor = 4.6786416E-05f};


        protected override float ParseRawData(ushort value, int ch, Calibration calibr)
        {
            if (ch < 2)
                return base.ParseRawData(value, ch, calibr);
            // Channel 3 keeps only the top bit, so 0x8001 gives 1 and 0x7FFF gives 0; any other
            // channel at or above 2 goes to the encoder converter.
            if (ch == 3)
                return ((value & 0x8000) != 0) ? 1 : 0;
            return _encoderRawDataConverter.Convert(value);
        }

        protected override void OnStart()
        {
            base.OnStart();
            _encoderRawDataConverter.Init();
        }

        public override void SaveToXml(XmlNode destNode)
        {
            base.SaveToXml(destNode);
            // Writes one SensorType node per channel in channel order, which LoadFromXml relies on
            // when it reads them back by position.
            for (int ch = 0; ch < 4; ch++)
                XMLLib.AddXmlNode(destNode, "SensorType", _SensorsType[ch].Public);
            _userSensors[0].WriteToXml(XMLLib.AddXmlNode(destNode, "UserSensorCh0"));
            _userSensors[1].WriteToXml(XMLLib.AddXmlNode(destNode, "UserSensorCh1"));
        }

        public override void LoadFromXml(XmlNode sourceNode)
        {
            base.LoadFromXml(sourceNode);
            XmlNodeList nodes = sourceNode.SelectNodes("SensorType");
            // Sensor types are restored only when exactly four SensorType nodes exist; otherwise
            // the current types stay, and NodeToEnum is passed Range10mV as its default.
            if (nodes.Count == 4)
            {
                for (int ch = 0; ch < 4; ch++)
                    _SensorsType[ch].Public = (EnumB362SensorType)XMLLib.NodeToEnum(nodes[ch], EnumB362SensorType.Range10mV);
            }

            XmlNode node = XMLLib.GetXmlNode(sourceNode, "UserSensorCh0");
            // A null version is passed, and an absent UserSensorCh node leaves that channel's
            // gains as they were.
            if (node != null) _userSensors[0].ReadFromXml(node, null);
            node = XMLLib.GetXmlNode(sourceNode, "UserSensorCh1");
            if (node != null) _userSensors[1].ReadFromXml(node, null);
        }

        #endregion
    }
}

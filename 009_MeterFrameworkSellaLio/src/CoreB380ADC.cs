/*
 * Drives a B380ADC device with four channels, each having a range from the list {2, 20} and a
 * channel mode. Ranges are exposed as code-based settings whose change handlers feed a buffered
 * array and rescale the output to plus or minus half the range. Applying settings sends the
 * frequency levels, a per-channel gain flag and the modes. ParseRawData decodes samples by mode,
 * and modes and ranges are stored in XML.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using ValreNor;
using ValreNor.Transport;
using ValreNor.Xml;
using MeterFramework.Core;
using System.Xml;
using MeterFramework.Core.Helpers;

namespace MeterFramework.SellaLio
{
	[Guid("ECEB9A3F-36D7-481E-977A-F9B57A12AE84")]
    public class CoreB380ADC : CoreADCBase
	{
        #region OldCore
		protected B380ADC _SpecDevice;

		private static List<double> _ChRangesList = new List<double> { 2, 20 };

		/// <summary>
		/// User-facing range settings created in InitChannelSettings; until that runs, every
		/// element is null.
		/// </summary>
		private SettingsAsListOfCodes<double>[] _ChRanges = new SettingsAsListOfCodes<double>[4];
		/// <summary>
		/// Buffered mirror of _ChRanges that lets range changes be detected and sent on apply;
		/// every channel starts at 2.
		/// </summary>
		private BufferedArray<double> _ChRangesBuffered = new BufferedArray<double>(4, _ChRangesList[0]);
		private BufferedArray<EnumB380ChannelMode> _ChModes = new BufferedArray<EnumB380ChannelMode>(4, EnumB380ChannelMode.ADC);

		public CoreB380ADC(CoreScheme scheme) : base(scheme, TypeProtocol.TCP)
		{
			
		}

		protected CoreB380ADC(CoreScheme scheme, params TypeProtocol[] type) : base(scheme, type)
		{
			
		}

		protected override void CreateSpecDevice()
		{
			 _SpecDevice = new B380ADC(_Transport);
			_Device = _SpecDevice;
		}		

		protected override void InitDescription()
		{
			_Description.SetType("АЦП B380", "B380", Core.Helpers.EnumDeviceInterface.RS232,Core.Helpers.EnumSupportedModes.All);
			base.InitDescription();
		}

		public ISettingsAsCode<double> ChRange(int ch)
		{
			return _ChRanges[ch];
		}

		protected override void InitChannelSettings()
		{
			base.InitChannelSettings();
			for (int ch = 0; ch < 4; ch++)
			{
				_ChRanges[ch] = new SettingsAsListOfCodes<double>(_ChRangesList);
				// Every channel starts at 20, which matches the initial output limits of -10 to 10
				// set below.
				_ChRanges[ch].Value = 20.0;
				_ChRangesBuffered[ch].Public = _ChRanges[ch].Value;
				// The handler needs a per-iteration copy because the for variable is shared across
				// iterations; capturing ch directly would make every handler see the value left
				// after the loop.
				int chIndex = ch;
				_ChRanges[ch].OnChange +=
					() =>
					{
						_ChRangesBuffered[chIndex].Public = _ChRanges[chIndex].Value;
                        Outputs[chIndex].DefUnits = Properties.Resources.Units_V;
                        // Limits are half the range on either side of zero, so range 2 gives -1 to
                        // 1 and range 20 gives -10 to 10.
                        Outputs[chIndex].SetMinMax(-_ChRanges[chIndex].Value / 2.0, _ChRanges[chIndex].Value / 2.0);
					};

                Outputs[chIndex].DefUnits = Properties.Resources.Units_V;
                Outputs[chIndex].SetMinMax(-10, 10);
            }
		}


		public EnumB380ChannelMode GetChMode(int ch)
		{
			return _ChModes[ch].Public;
		}

		public void SetChMode(int ch, EnumB380ChannelMode value)
		{
			if (_ChModes[ch].Public == value) return;
			_ChModes[ch].Public = value;
			EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.OutputsSettingsChanged);
		}

		public override int CurrentRange(int ch)
		{
			return ((int)_ChRanges[ch].Code);
		}

		protected override int AppliedRange(int ch)
		{
			// Returns 0 when the applied range is 2 and 1 for anything else.
			return ((_ChRangesBuffered[ch].Protected == _ChRangesList[0]) ? 0 : 1);
		}

		

		protected override void ApplyOscSettings(bool forceAll)
		{
            base.ApplyOscSettings(forceAll);
            // Frequency levels are sent on every apply, whether they changed or not.
            _SpecDevice.SetFreqLevels(31000, 33200, false);

			// The | operator keeps SynchronizeAll running even when forceAll is true; each gain
			// flag is true when that channel's range is 20.
			if (_ChRangesBuffered.SynchronizeAll() | forceAll)
				_SpecDevice.SetGains(_ChRangesBuffered[0].Protected == _ChRangesList[1],
					_ChRangesBuffered[1].Protected == _ChRangesList[1],
					_ChRangesBuffered[2].Protected == _ChRangesList[1],
					_ChRangesBuffered[3].Protected == _ChRangesList[1], false);

			if (_ChModes.SynchronizeAll() | forceAll)
				_SpecDevice.SetChannelModes(_ChModes[0].Protected, _ChModes[1].Protected, 
                    _ChModes[2].Protected, _ChModes[3].Protected, false);
		}

		protected override void ApplyLoggerSettings()
		{
            base.ApplyLoggerSettings();

            _SpecDevice.SetFreqLevels(31000, 33200, false);

            _ChRangesBuffered.SynchronizeAll();
			_SpecDevice.SetGains(_ChRangesBuffered[0].Protected == _ChRangesList[1],
				_ChRangesBuffered[1].Protected == _ChRangesList[1],
				_ChRangesBuffered[2].Protected == _ChRangesList[1],
				_ChRangesBuffered[3].Protected == _ChRangesList[1], false);

			_ChModes.SynchronizeAll();
			_SpecDevice.SetChannelModes(_ChModes[0].Protected, _ChModes[1].Protected, _ChModes[2].Protected, _ChModes[3].Protected, false);

			
		}

		protected override bool CheckOscSettings()
		{
		    return base.CheckOscSettings() || _ChRangesBuffered.AnyChanged || _ChModes.AnyChanged;
		}


		/// <summary>
		/// Decodes by the synchronized mode: ADC uses the calibration, CalcRange scales by
		/// calibr.Gain, and CalcPeriod gives 100000 / value. Any other mode gives the low byte as a
		/// percent of low plus high byte, so 0x0301 gives 1 / (1 + 3) * 100 = 25. In float
		/// arithmetic, a zero value gives infinity for CalcPeriod and NaN for the last case.
		/// </summary>
		protected override float ParseRawData(ushort value, int ch, Calibration calibr)
		{
			if (_ChModes[ch].Protected == EnumB380ChannelMode.ADC)
				return calibr.ToValue(value);
			else if (_ChModes[ch].Protected == EnumB380ChannelMode.CalcRange)
				return value*calibr.Gain;
			else if (_ChModes[ch].Protected == EnumB380ChannelMode.CalcPeriod)
                return 100000.0f / value;
            else
                return (((float) (value & 0xFF))/((float) ((value & 0xFF) + (value >> 8))))*100;
		}

        public override void SaveToXml(XmlNode destNode)
        {
            base.SaveToXml(destNode);
            for (int ch = 0; ch < 4; ch++)
            {
                // ChMode and ChRange nodes are interleaved per channel; LoadFromXml selects each
                // name separately, so each list still comes back in channel order.
                XMLLib.AddXmlNode(destNode, "ChMode", _ChModes[ch].Public);
                XMLLib.AddXmlNode(destNode, "ChRange", _ChRanges[ch].Value);
            }
        }

        public override void LoadFromXml(XmlNode sourceNode)
        {
            base.LoadFromXml(sourceNode);
            XmlNodeList nodes = sourceNode.SelectNodes("ChMode");
            // Modes and ranges are each restored only when exactly four nodes of that name exist.
            if (nodes.Count == 4)
            {
                for (int ch = 0; ch < 4; ch++)
                    _ChModes[ch].Public = (EnumB380ChannelMode)XMLLib.NodeToEnum(nodes[ch], EnumB380ChannelMode.ADC);
            }
            nodes = sourceNode.SelectNodes("ChRange");
            if (nodes.Count == 4)
            {
                for (int ch = 0; ch < 4; ch++)
                {
                    _ChRanges[ch].Value = XMLLib.NodeToDouble(nodes[ch]);
                    // The buffered range is set here as well as the setting value, so the next
                    // apply sees the loaded range.
                    _ChRangesBuffered[ch].Public = _ChRanges[ch].Value;
                }
            }
        }

        #endregion
    }

}

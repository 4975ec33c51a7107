/*
 * Drives a four-channel ADC through a B360ADCS device object. A sensor type is chosen per channel
 * and buffered, then mapped to gain settings and sent to the device with SetChannel when
 * oscilloscope or logger settings are applied. The sensor type also sets each output's volt
 * limits. Power is switched on after capture and off before release.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using ValreNor;
using MeterFramework.Core;
using ValreNor.Transport;

namespace MeterFramework.SellaLio
{
	[Guid("923AE639-251D-4CBD-AC29-964A355EC18B")]
	public class CoreB360ADCS : CoreADCBase
	{
		#region OldCore
        protected B360ADCS _SpecDevice;

		/// <summary>
		/// Gain settings indexed by the integer value of the sensor type; with two entries, only
		/// sensor types whose integer value is 0 or 1 select an entry.
		/// </summary>
		private static List<ChGains> _ChRangesList = new List<ChGains>(new[]{ new ChGains(0x3C, 0, 0), new ChGains(0x3C, 4, 0) });

		/// <summary>
		/// Four per-channel sensor types, all starting at Range10mV; Public holds the value set
		/// through SetSensor, and Protected holds the value last synchronized for sending to the
		/// device.
		/// </summary>
		private BufferedArray<EnumB360SSensorType> _SensorsType = new BufferedArray<EnumB360SSensorType>(4, EnumB360SSensorType.Range10mV);

		private struct ChGains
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
		}

		public CoreB360ADCS(CoreScheme scheme) : base(scheme, TypeProtocol.TCP)
		{
			
		}

		protected CoreB360ADCS(CoreScheme scheme, params TypeProtocol[]protocols) : base(scheme, protocols)
		{
			
		}

		
		protected override void CreateSpecDevice()
		{
			_SpecDevice = new B360ADCS(_Transport);
			_Device = _SpecDevice;
		}		

		protected override void InitDescription()
		{
			_Description.SetType("АЦП B360-S", "B360-S", Core.Helpers.EnumDeviceInterface.RS232,Core.Helpers.EnumSupportedModes.All);
			base.InitDescription();
		}

		public EnumB360SSensorType GetSensor(int ch)
		{
			return _SensorsType[ch].Public;
		}

		public void SetSensor(int ch, EnumB360SSensorType value)
		{
			// Setting the same type again returns early, so no change event is raised and the
			// outputs are left untouched.
			if (_SensorsType[ch].Public == value) return;
			_SensorsType[ch].Public = value;
			EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.OutputsSettingsChanged);
            Outputs[ch].DefUnits = Properties.Resources.Units_V;
            // The output runs from 0 to 0.01 for Range10mV and from 0 to 0.04 for any other type.
            Outputs[ch].SetMinMax(0, (value == EnumB360SSensorType.Range10mV)? 0.01 : 0.04);
		}

		public override int CurrentRange(int ch)
		{
			return (int)_SensorsType[ch].Public;
		}

		protected override int AppliedRange(int ch)
		{
			return ((int)_SensorsType[ch].Protected);
		}


		protected override void InitChannelSettings()
		{
			base.InitChannelSettings();
			InitOutputsUnits();
		}

		private void InitOutputsUnits()
		{
		    for (int i = 0; i < Outputs.Count; i++)
		    {
		        Outputs[i].DefUnits = Properties.Resources.Units_V;
                Outputs[i].SetMinMax(0, (_SensorsType[i].Public == EnumB360SSensorType.Range10mV)? 0.01 : 0.04);
            }
		}


		protected override void ApplyOscSettings(bool forceAll)
		{
		    base.ApplyOscSettings(forceAll);
			for (int ch = 0; ch < 4; ch++)
			{
				// The non-short-circuit | makes Synchronize run on every channel even when
				// forceAll is true, so a forced apply also settles the buffered values.
				if (_SensorsType[ch].Synchronize() | forceAll)
				{
				    var g = _ChRangesList[(int) _SensorsType[ch].Protected];
				    _SpecDevice.SetChannel(g.Gain0, g.Gain1, g.Offset, ch);
				}
			}
		}

		protected override void ApplyLoggerSettings()
		{
			base.ApplyLoggerSettings();

			// Logger setup synchronizes every channel and then sends all four, whether they
			// changed or not.
			_SensorsType.SynchronizeAll();
			for (int ch = 0; ch < 4; ch++)
			{
                var g = _ChRangesList[(int)_SensorsType[ch].Protected];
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

        #endregion
    }
}

/*
 * Drives a B361ADCI device as an ADC with fixed volt outputs. Channel setup gives every output
 * limits of -2.5 to 2.5, with no per-channel range selection. The device is powered on after the
 * base capture and, when isReady is true, powered off before the base release.
 */
using System;
using System.Runtime.InteropServices;
using MeterFramework.Core;
using ValreNor.Transport;

namespace MeterFramework.SellaLio
{
	[Guid("77B06B74-6DE4-4208-81AB-314B57474328")]
	public class CoreB361ADCI : CoreADCBase
	{
        #region OldCore
        protected B361ADCI _SpecDevice;

		public CoreB361ADCI(CoreScheme scheme) : base(scheme, TypeProtocol.TCP)
		{
			
		}

		protected CoreB361ADCI(CoreScheme scheme, params TypeProtocol[]protocols) : base(scheme, protocols)
		{
			
		}

		
		protected override void CreateSpecDevice()
		{
			_SpecDevice = new B361ADCI(_Transport);
			_Device = _SpecDevice;
		}		

		protected override void InitDescription()
		{
			_Description.SetType("АЦП B360-I", "B360-I", Core.Helpers.EnumDeviceInterface.RS232,Core.Helpers.EnumSupportedModes.All);
			base.InitDescription();
		}

		protected override void InitChannelSettings()
		{
			base.InitChannelSettings();
			InitOutputsUnits();
		}

		private void InitOutputsUnits()
		{
			foreach (CoreOutput o in Outputs)
			{
				o.DefUnits = Properties.Resources.Units_V;
				// The same fixed limits apply to every output, and this class overrides none of
				// the range methods.
				o.SetMinMax(-2.5, 2.5);
			}
		}

		protected override void AfterCapture()
		{
		    base.AfterCapture();
			_SpecDevice.SetPower(true);
		}

		protected override void BeforeRelease(bool isReady)
		{
			if (isReady)
				_SpecDevice.SetPower(false);
			base.BeforeRelease(isReady);
		}

        #endregion
    }
}

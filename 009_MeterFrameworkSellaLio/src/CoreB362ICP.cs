using System.Net;
using ValreNor.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;
using MeterFramework.Core.MeasurementSettings;


namespace MeterFramework.SellaLio
{
    public class CoreB362ICP : CoreB361ADCI
    {
        public CoreB362ICP(CoreScheme scheme, params TypeProtocol[] protocols)
            : base(scheme, protocols)
        {
            // Runs after the base constructor, so this default address replaces the one the base
            // class set up.
            transportTcpIp.IPAddress = IPAddress.Parse("10.128.11.207");
        }
 
        protected override void CreateSpecDevice()
        {
            this._SpecDevice = new B362ICP(this._Transport);
            this._Device = this._SpecDevice;
        }

        protected override void InitDescription()
        {
            // Calling the base first lets this type and name override the inherited description.
            base.InitDescription();
            this._Description.SetType("АЦП B362", "B362", EnumDeviceInterface.Ethernet, EnumSupportedModes.TimeStamp | EnumSupportedModes.PCCycle);
        }

        /// <summary>
        /// Base settings are applied first, then every output is forced to volts with a symmetric
        /// range of -3 to 3.
        /// </summary>
        protected override void InitChannelSettings()
        {
            base.InitChannelSettings();
            foreach (CoreOutput i in Outputs)
            {
                i.DefUnits = "В";
                i.SetMinMax(-3, 3);
            }
        }
    }
}

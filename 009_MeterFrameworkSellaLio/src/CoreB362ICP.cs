/*
 * Core-side B362 module built on the B361 core. It picks the transport protocols, presets the TCP
 * address, creates the B362 device on the shared transport and labels it B362. Every output gets
 * volt units and a range of -3 to 3.
 */
using System.Runtime.InteropServices;
using ValreNor.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;


namespace MeterFramework.SellaLio
{
    [Guid("95BE5E49-90B7-475A-8E69-ACF476FA4988")]
    public class CoreB362ICP : CoreB361ADCI
    {
        /// <summary>
        /// Without protocols (a measurement reopened from its file) the links of GuiB362ICP are used.
        /// </summary>
        public CoreB362ICP(CoreScheme scheme, params TypeProtocol[] protocols)
            : base(scheme, protocols.Length > 0 ? protocols : new[] { TypeProtocol.UDP, TypeProtocol.TCP })
        {
            transportTcpIp.IPAddress = DeviceAddress.Get("10.128.11.207");
        }
 
        protected override void CreateSpecDevice()
        {
            this._SpecDevice = new B362ICP(this._Transport);
            // Both fields hold the same instance, so base code using the generic device reaches
            // the B362.
            this._Device = this._SpecDevice;
        }

        protected override void InitDescription()
        {
            base.InitDescription();
            this._Description.SetType("АЦП B362", "B362", EnumDeviceInterface.Ethernet_TCPIP, EnumSupportedModes.All);
        }

        protected override void InitChannelSettings()
        {
            // Base settings run first, so the units and range below replace what the base gave
            // each output.
            base.InitChannelSettings();
            foreach (CoreOutput i in Outputs)
            {
                i.DefUnits = "В";
                i.SetMinMax(-3, 3);
            }
        }
    }
}

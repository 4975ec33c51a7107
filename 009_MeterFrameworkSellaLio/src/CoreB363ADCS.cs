/*
 * Core-side B363 strain module on the B360 core, fixed to UDP then TCP, with a preset TCP address.
 * It creates the B363 device on the shared transport and labels it B363.
 */
using System;
using System.Runtime.InteropServices;
using ValreNor.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;


namespace MeterFramework.SellaLio
{
    [Guid("D30F456C-D4CD-487A-BD33-C9EAD2F9F72C")]
    public class CoreB363ADCS : CoreB360ADCS
    {
        public CoreB363ADCS(CoreScheme scheme) :
            base(scheme, TypeProtocol.UDP, TypeProtocol.TCP)
        {
            transportTcpIp.IPAddress = DeviceAddress.Get("10.128.11.205");
        }


        protected override void CreateSpecDevice()
        {
            this._SpecDevice = new B363ADCS(_Transport);
            this._Device = this._SpecDevice;
        }

        protected override void InitDescription()
        {
            // The base description is filled first, and SetType then sets the B363 type over it.
            base.InitDescription();
            this._Description.SetType("АЦП B363", "B363", EnumDeviceInterface.Ethernet_TCPIP, EnumSupportedModes.All);
        }
    }
}

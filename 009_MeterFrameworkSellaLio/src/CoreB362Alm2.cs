using System.Runtime.InteropServices;
using ValreNor.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;

namespace MeterFramework.SellaLio
{
    [Guid("D93366DE-D9B7-4185-8355-F5714D6E97C7")]
    public class CoreB362Alm2 : CoreB360ADCS
    {
        /// <summary> Конструктор для использования в нативных проектах </summary>
        /// <param name="scheme"> параметр к которому привязано устройство (для нативных проектов возможно введение потоконезависимого класса) </param>
        public CoreB362Alm2(CoreScheme scheme) :
            base(scheme, new TypeProtocol[] { TypeProtocol.USB2, TypeProtocol.TCP })
        {
            // Default address used when the device is reached over TCP.
            transportTcpIp.IPAddress = DeviceAddress.Get("10.128.11.205");
        }

        protected override void CreateSpecDevice()
        {
            // The specific device and the general device reference are the same instance.
            _SpecDevice = new B362Alm2(_Transport);
            _Device = _SpecDevice;
        }

        protected override void InitDescription()
        {
            // The base description is set up first, and the type set here then overrides it.
            base.InitDescription();
            _Description.SetType("АЦП B362", "B362", EnumDeviceInterface.Ethernet_TCPIP, EnumSupportedModes.All);
        }
    }
}

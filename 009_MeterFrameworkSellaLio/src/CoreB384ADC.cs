using System;
using System.Runtime.InteropServices;
using ValreNor.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;

namespace MeterFramework.SellaLio
{
    [Guid("91A895A3-385B-4F36-AB8F-62B7DBC4A8FB")]
    public class CoreB384ADC : CoreB380ADC
    {
        /// <summary> Конструктор для использования в нативных проектах </summary>
        /// <param name="scheme"> параметр к которому привязано устройство (для нативных проектов возможно введение потоконезависимого класса) </param>
        public CoreB384ADC(CoreScheme scheme) :
            base(scheme, new TypeProtocol[] { TypeProtocol.USB2, TypeProtocol.TCP })
        {
            // Default address used when the device is reached over TCP.
            transportTcpIp.IPAddress = DeviceAddress.Get("10.128.11.148");
        }

        protected override void CreateSpecDevice()
        {
            // The specific device and the general device reference are the same instance.
            _SpecDevice = new B384ADC(_Transport);
            _Device = _SpecDevice;
        }

        protected override void InitDescription()
        {
            base.InitDescription();
            _Description.SetType("АЦП B384", "B384", EnumDeviceInterface.Ethernet_TCPIP, EnumSupportedModes.All);
        }
    }
}

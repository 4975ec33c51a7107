/*
 * Wires the B363 ADC board into the framework over USB2 or TCP, creating a B363Alm2 device object,
 * describing it as a TCP/IP ADC, and limiting each output to a range of -3 to +3 volts.
 */
using System.Runtime.InteropServices;
using ValreNor.Transport;
using MeterFramework.SellaLio.Properties;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// The fixed GUID gives the class a stable identity for COM and native callers.
    /// </summary>
    [Guid("8CE6FC61-93BF-46D5-BE68-D0FBD610E391")]
    public class CoreB363Alm2 : CoreB361ADCI
    {
        /// <summary> Конструктор для использования в нативных проектах </summary>
        /// <param name="scheme"> параметр к которому привязано устройство (для нативных проектов возможно введение потоконезависимого класса) </param>
        public CoreB363Alm2(CoreScheme scheme) :
            base(scheme, new TypeProtocol[] { TypeProtocol.USB2, TypeProtocol.TCP })
        {
            transportTcpIp.IPAddress = DeviceAddress.Get("10.128.11.207");
        }

        protected override void CreateSpecDevice()
        {
            _SpecDevice = new B363Alm2(_Transport);
            // The same instance serves as both the specific and the generic device.
            _Device = _SpecDevice;
        }

        protected override void InitDescription()
        {
            base.InitDescription();
            _Description.SetType("АЦП B363", "B363", EnumDeviceInterface.Ethernet_TCPIP, EnumSupportedModes.All);
        }

        protected override void InitChannelSettings()
        {
            base.InitChannelSettings();

            // Runs after the base settings, so the volt units and the -3 to +3 range override any
            // values the base gave each output.
            foreach (var output in Outputs)
            {
                output.DefUnits = Resources.Units_V;
                output.SetMinMax(-3, +3);
            }
        }
    }
}

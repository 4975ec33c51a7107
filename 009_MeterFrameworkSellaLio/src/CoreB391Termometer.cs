/*
 * Configures a B391 thermometer core on top of the B390 core, reaching the device over either TCP
 * or an FTDI serial link through one fused transport. DefaultInit builds the transport and fills
 * in default network and serial parameters. It then creates the device object, the capturer and
 * both measurers, wires their data and running-state events to the inherited handlers, and starts
 * the capturer last. The description's interface field follows whichever protocol the fused
 * transport is currently using, and Refresh maps IsReady onto the description state.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;

using ValreNor;
using ValreNor.Transport;

using MeterFramework.Core.Devices;
using MeterFramework.Core.Helpers;

using MeterFramework.SellaLio.Transport;
using MeterFramework.SellaLio.Helpers;

namespace MeterFramework.SellaLio
{
    [Guid("A0116555-C7D5-4F6D-AA58-C03790BBEDC1")]
    public class CoreB391Termometer : CoreB390Termometer
    {
        SerialPortTransport _TransportCom;

        public CoreB391Termometer(MeterFramework.Core.CoreScheme scheme)
            :base(scheme)
        {
        }

        /// <summary>
        /// Order matters here: the fused transport must exist before its TCP and serial parts are
        /// fetched from it, and the capturer is started only after every other member and the
        /// capture ID are set.
        /// </summary>
        protected override void DefaultInit()
        {
            _Transport = new FusedTransport(TypeProtocol.FTDI, TypeProtocol.TCP);
            transportTcpIp = _Transport.GetProtocol<TCPIPTransport>();

            transportTcpIp.IPAddress = DeviceAddress.Get("10.128.11.159");
            transportTcpIp.Port = 26737;
            transportTcpIp.Timeout = 500;
            NetworkSettings = new TCPIPCoreNetworkSettings(transportTcpIp, this);

            FusedSettings = new FusedCoreSettings(_Transport, this);

            // The serial part comes from the same fused transport as the TCP part. These values
            // are only its starting parameters: 8 data bits, no parity and one stop bit on a fixed
            // port name.
            _TransportCom = _Transport.GetProtocol<SerialPortTransport>();
            _TransportCom.Timeout = 100;   
            _TransportCom.PortBaudRate = 250000;
            _TransportCom.PortDataBits = 8;
            _TransportCom.PortParity = Parity.None;
            _TransportCom.PortStopBits = StopBits.One;
            _TransportCom.PortName = "COM5";

            SetOutputsCount(4);

            _Device = new B391Termometr(_Transport);

            _DeviceCapturer = new DeviceCapturer(this);
            
            _MeterMeasurer = new MeterMeasurer(this, 200);
            _OscMeasurer = new OscillographicMeasurer(this);
            
            _MeterMeasurer.OnDataReady  += this.ProcessMeterData;
            _OscMeasurer.OnDataReady    += this.ProcessOscData;

            // Both measurers report to the same running-state handler, so either one starting or
            // stopping updates the shared state.
            _MeterMeasurer.OnRunningStateChanged    += this.SetRunningState;
            _OscMeasurer.OnRunningStateChanged      += this.SetRunningState;

            InitDescription();
            InitOutputsUnits();
            InitTimeBaseSettings();

            // Packs the first four bytes of the local address into a uint in machine byte order.
            // For example, bytes 1, 2, 3, 4 give 0x04030201 on a little-endian machine.
            byte[] ip = NetLib.LocalIP4.GetAddressBytes();
            _CaptureID_Const = BitConverter.ToUInt32(ip, 0);
            _DeviceCapturer.Run();
        }

        protected override void InitDescription()
        {
            base.InitDescription();
            _Description.SetType
                ("Измеритель температуры B391", "B391",
                EnumDeviceInterface.RS232,
                EnumSupportedModes.All);
        }

        protected override void UpdateInfoInDescription(R14Register r14)
        {
            base.UpdateInfoInDescription(r14);
            // Only TCP maps to Ethernet; any other current protocol, FTDI included, is reported as
            // RS232. The time base settings are then rebuilt after the base has refreshed its own
            // info.
            _Description.Interface = _Transport.CurrentTypeProtocol == TypeProtocol.TCP ? EnumDeviceInterface.Ethernet_TCPIP : EnumDeviceInterface.RS232;
            InitTimeBaseSettings();
        }

        protected override void UpdateTypeInterface()
        {
            _Description.Interface = _Transport.CurrentTypeProtocol == TypeProtocol.TCP ? EnumDeviceInterface.Ethernet_TCPIP : EnumDeviceInterface.RS232;
        }

        public override void Refresh()
        {
            // Only the ready state is updated here; nothing is read from the device.
            _Description.State = IsReady ? EnumSourceState.Ready : EnumSourceState.NotReady;
        }
    }
}

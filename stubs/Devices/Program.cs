// Stand-in for the SellaLio devices and instruments (hardware), as a program:
//   mono DeviceStandIns.exe <device> [--host 127.0.0.1] [--port N] [--serial /tmp/ttyDevice]
// serves the device until it is stopped (Ctrl+C).

using System;
using System.Threading;

namespace DeviceStandIns
{
    public static class Program
    {
        private static readonly int[] DefaultPorts = { 26737, 5000, 25000 };

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: DeviceStandIns <device> [--host H] [--port N] [--serial PATH]");
                Console.Error.WriteLine("devices: " + StandIn.Devices);
                return 2;
            }
            string device = args[0].ToLowerInvariant(), host = "127.0.0.1", serial = null;
            int port = device == "optocon" || device == "rfgen" ? DefaultPorts[1] : device == "dme5000" ? DefaultPorts[2] : DefaultPorts[0];
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--host": host = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--serial": serial = args[i + 1]; break;
                }
            }
            using (var standIn = StandIn.Start(device, host, port, serial))
            {
                if (standIn.Tcp != null)
                    Console.WriteLine(device + ": TCP " + host + ":" + standIn.Tcp.Port);
                if (standIn.Udp != null)
                    Console.WriteLine(device + ": UDP " + host + ":" + standIn.Udp.Port);
                if (standIn.Pty != null)
                    Console.WriteLine(device + ": serial " + standIn.Pty.PortName);
                string usb = standIn.UsbEntry("S" + standIn.Tcp?.Port);
                if (usb != null)
                    Console.WriteLine("USB2: FTD2XX_DEVICES=\"" + usb + "\"");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
            return 0;
        }
    }
}

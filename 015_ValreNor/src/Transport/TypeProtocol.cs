namespace ValreNor.Transport
{
    /// <summary>
    /// Kind of link to a device, one per transport class.
    /// </summary>
    public enum TypeProtocol
    {
        /// <summary>Ethernet, TCP/IP (TCPIPTransport).</summary>
        TCP,
        /// <summary>Ethernet, UDP (UDPTransport).</summary>
        UDP,
        /// <summary>USB 2 through the FTDI D2XX driver.</summary>
        USB2,
        /// <summary>USB 3 through the FTDI D3XX driver.</summary>
        USB3,
        /// <summary>USB through the FTDI virtual COM port (SerialPortTransport).</summary>
        FTDI,
        /// <summary>Plain serial port, RS-232 (SerialPortTransport).</summary>
        SerialPort
    }
}

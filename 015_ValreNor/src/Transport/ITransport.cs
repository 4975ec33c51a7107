namespace ValreNor.Transport
{
    /// <summary>
    /// A link to a device. Callers may hold Locker across a whole Send/Read exchange.
    /// </summary>
    public interface ITransport
    {
        object Locker { get; }
        bool Connected { get; }
        void Connect();
        void Disconnect();
        void Send(byte[] buffer, int offset, int size);
        int Read(byte[] buffer, int offset, int size);
        byte[] Read(int size);
        void DiscardInBuffer();
        int Available { get; }
        TypeProtocol GetTypeProtocol();
    }
}

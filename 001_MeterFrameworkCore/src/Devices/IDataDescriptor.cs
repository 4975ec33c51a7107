/*
 * Measurers poll DataIsReady and DataOverflow to decide when to read a block.
 */
namespace MeterFramework.Core.Devices
{
    public interface IDataDescriptor
    {
        bool DataIsReady { get; }
        bool DataOverflow { get; }
        int DataSize { get; }
        double SamplingTime { get; }
        ulong Time { get; }
    }
}

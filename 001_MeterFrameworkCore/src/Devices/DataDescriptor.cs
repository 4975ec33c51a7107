/*
 * Holds settable values describing one block of acquired data, read through IDataDescriptor.
 */
namespace MeterFramework.Core.Devices
{
    public class DataDescriptor: IDataDescriptor
    {
        public bool DataIsReady { get; set; }
        public bool DataOverflow { get; set; }
        public int DataSize { get; set; }
        public double SamplingTime { get; set; }
        public ulong Time { get; set; }
    }
}

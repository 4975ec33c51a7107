/*
 * Device driven by MeterMeasurer through Init, ApplySettings and Start, then repeated GetDataInfo
 * and ReadData calls, and finally Finish.
 */
namespace MeterFramework.Core.Devices
{
    public interface ILogerDevice
    {
        bool IsReady { get; }
        void Init();
        void ApplySettings();
        void Start();
        void Finish();

        IDataDescriptor GetDataInfo();
        void ReadData(IDataDescriptor descriptor, out object buffer);
        
        MeasureInFile MeasureInFile { get; }
    }
}

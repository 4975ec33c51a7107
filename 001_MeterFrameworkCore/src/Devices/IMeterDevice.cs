/*
 * Extends ICapturedDevice with a work mode chosen at Init, and with separate frame and meter data
 * reads.
 */
namespace MeterFramework.Core.Devices
{
    public enum EnumWorkMode
    {
        Oscillograph,
        Meter,
    }
    public interface IMeterDevice: ICapturedDevice
    {
        bool IsModeSupported(EnumWorkMode mode);

        void Init(EnumWorkMode mode);
        void ApplySettings();
        void Start();
        void Finish();

        bool SettingsIsChanged { get; }

        IDataDescriptor GetFrameDataInfo();
        void ReadFrameData(IDataDescriptor descriptor, out object buffer);

        IDataDescriptor GetMeterDataInfo();
        void ReadMeterData(IDataDescriptor descriptor, out object buffer);
    }
}

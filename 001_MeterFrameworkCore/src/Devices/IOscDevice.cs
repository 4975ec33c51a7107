/*
 * Device driven by OscillographicMeasurer: ApplySettings(true) follows Init, and
 * ApplySettings(false) runs before each frame.
 */
namespace MeterFramework.Core.Devices
{
    public interface IOscDevice
    {
        bool IsReady { get; }

        void Init();
        void ApplySettings(bool forceAll);
        void Start();
        void Finish();

        bool SettingsIsChanged { get; }

        IDataDescriptor GetDataInfo();
        void ReadData(IDataDescriptor descriptor, out object buffer);
    }
}

/*
 * Supplies the file name and the repeated measurement step that MeasureInFile runs on its thread.
 */
namespace MeterFramework.Core.Devices
{
    public interface IMeasureInFileHelper
    {
        string GetRawDataFileName();

        void Measurement(FileWrapper fileHelper);
    }
}

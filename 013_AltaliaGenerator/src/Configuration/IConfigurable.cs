/*
 * Contract for objects that read and write their settings in a Bundle.
 */
namespace Altalia.Generator.Configuration
{
    public interface IConfigurable
    {
        void LoadSettings(Bundle bundle);
        void SaveSettings(Bundle bundle);
    }
}

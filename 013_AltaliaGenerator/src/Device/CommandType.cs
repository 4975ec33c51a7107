/*
 * Command kinds, each pinned to an explicit numeric code from 0 to 5.
 */
namespace Altalia.Generator.Device
{
    public enum CommandType
    {
        OffsetCommand = 0, 
        AmplitudeCommand = 1, 
        FrequencyCommand = 2, 
        SignalCommand = 3, 
        GraphUpdCommand = 4, 
        UpdCommand = 5
    }
}

/*
 * Describes a message with a source, data, an inner message and log text.
 */
namespace MeterFramework.GraphNetwork
{
    public interface IMessage
    {
        object Source { get; }
        object Data { get; }
        IMessage Message { get; }

        string ToLog();
    }
}

/*
 * Declares an internal class that has no members.
 */
namespace MeterFramework.Core
{
    class MultiTransport
    {
    }
}

/*
 * Declares a void callback that receives an ISignal and a double sample time.
 */
namespace Altalia.Signals;

public delegate void PageStoredDelegate(ISignal signal, double sampleTime);

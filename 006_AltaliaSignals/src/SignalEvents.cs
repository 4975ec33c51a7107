/*
 * Declares two void callback delegates, one taking an ISignal and one taking no arguments.
 */
namespace Altalia.Signals;

public delegate void SignalEventDelegate(ISignal signal);
public delegate void SignalAbstractEventDelegate();

/*
 * Declares the callback signatures for unit changes, data delivery and running-state changes.
 */
using MeterFramework.Core.Helpers;

namespace MeterFramework.Core
{
    public delegate void DelegateOnCoreUnitChanged(OnCoreUnitChangedArgs arg);
    public delegate void DelegateOnDataReady(object data, object descriptor);
    public delegate void DelegateOnRunningStateChanged(object sender, EnumRunningState newstate);
}

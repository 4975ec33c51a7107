/*
 * Event data naming the unit that changed and the kind of change.
 */
namespace MeterFramework.Core
{
	public class OnCoreUnitChangedArgs
	{
		public EnumCoreUnitChangeType ChangeType;

		public OnCoreUnitChangedArgs(CoreUnit source, EnumCoreUnitChangeType changeType)
		{
			Source = source;
			ChangeType = changeType;
		}
		public CoreUnit Source { get; private set; }
	}
}

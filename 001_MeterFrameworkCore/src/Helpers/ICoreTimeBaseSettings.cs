namespace MeterFramework.Core.Helpers
{
    /// <summary>
    /// Time base of an acquisition: DataSize, PrePostHist and SamplingTime each carry their own
    /// current value and allowed range.
    /// </summary>
    public interface ICoreTimeBaseSettings
    {
        /// <remarks>
        /// The length of acquisition data in reading points.
        /// </remarks>
        ISettingsAsValue<int> DataSize { get; }

        /// <remarks>
        /// The sample number selected before the event or after event for trigger recording.
        /// </remarks>
        ISettingsAsValue<int> PrePostHist { get; }

        /// <summary>
        /// Sampling time in seconds
        /// </summary>
        ISettingsAsValue<double> SamplingTime { get; }
    }
}

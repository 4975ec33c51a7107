namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Contains function of type of interplate for samples between different channels (union, intersect)
    /// </summary>
    public enum EnumSamplingInterpolation
    {
        /// <summary>
        /// Answer the entire range for channels with different measurement ranges
        /// </summary>
        Union,
        /// <summary>
        ///  Answer the corresponding range of that channel which has the smallest range of the set
        /// </summary>
        Intersect,
    }
}

namespace ValreNor
{
    /// <summary>
    /// A value shared between threads: writers change it, readers see it only after Synchronize.
    /// </summary>
    public interface IBufferedValue
    {
        void Synchronize();
        bool Changed { get; }
    }

    /// <summary>
    /// Writers set Public; readers see Protected, which Synchronize updates from Public.
    /// </summary>
    public interface IBufferedValue<T> : IBufferedValue
    {
        T Public { get; set; }
        T Protected { get; }
    }
}

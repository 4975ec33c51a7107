namespace Altalia.GraphComponent.Signals
{
    /// <summary>
    /// Values Ys at the times XOrigin + i * XFactor: an Array1DWrapper under the name its callers use.
    /// </summary>
    public class YarrayXdxSignalF : Array1DWrapper
    {
        /// <summary>
        /// The values; setting them refreshes the data range and raises the change event.
        /// </summary>
        public float[] Ys
        {
            get { return Array; }
            set { Array = value; }
        }
    }
}

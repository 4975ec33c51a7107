/*
 * Holds one graph refresh: theoretical and measured sample arrays plus a frequency, with no
 * setters exposed outside the class. The arrays are stored by reference.
 */
namespace Altalia.Generator.Device
{
    class GraphUpdate
    {
        public double[] TheoreticalSignal { get; private set; }
        public double[] RealSignal { get; private set; }
        public double Frequency { get; private set; }

        public GraphUpdate(double[] theoreticalSignal, double[] realSignal, double frequency)
        {
            TheoreticalSignal = theoreticalSignal;
            RealSignal = realSignal;
            Frequency = frequency;
        }
    }
}

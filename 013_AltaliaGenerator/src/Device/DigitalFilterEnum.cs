using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Device
{
    /// <summary>
    /// Wraps a filter type for display; any value without a case shows "Unknown Filter".
    /// </summary>
    public class DigitalFilterEnum
    {
        private DigitalFilterType types;
        public DigitalFilterEnum(DigitalFilterType types)
        {
            this.types = types;
        }

        public DigitalFilterType Value => types;
        public string DisplayValue => ToString();

        public override string ToString()
        {
            var ts = "Unknown Filter";
            switch (types)
            {
                case DigitalFilterType.NoneSpecialFilter:
                    ts = "Выкл.";
                    break;
                case DigitalFilterType.DigitalFilter_SinX_x:
                    ts = "1/Sinc";
                    break;
            }
            return ts;
        }
    }
}

/*
 * Wraps a DacRange so it can be shown as text and compared, mapping each known range to its
 * symmetric voltage span with a localized unit.
 */
using Altalia.Generator.Properties;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Configuration
{
    public class DacRangeIteam
    {
        private DacRange _dacRange;
        public DacRangeIteam(DacRange dacRange)
        {
            _dacRange = dacRange;
        }

        public DacRange GetRange()
        {
            return _dacRange;
        }

        /// <summary>
        /// Vdac3, Vdac10 and Vdac2 map to their plus/minus span, Auto to a fixed label, and any
        /// other value to a fallback text.
        /// </summary>
        public override string ToString()
        {
            if (_dacRange == DacRange.Vdac3)
            {
                return "-3/+3 " + Resources.Unit_Volt;
            }
            if (_dacRange == DacRange.Vdac10)
            {
                return "-10/+10 " + Resources.Unit_Volt;
            }
            if (_dacRange == DacRange.Vdac2)
            {
                return "-2/+2 " + Resources.Unit_Volt;
            }
            else if (_dacRange == DacRange.Auto)
            {
                return "Диапазон";
            }
            return "DacRange ToString";
        }

        public override bool Equals(object obj)
        {
            return obj is DacRangeIteam iteam && _dacRange.Equals(iteam._dacRange);
        }

        /// <summary>
        /// Compares against a bare DacRange without wrapping it first.
        /// </summary>
        public bool Equal(DacRange range)
        {
            return _dacRange.Equals(range);
        }
    }
}

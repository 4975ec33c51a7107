/*
 * Wraps a StartSource value for display, turning each known source into its localized resource
 * text and comparing wrappers by the source they hold.
 */
using System.Text;
using GeneratorsLibrary.Interop;
using Altalia.Generator.Properties;

namespace Altalia.Generator.Controls.Value
{
    internal class StartSourceValue
    {
        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        readonly StartSource _source;

        public StartSource GetStartSource()
        {
            return _source;
        }

        public StartSourceValue(StartSource source)
        {
            _source = source;
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            switch (_source)
            {
                case StartSource.InternalStart:
                    stringBuilder.Append(Resources.StartSource_InternalStart);
                    break;
                case StartSource.ExternalStart:
                    stringBuilder.Append(Resources.StartSource_ExternalStart);
                    break;
                case StartSource.AnotherChanStart:
                    stringBuilder.Append(Resources.StartSource_AnotherChanStart);
                    break;
                case StartSource.TriggerStart:
                    stringBuilder.Append(Resources.StartSource_TriggerStart);
                    break; 
                default:
                    // Any source not listed above shows as a fixed placeholder text.
                    stringBuilder.Append("UnknownSource");
                    break;
            }

            return stringBuilder.ToString();
        }

        public override bool Equals(object obj)
        {
            // A null or non-StartSourceValue argument gives null on the left, and the lifted
            // comparison then returns false.
            return (obj as StartSourceValue)?.GetStartSource() == _source;
        }
    }
}

/*
 * Pairs an interpolation type from the generators library with its localized display name, for use
 * as a list item whose ToString is that name. Instances are created only through
 * FactoryInterpolate. Two instances are equal when their types match.
 */
using Altalia.Generator.Properties;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Controls.Value
{
	internal class InterpolateValue
	{
		private readonly InterpolateType type;
		private readonly string _name;
		
		public GeneratorsLibrary.Interop.InterpolateType GetInterpolateType()
		{
			return this.type;
		}
		
		private InterpolateValue(InterpolateType type, string name)
		{
			this.type = type;
			_name = name;
		}
		
		/// <summary>
		/// Returns null for InterpolateType_Undefined and for any value outside the listed cases,
		/// so callers must check for null before adding the result to a list.
		/// </summary>
		public static InterpolateValue FactoryInterpolate(InterpolateType type)
        {
        	string s;
        	switch(type)
        	{
        		case InterpolateType.InterpolateType_LeftPoint:
        		{
        			s = Resources.Signal_ImportInterpolationType1;
        			break;
        		}
        		case InterpolateType.InterpolateType_RightPoint:
        		{
        			s = Resources.Signal_ImportInterpolationType2;
        			break;
        		}
        		case InterpolateType.InterpolateType_Undefined:
        		{
        			return null;
        		}
        		case InterpolateType.InterpolateType_Linear:
        		{
        			s = Resources.Signal_ImportInterpolationType4;
        			break;
        		}
        		case InterpolateType.InterpolateType_Closest:
        		{
        			s = Resources.Signal_ImportInterpolationType5;
        			break;
        		}
        		case InterpolateType.InterpolateType_Cubic:
        		{
        			s = Resources.Signal_ImportInterpolationType6;
        			break;
        		}
        		default:
        		{
        			return null;
        		}
        	}
            return new InterpolateValue(type, s);
        }
        
        public override string ToString()
        {
        	return _name;
        }
        
        public override bool Equals(object obj)
        {
        	// A null argument, or any object that is not an InterpolateValue, yields a null type
        	// and therefore false. Otherwise only the types are compared, not the names.
        	InterpolateType? t = (obj as InterpolateValue)?.GetInterpolateType();
        	return t!=null && type == t;
        }
	}
}

/*
 * Applies value * Multiplier + Offset, and its inverse, to single values, ranges, rectangles, and
 * arrays or lists of the sample structs. An _empty flag is recomputed in every setter and
 * constructor. It lets most bulk methods return without touching data when the transform is the
 * identity (multiplier 1, offset 0). Wherever a minimum and a maximum travel together, a negative
 * multiplier swaps them after scaling so min stays below max. List overloads write a rebuilt or
 * modified copy back to each index, while array overloads change elements in place.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Altalia.Signals
{
	public class LinearTransform
	{
		private float _multiplier = 1;
		private float _offset;
		/// <summary>
		/// True only for the identity. The test is an exact float comparison, so a multiplier of
		/// 0.9999999f does not count as empty.
		/// </summary>
		private bool _empty = true;

		public float Multiplier
		{
			get { return _multiplier; }
			set
			{
				_multiplier = value;
				// Computed from both fields, so setting Multiplier back to 1 restores the empty
				// state only when Offset is also 0.
				_empty = (_multiplier == 1 && _offset == 0);
			}
		}

		public float Offset
		{
			get { return _offset; }
			set
			{
				_offset = value;
				_empty = (_multiplier == 1 && _offset == 0);
			}
		}

		public bool IsEmpty()
		{
			return _empty;
		}

		public LinearTransform()
		{
			_empty = true;
			_multiplier = 1;
			_offset = 0;
		}

		/// <summary>
		/// Example: (1, 0) is empty, while (2, 0) and (1, 0.5f) are not.
		/// </summary>
		public LinearTransform(float multiplier, float offset)
		{
			_multiplier = multiplier;
			_offset = offset;
			_empty = (_multiplier == 1 && _offset == 0);
		}

		//-----Transform value---------------------------------

		public float ValueTransform(float val)
		{
			return val * _multiplier + _offset;
		}

		public double ValueTransform(double val)
		{
			// Computed in double; the float fields are widened to double first.
			return val * _multiplier + _offset;
		}

		//---------------------------------------------------

		public float ValueReverse(float val)
		{
			// Inverse of ValueTransform: with multiplier 2 and offset 1, the value 7 maps back to
			// 3. It inverts only while the multiplier is non-zero.
			return (val - _offset) / _multiplier;
		}

		public double ValueReverse(double val)
		{
			return (val - _offset) / _multiplier;
		}

		//-----Transform range---------------------------------

		public void RectTransform(ref RectD rect)
		{
			// An identity transform leaves the rect untouched; Left and Right are never changed
			// here, because only Y is transformed.
			if (_empty) return;
			if (_multiplier >= 0)
			{
				rect.Top = rect.Top * _multiplier + _offset;
				rect.Bottom = rect.Bottom * _multiplier + _offset;
			}
			else //changing maximizing and minimizing places
			{
				Debug.Assert(rect.Top >= rect.Bottom);

				// Example: multiplier -2, offset 1, Top 3, Bottom -1. The new Top is -1*-2+1 = 3
				// and the new Bottom is 3*-2+1 = -5.
				double temp = rect.Bottom * _multiplier + _offset;
				rect.Bottom = rect.Top * _multiplier + _offset;
				rect.Top = temp;
				Debug.Assert(rect.Top >= rect.Bottom);
			}
		}

		public void RangeTransform(ref double minVal, ref double maxVal)
		{
			// There is no _empty check here, but the identity arithmetic leaves both values as
			// they were anyway.
			if (_multiplier >= 0)
			{
				minVal = minVal * _multiplier + _offset;
				maxVal = maxVal * _multiplier + _offset;
			}
			else //changing maximizing and minimizing places
			{
				Debug.Assert(maxVal >= minVal);

				// The same swap as in RectTransform: the old max, scaled by a negative multiplier,
				// becomes the new min.
				double temp = maxVal * _multiplier + _offset;
				maxVal = minVal * _multiplier + _offset;
				minVal = temp;
				Debug.Assert(maxVal >= minVal);
			}
		}

		//------------------------------------------------

		public void ListTransform(List<DataSample> smpl)
		{
			if (_empty) return;
			// Each element is replaced by a new DataSample that keeps the original time and holds
			// the transformed value.
			for (int i = 0; i < smpl.Count; i++)
				smpl[i] = new DataSample(smpl[i].Time, smpl[i].Value * _multiplier + _offset);
		}

		public void ListTransform(DataSample[] smpl)
		{
			if (_empty) return;
			for (int i = 0; i < smpl.Length; i++)
				smpl[i].Value = smpl[i].Value * _multiplier + _offset;
		}

		public void ListTransform(List<GraphSample> smpl)
		{
			if (_empty) return;
			if (_multiplier >= 0)
			{
				// GraphSample is a struct and the list indexer returns a copy. Each sample is
				// copied out, transformed and stored back; calling TransformYPos on smpl[i]
				// directly would only change a temporary copy.
				for (int i = 0; i < smpl.Count; i++)
				{
					GraphSample tfmd = smpl[i];
					tfmd.TransformYPos(_multiplier, _offset);
					smpl[i] = tfmd;
				}
			}
			else
			{
				for (int i = 0; i < smpl.Count; i++)
				{
					GraphSample tfmd = smpl[i];
					tfmd.TransformYNeg(_multiplier, _offset);
					smpl[i] = tfmd;
				}
			}
		}

		public void ListTransform(GraphSample[] smpl)
		{
			if (_empty) return;
			if (_multiplier >= 0)
			{
				// Array elements change in place, with the same arithmetic as
				// GraphSample.TransformYPos but without its argument check.
				for (int i = 0; i < smpl.Length; i++)
				{
					smpl[i].MinPoint.Y = smpl[i].MinPoint.Y * _multiplier + _offset;
					smpl[i].MaxPoint.Y = smpl[i].MaxPoint.Y * _multiplier + _offset;
				}
			}
			else
			{
				for (int i = 0; i < smpl.Length; i++)
				{
					// Inline form of TransformYNeg: the times swap along with the values, so each
					// Y stays with its own X.
					double tempTime = smpl[i].MaxPoint.X;
					double temp = smpl[i].MaxPoint.Y;
					smpl[i].MaxPoint.X = smpl[i].MinPoint.X;
					smpl[i].MaxPoint.Y = smpl[i].MinPoint.Y * _multiplier + _offset;
					smpl[i].MinPoint.X = tempTime;
					smpl[i].MinPoint.Y = temp * _multiplier + _offset;
				}
			}
		}

		public void ListTransform(List<DataSampleProb> smpl)
		{
			if (_empty) return;
			// This branch tests > rather than >=, so a zero multiplier takes the swapping path;
			// all three values then equal the offset either way.
			if (_multiplier > 0)
			{
				for (int i = 0; i < smpl.Count; i++)
					smpl[i] = new DataSampleProb(
						smpl[i].Time,
						smpl[i].ValueMin * _multiplier + _offset,
						smpl[i].ValueAverage * _multiplier + _offset,
						smpl[i].ValueMax * _multiplier + _offset);
			}
			else
			{
				// The transformed max is passed in the slot the positive branch fills with the
				// transformed min, so min and max trade places.
				for (int i = 0; i < smpl.Count; i++)
					smpl[i] = new DataSampleProb(
						smpl[i].Time,
						smpl[i].ValueMax * _multiplier + _offset,
						smpl[i].ValueAverage * _multiplier + _offset,
						smpl[i].ValueMin * _multiplier + _offset);
			}
		}

		public void ListTransform(DataSampleProb[] smpl)
		{
			if (_empty) return;
			if (_multiplier > 0)
			{
				for (int i = 0; i < smpl.Length; i++)
				{
					smpl[i].ValueMin = smpl[i].ValueMin * _multiplier + _offset;
					smpl[i].ValueAverage = smpl[i].ValueAverage * _multiplier + _offset;
					smpl[i].ValueMax = smpl[i].ValueMax * _multiplier + _offset;
				}
			}
			else
			{
				for (int i = 0; i < smpl.Length; i++)
				{
					// Holds the new max (the scaled old min) until ValueMin has been overwritten.
					float temp = smpl[i].ValueMin * _multiplier + _offset;
					smpl[i].ValueMin = smpl[i].ValueMax * _multiplier + _offset;
					smpl[i].ValueAverage = smpl[i].ValueAverage * _multiplier + _offset;
					smpl[i].ValueMax = temp;
				}
			}
		}

		public void ListTransform(List<GraphSampleProb> smpl)
		{
			if (_empty) return;
			if (_multiplier >= 0)
			{
				// The same copy-out and store-back pattern as the GraphSample list; here
				// TransformYPos also scales Average.
				for (int i = 0; i < smpl.Count; i++)
				{
					GraphSampleProb tfmd = smpl[i];
					tfmd.TransformYPos(_multiplier, _offset);
					smpl[i] = tfmd;
				}
			}
			else
			{
				for (int i = 0; i < smpl.Count; i++)
				{
					GraphSampleProb tfmd = smpl[i];
					tfmd.TransformYNeg(_multiplier, _offset);
					smpl[i] = tfmd;
				}
			}
		}

		public void ListTransform(GraphSampleProb[] smpl)
		{
			if (_empty) return;
			if (_multiplier >= 0)
			{
				for (int i = 0; i < smpl.Length; i++)
				{
					smpl[i].MinPoint.Y = smpl[i].MinPoint.Y * _multiplier + _offset;
					smpl[i].MaxPoint.Y = smpl[i].MaxPoint.Y * _multiplier + _offset;
					smpl[i].Average = smpl[i].Average * _multiplier + _offset;
				}
			}
			else
			{
				for (int i = 0; i < smpl.Length; i++)
				{
					double tempTime = smpl[i].MaxPoint.X;
					double temp = smpl[i].MaxPoint.Y;
					smpl[i].MaxPoint.X = smpl[i].MinPoint.X;
					smpl[i].MaxPoint.Y = smpl[i].MinPoint.Y * _multiplier + _offset;
					smpl[i].MinPoint.X = tempTime;
					smpl[i].MinPoint.Y = temp * _multiplier + _offset;
					// Average is scaled without any swap, because it is a single value.
					smpl[i].Average = smpl[i].Average * _multiplier + _offset;
				}
			}
		}
	}
}

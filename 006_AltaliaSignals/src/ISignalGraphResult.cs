/*
 * Defines the per-pixel samples that graph data sources return for drawing. GraphSample holds a
 * min and a max point for one screen column. GraphSampleProb adds an average and a flag for
 * columns that merge several points, and FuzzyPoint keeps a value with its own lower and upper
 * bounds. A gap in the data is a sample built from PointD.Discontinuity. The Y transforms rescale
 * values in place and swap the min and max points when the multiplier is negative, so Max stays
 * above Min. The comparers order samples by screen column alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Altalia.Common;
using System.Diagnostics.CodeAnalysis;

namespace Altalia.Signals
{
	/// <summary>
	/// A value with a lower and upper bound; the constructor starts both bounds at the value
	/// itself, so a new point has no spread.
	/// </summary>
	internal struct FuzzyPoint
	{
		internal double Value;
		internal double FuzzyMin;
		internal double FuzzyMax;

		internal FuzzyPoint(double val)
		{
			Value = val;
			FuzzyMin = val;
			FuzzyMax = val;
		}
	}//struct FuzzyPoint

	public struct GraphSample
	{
		/// <summary>
		/// Horizontal pixel column the sample is drawn at; this is the only field the comparers
		/// look at.
		/// </summary>
		public int ScreenPosX;

		// Min equals Max if it is single point on screen
		// Max MUST known only for series without discontinuities
		// Min/Max points must be taken from points referenced by same index
		// !!!At the moment we return value for threshold point in both Signals
		public PointD MinPoint;
		public PointD MaxPoint;

		public GraphSample(int screenPosX, PointD minPoint, PointD maxPoint)
		{
			ScreenPosX = screenPosX;
			MinPoint = minPoint;
			MaxPoint = maxPoint;
		}

		/// <summary>
		/// Single-point form: min and max are the same point, so IsRange is false for it.
		/// </summary>
		public GraphSample(int screenPosX, PointD point)
			:
			this(screenPosX, point, point)
		{
		}

		public static GraphSample Discontinuity(int screenPosX)
		{
			return new GraphSample(screenPosX, PointD.Discontinuity);
		}

		/// <summary>
		/// True if either point is a discontinuity marker, so one marked end is enough to make the
		/// whole sample a gap.
		/// </summary>
		public bool IsDiscontinuity
		{
			get
			{
				if (PointD.IsDiscontinuity(MinPoint)) return true;
				if (PointD.IsDiscontinuity(MaxPoint)) return true;
				return false;
			}
		}

		/// <summary>
		/// A range needs different Y values, and a discontinuity is never a range; X is not
		/// considered.
		/// </summary>
		public bool IsRange
		{
			get { return !IsDiscontinuity && MinPoint.Y != MaxPoint.Y; }
		}

		public override string ToString()
		{
			return string.Format("pix={0}: min{1} max{2}]", ScreenPosX, MinPoint, MaxPoint);
		}

		//-------------------------------------------

		public void Offset(double dx, double dy)
		{
			// Shifts both points by the same amounts on each axis, so their order is kept.
			MaxPoint.X += dx;
			MinPoint.X += dx;
			MaxPoint.Y += dy;
			MinPoint.Y += dy;
		}

		//-------------------------------------------

		public void TransformYPos(float mult, float offs)
		{
			// A non-negative multiplier keeps Min below Max, so both values scale in place; a zero
			// multiplier is accepted and sets both to offs.
			if (mult < 0)
				throw new ArgumentOutOfRangeException("mult", mult, "Positive value expected. Use TransformYNeg() instead.");
			MinPoint.Y = MinPoint.Y * mult + offs;
			MaxPoint.Y = MaxPoint.Y * mult + offs;
		}

		/// <summary>
		/// A negative multiplier reverses the order, so each scaled point moves into the other slot
		/// together with its time. Example: Min (t1, 2), Max (t2, 5), mult -1, offs 0 gives Max
		/// (t1, -2) and Min (t2, -5).
		/// </summary>
		public void TransformYNeg(float mult, float offs)
		{
			if (mult > 0)
				throw new ArgumentOutOfRangeException("mult", mult, "Negative value expected. Use TransformYPos() instead.");

			//changing maximizing and minimizing places
			Debug.Assert(MaxPoint.Y >= MinPoint.Y);

			// Saves the old Max before it is overwritten, because it becomes the new Min.
			double tempTime = MaxPoint.X;
			double temp = MaxPoint.Y;
			MaxPoint.X = MinPoint.X;
			MaxPoint.Y = MinPoint.Y * mult + offs;
			MinPoint.X = tempTime;
			MinPoint.Y = temp * mult + offs;

			Debug.Assert(MaxPoint.Y >= MinPoint.Y);
		}
	}//struct GraphSample


	public struct GraphSampleProb
	{
		public int ScreenPosX;

		public float Average;

		// Min equals Max if it is single point on screen
		// Min/Max points must be taken from points referenced by same index
		// !!!At the moment we return value for threshold point in both Signals
		public PointD MinPoint;
		public PointD MaxPoint;

		/// <summary>
		/// Set when the column stands for more than one source point; the single-point constructor
		/// leaves it false.
		/// </summary>
		public bool MultiPoint;

		public GraphSampleProb(int screenPosX, PointD minPoint, PointD maxPoint, float average, bool multiPoint)
		{
			ScreenPosX = screenPosX;

			MinPoint = minPoint;
			MaxPoint = maxPoint;
			Average = average;
			MultiPoint = multiPoint;
		}

		/// <summary>
		/// The average is the point's own Y, narrowed to float.
		/// </summary>
		public GraphSampleProb(int screenPosX, PointD point)
			:
			this(screenPosX, point, point, (float)point.Y, false)
		{
		}

		/// <summary>
		/// Both points share the given time and take the sample's min and max values, and the
		/// average comes straight from the sample.
		/// </summary>
		public GraphSampleProb(int screenPosX, double time,
			ref DataSampleFixProb sample, bool multiPoint)
		{
			ScreenPosX = screenPosX;

			MinPoint = new PointD(time, sample.ValueMin);
			MaxPoint = new PointD(time, sample.ValueMax);
			Average = sample.ValueAverage;
			MultiPoint = multiPoint;
		}

		/// <summary>
		/// Marks the gap by storing NaN as the average, which is what IsDiscontinuity checks.
		/// </summary>
		public static GraphSampleProb Discontinuity(int screenPosX)
		{
			return new GraphSampleProb(screenPosX,
				PointD.Discontinuity, PointD.Discontinuity, float.NaN, false);
		}

		/// <summary>
		/// Only Average is tested here, while GraphSample tests its two points instead.
		/// </summary>
		public bool IsDiscontinuity
		{
			get { return !Average.Valid(); }//Min==Max==NaN
		}

		public bool IsRange
		{
			get { return !IsDiscontinuity && MinPoint.Y != MaxPoint.Y; }
		}

		public override string ToString()
		{
			return string.Format("pix={0}: aver{1} min{2} max{3}]", ScreenPosX, Average, MinPoint, MaxPoint);
		}

		//-------------------------------------------

		public void TransformYPos(float mult, float offs)
		{
			if (mult < 0)
				throw new ArgumentOutOfRangeException("mult", mult, "Positive value expected. Use TransformYNeg() instead.");
			MinPoint.Y = MinPoint.Y * mult + offs;
			MaxPoint.Y = MaxPoint.Y * mult + offs;
			// Average is a single value, so it is scaled the same way with no swap.
			Average = Average * mult + offs;
		}

		public void TransformYNeg(float mult, float offs)
		{
			if (mult > 0)
				throw new ArgumentOutOfRangeException("mult", mult, "Negative value expected. Use TransformYPos() instead.");

			//changing maximizing and minimizing places
			Debug.Assert(MaxPoint.Y >= MinPoint.Y);

			double tempTime = MaxPoint.X;
			double temp = MaxPoint.Y;
			MaxPoint.X = MinPoint.X;
			MaxPoint.Y = MinPoint.Y * mult + offs;
			MinPoint.X = tempTime;
			MinPoint.Y = temp * mult + offs;
			// Average is not swapped, only scaled, even though the min and max points trade
			// places.
			Average = Average * mult + offs;

			Debug.Assert(MaxPoint.Y >= MinPoint.Y);
		}
	}//struct GraphSampleProb

	/// <summary>
	/// Orders by ScreenPosX only, so samples in the same column compare as equal whatever their
	/// values.
	/// </summary>
	public class GraphSampleComparer : IComparer<GraphSample>
	{
		public int Compare(GraphSample a, GraphSample b)
		{
			return a.ScreenPosX.CompareTo(b.ScreenPosX);
		}
	}//class GraphSampleComparer : Comparer<GraphSample>

	public class GraphSampleProbComparer : IComparer<GraphSampleProb>
	{
		public int Compare(GraphSampleProb a, GraphSampleProb b)
		{
			return a.ScreenPosX.CompareTo(b.ScreenPosX);
		}
	}//class GraphSampleProbComparer : Comparer<GraphSampleProb>
}

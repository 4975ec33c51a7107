namespace Altalia.Common
{
	/// <summary>
	/// A point with double coordinates. A point whose Y is not a valid number is a gap
	/// (discontinuity) in a curve.
	/// </summary>
	public struct PointD
	{
		public double X;
		public double Y;

		public PointD(double x, double y)
		{
			X = x;
			Y = y;
		}

		public static PointD Discontinuity
		{
			get { return new PointD(double.NaN, double.NaN); }
		}

		public static bool IsDiscontinuity(PointD point)
		{
			return !Check.Valid(point.Y);
		}

		public override string ToString()
		{
			return string.Format("({0};{1})", X, Y);
		}
	}
}

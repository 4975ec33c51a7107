/*
 * A mutable axis-aligned rectangle in data coordinates, with Top as the larger Y and Bottom as the
 * smaller. Only the four-value constructor sorts its inputs. The setters and the Offset, Inflate,
 * Mult and Zoom methods change the fields directly and keep whatever order results. The Union
 * methods grow this instance in place and return it for chaining. The static helpers treat null
 * rectangles, or ones with a NaN edge, as invalid.
 */
using System;
using Altalia.Common;

namespace Altalia.Signals
{
	[Serializable]
	public class RectD
	{
		private double _left = 0;
		private double _right = 0;
		private double _top = 0;
		private double _bottom = 0;

		public RectD() { }

		public RectD(RectD sample)
		{
			_left = sample._left;
			_right = sample._right;
			_top = sample._top;
			_bottom = sample._bottom;
		}

		/// <summary>
		/// Отрицательные размеры автоматически заменяются.
		/// </summary>
		public RectD(double left, double right, double bottom, double top)
		{
			// The argument order is left, right, bottom, top. Example: RectD(5, 1, 7, 2) gives
			// Left 1, Right 5, Bottom 2, Top 7.
			_left = Math.Min(left, right);
			_right = Math.Max(left, right);
			_top = Math.Max(top, bottom);
			_bottom = Math.Min(top, bottom);
		}

		public double Left
		{
			get { return _left; }
			set { _left = value; }
		}

		public double Right
		{
			get { return _right; }
			set { _right = value; }
		}

		public double Bottom
		{
			get { return _bottom; }
			set { _bottom = value; }
		}

		public double Top
		{
			get { return _top; }
			set { _top = value; }
		}

		public double Width
		{
			get { return _right - _left; }
		}

		public double Height
		{
			get { return _top - _bottom; }
		}

		public RectD Union(RectD rect)
		{
			// A null argument leaves the rect unchanged; otherwise this instance itself is
			// modified and returned, not a copy.
			if (rect == null) return this;
			_left = _left.GetMin(rect._left);
			_right = _right.GetMax(rect._right);
			_bottom = _bottom.GetMin(rect._bottom);
			_top = _top.GetMax(rect._top);
			return this;
		}

		public RectD Union(PointD point)
		{
			return Union(point.X, point.Y);
		}

		public RectD Union(double x, double y)
		{
			_left = _left.GetMin(x);
			_right = _right.GetMax(x);
			_bottom = _bottom.GetMin(y);
			_top = _top.GetMax(y);
			return this;
		}

		public void Offset(double dX, double dY)
		{
			_left += dX;
			_right += dX;
			_bottom += dY;
			_top += dY;
		}

		public void Inflate(double dX, double dY)
		{
			// Each side moves out by the amount given, so width grows by twice dX and height by
			// twice dY.
			_left -= dX;
			_right += dX;
			_top += dY;
			_bottom -= dY;
		}

		public void Mult(double multX, double multY)
		{
			// Scales about the origin, not the centre: L=2, R=4 with multX 2 becomes L=4, R=8.
			_left *= multX;
			_right *= multX;
			_bottom *= multY;
			_top *= multY;
		}

		/// <summary>
		/// Увеличивает высоту и ширину области относительно ее центра.
		/// </summary>
		public void Zoom(double zoomX, double zoomY)
		{
			// Each side moves by half of (zoom - 1) * size. A width of 10 with zoomX 2 moves each
			// side out by 5, so the width becomes 20.
			double dw = (zoomX - 1) * Width / 2;
			double dh = (zoomY - 1) * Height / 2;
			_left -= dw;
			_right += dw;
			_bottom -= dh;
			_top += dh;
		}

		public static bool Equal(RectD r1, RectD r2)
		{
			// Null on either side gives false, even when both are null; the same reference gives
			// true.
			if (r1 == null || r2 == null) return false;
			if (r1 == r2) return true;
			if (r1.Bottom != r2.Bottom || r1.Right != r2.Right || r1.Left != r2.Left || r1.Top != r2.Top) return false;
			return true;
		}

		public override bool Equals(object obj)
		{
			return RectD.Equal(this, obj as RectD);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("L={0};R={1};B={2};T={3}", _left, _right, _bottom, _top);
		}

		public static bool IsEmpty(RectD rect)
		{
			// Empty means invalid, or zero width, or zero height.
			return !IsValid(rect) || rect.Top == rect.Bottom || rect.Left == rect.Right;
		}

		public static bool IsValid(RectD rect)
		{
			// Valid means non-null with no NaN edge; infinite edges still pass.
			if (rect == null) return false;
			if (Double.IsNaN(rect.Top)) return false;
			if (Double.IsNaN(rect.Bottom)) return false;
			if (Double.IsNaN(rect.Left)) return false;
			if (Double.IsNaN(rect.Right)) return false;
			return true;
		}
	}//class RectD
}

/*
 * Holds a plain, field-based description of a graph: name, units, points, line style and colour.
 * From Precision it derives a count of decimals and a numeric format string, and from the name and
 * units it builds an axis caption.
 */
using Altalia.Common;
using Altalia.GraphComponent.Graph.Plotter;
using System;
using System.Drawing;

namespace Altalia.GraphComponent.Graph
{
	// ReSharper disable once IdentifierTypo
	public class SimpleEditableGraph : IComparable<SimpleEditableGraph>
	{
		public string Group = "";
		public string Name = "";
		public string Units = "";
		public string SortKey = "";
		public double Precision = 0.0001;
		public bool Enabled;
		public PointD[] Points;
		public LineStyle LineStyle = LineStyle.Linear;
		public Color GraphColor = Color.Blue;

		public SimpleEditableGraph() { }

		public int PrecisionDecimals
		{
			get
			{
				// Precision below 1e-15, zero and negatives included, gives -1, which ValueFormat
				// turns into g7.
				if (Precision < 0.000000000000001) return -1;
				// E.g. 0.0001 gives log10 -4 and 4 decimals; 0.05 gives log10 about -1.30, floor
				// -2, so 2; 1 or more gives 0. Rounding log10 to five places first keeps tiny
				// errors from pushing an exact power of ten across an integer.
				return Math.Min( //round to 15 decimals. double keeps about 16 significant digits.
					Math.Max(
						(int)-Math.Floor(
							Math.Round(Math.Log10(Precision), 5)), 0)
					, 15);
			}
		}

		public string ValueFormat
		{
			get
			{
				int decs = PrecisionDecimals;
				if (decs >= 0)
					return "0.".PadRight("0.".Length + decs, '0');

				return "g7";
			}
		}

		public string AxisName
		{
			get
			{
				// E.g. an empty Name with Units V gives "Unnamed, V".
				string name = "Unnamed";
				if (!string.IsNullOrEmpty(Name))
					name = Name;
				if (!string.IsNullOrEmpty(Units))
					return name + ", " + Units;
				return name;
			}
		}

		public int CompareTo(SimpleEditableGraph other)
		{
			// Uses string.Compare's default culture-sensitive comparison, unlike GraphWrapper's
			// ordinal one.
			return string.Compare(SortKey, other.SortKey);
		}
	}
}

/*
 * Carries the data of a sight point event: a position plus, for each graph, the time and value
 * read there and a vector tag. ToString shows each entry as name = value, adding the units in
 * parentheses when they are set.
 */
using System;
using System.Collections.Generic;
using Altalia.Themes;

namespace Altalia.GraphComponent.Graph.SightPoint
{
	public class SightPointEventArgs : EventArgs
	{
		public readonly double Position;
		public readonly List<SightPointInfo> Data;

		public SightPointEventArgs(double position, List<SightPointInfo> data)
		{
			Position = position;
			Data = data;
		}
	}

	public struct SightPointInfo
	{
		public SimpleGraph Graph;
		public double Time;
		public double Value;
		public SightPointVector Vector;

		public SightPointInfo(SimpleGraph graph, double time, double value)
		{
			Graph = graph;
			Time = time;
			Value = value;
			// Vector starts as None; callers set it separately.
			Vector = SightPointVector.None;
		}

		public override bool Equals(object obj)
		{
			// Entries are equal when graph reference, vector, time and value all match, checked in
			// that order.
			var spi = (SightPointInfo)obj;
			if (Graph != spi.Graph) return false;
			if (Vector != spi.Vector) return false;
			if (Time != spi.Time) return false;
			return Value == spi.Value;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			string result = $"{Graph.Name} = {Value}";
			if (!string.IsNullOrEmpty(Graph.Units))
				result += " (" + Graph.Units + ")";
			return result;
		}
	}
}

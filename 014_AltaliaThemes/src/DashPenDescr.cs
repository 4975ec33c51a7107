using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;

using Altalia.Serialization;
using Altalia.Cryptography;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents dashed pen parameters.
	/// </summary>
	public class DashPenDescr : PenDescr
	{
		/// <summary>
		/// Distance from start of the line to start of the dash.
		/// </summary>
		private float _dashOffset;

		/// <summary>
		/// Distance from start of the line to start of the dash.
		/// </summary>
		public float DashOffset
		{
			get { return _dashOffset; }
			set {
				// Changes are refused once the pen has been created, as in PenDescr.
				if (_locked) 
					throw new Exception("Object modification locked");
				_dashOffset=value;
			}
		}

		/// <summary>
		/// Pattern of pen widths.
		/// </summary>
		private float[] _dashPattern;

		/// <summary>
		/// Pattern of pen widths.
		/// </summary>
		public float[] DashPattern
		{
			get { return _dashPattern; }
			set {
				if (_locked) 
					throw new Exception("Object modification locked");
				_dashPattern=value;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="color">Color of pen.</param>
		/// <param name="width">Width of pen.</param>
		/// <param name="dashOffset">Distance from start of the line to start of the dash.</param>
		/// <param name="dashPattern">Pattern of pen widths.</param>
		public DashPenDescr(Color color, float width, float dashOffset, float[] dashPattern)
			: base(color, width, System.Drawing.Drawing2D.DashStyle.Dash)
		{
			// The array is kept by reference. Clone copies it, but this constructor does not.
			_dashPattern=dashPattern;
			_dashOffset=dashOffset;
		}

		/// <summary>
		/// Copying of pen information.
		/// </summary>
		/// <returns>Copying of pen information.</returns>
		public override PenDescr Clone() 
		{
			return new DashPenDescr(
				_color,
				_width,
				_dashOffset,
				(float[])_dashPattern.Clone()); 
		}

		/// <summary>
		/// Creates corresponding System.Drawing.Pen object.
		/// </summary>
		/// <returns>System.Drawing.Pen object.</returns>
		public override Pen CreatePen() 
		{
			if (_locked) 
				throw new Exception("Pen already created - cached value should be used");
			// Changing itself is locked
			_locked=true;

			// The dash pattern is passed to the pen last, after the style has been set.
			return new Pen(_color, _width)
				{
					DashStyle=_style,
					DashOffset=_dashOffset,
					DashPattern=_dashPattern
				};
		}

		/// <summary>
		/// Returns parameters of pen.
		/// </summary>
		/// <returns>Parameters of pen.</returns>
		public override string ToString()
		{
			return String.Format("{0} W{1}, {2}, offset {3}", 
				_color, _width, _style, _dashOffset);
		}

		/// <summary>
		/// Returns object identifier (object based, but value based).
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// The pattern is folded into the hash of the scalar fields, so equal patterns give
			// equal hashes for the key.
			int ret=HashCoder.GetHashCode(_color, _width, _style, _dashOffset);
			return HashCoder.GetHashCode(_dashPattern, ret);
		}

		public override bool Equals(object obj)
		{
			DashPenDescr d=obj as DashPenDescr;
			if (d==null)
				return false;

			// Two pens are equal only if every field matches and the patterns are the same length
			// with each element equal.
			if (d._color==_color
				&&d._width==_width
				&&d._style==_style
				&&d._dashOffset==_dashOffset
				&&(d._dashPattern!=null)==(_dashPattern!=null)
				&&d._dashPattern.Length==_dashPattern.Length)
			{
				for (int i=0; i<_dashPattern.Length; i++)
				{
					if (d._dashPattern[i]!=_dashPattern[i])
						return false;
				}

				return true;
			}

			return false;
		}

		#region Serialization Members

		private static readonly int TypeID="GraphComponent.DashPenInf".GetHashCode();

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected DashPenDescr(){}

		private const int Version=1;

		/// <summary>
		/// Version of serialized format.
		/// Has to be incremented if format was changed.
		/// </summary>
		/// <returns>Format version.</returns>
		public override int GetVersion() { return Version; }

		/// <summary>
		/// Type identifier.
		/// Primarily used to identify object before deserialization.
		/// </summary>
		/// <returns>Type id.</returns>
		public override int GetTypeId() { return TypeID; }

		/// <summary>
		/// Returns count of bytes to be written while serialization.
		/// </summary>
		/// <returns>Size in bytes.</returns>
		public override int GetSize()
		{
			// The base pen block comes first, then this type's version, offset, pattern length and
			// the elements.
			int ret=base.GetSize();

			ret+=Serializer.GetSize(Version);

			ret+=Serializer.GetSize(_dashOffset);

			ret+=Serializer.GetSize(_dashPattern.Length);
			// Every element is sized like the first one; for example, 4 floats take four times the
			// size of one float.
			ret+=Serializer.GetSize(_dashPattern[0])*_dashPattern.Length;

			return ret;
		}

		/// <summary>
		/// Implements serialization for the type.
		/// </summary>
		/// <param name="s">Serializer object with internal data parameters.</param>
		public override void SerializeProperties(Serializer s)
		{
			base.SerializeProperties(s);

			s.Write(Version);

			s.Write(_dashOffset);

			s.Write(_dashPattern.Length);
			foreach (float f in _dashPattern)
				s.Write(f);
		}

		/// <summary>
		/// Implements deserialization for the type.
		/// </summary>
		/// <param name="s">Deserializer object</param>
		public override void DeserializeProperties(Deserializer s)
		{
			base.DeserializeProperties(s);

			int ver=s.ReadInt32();
			if (ver>=1)
			{
				_dashOffset=s.ReadSingle();
				// Rejects negative, NaN or infinite offsets read from the stream, as a malformed
				// file.
				if (DashOffset<0f 
					|| Single.IsNaN(_dashOffset) || Single.IsInfinity(_dashOffset)) 
					throw new FileLoadException();

				int len=s.ReadInt32();
				// Caps the pattern length at 10000 before allocating, so a corrupt count cannot
				// allocate an array of any size.
				if (len<0 || len>10000)
					throw new FileLoadException();

				_dashPattern=new float[len];
				for (int i=0; i<len; i++)
				{
					_dashPattern[i]=s.ReadSingle();
					// Each dash length must be finite and greater than zero, or the load fails.
					if (_dashPattern[i]<=0f 
						|| Single.IsNaN(_dashPattern[i]) || Single.IsInfinity(_dashPattern[i])) 
						throw new FileLoadException();
				}
			}
		}

		#endregion
	}
}

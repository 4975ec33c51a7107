using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Altalia.Serialization;
using Altalia.Cryptography;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents hatched brush parameters.
	/// </summary>
	public class HatchedBrushDescr : BrushDescr
	{
		/// <summary>
		/// Hatch style.
		/// </summary>
		private HatchStyle _style;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="color">Color of brush.</param>
		/// <param name="style">Hatch style.</param>
		public HatchedBrushDescr(Color color, HatchStyle style) 
			: base(color)
		{
			// The hatch style is the second value that identifies the brush, after the color.
			_style=style; 
		}

		/// <summary>
		/// Copying of brush information.
		/// </summary>
		/// <returns>Copying of brush information.</returns>
		public override BrushDescr Clone() 
		{
			// Returns the subclass type, so derived copies keep their hatching.
			return new HatchedBrushDescr(_color, _style);
		}

		/// <summary>
		/// Creates corresponding System.Drawing.Brush object.
		/// </summary>
		/// <returns>System.Drawing.Brush object.</returns>
		public override Brush CreateBrush() 
		{
			// Like the base class, a descriptor creates its brush only once and then locks.
			if (_locked) 
				throw new Exception("Brush already created - cached value should be used");
			// Changing itself is locked
			_locked=true;

			// HatchBrush takes the style first. The color given is the foreground, and the
			// background is left at the default.
			return new HatchBrush(_style, _color);
		}

		/// <summary>
		/// Returns parameters of brush.
		/// </summary>
		/// <returns>Parameters of brush.</returns>
		public override string ToString()
		{
			return String.Format("{0} HatchStyle: {1}", _color, _style.ToString());
		}
		
		/// <summary>
		/// Returns object identifier (object based, but value based).
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Must match Equals, because these descriptors are BrushCache keys.
			return HashCoder.GetHashCode(_color, _style);
		}

		public override bool Equals(object obj)
		{
			// A plain BrushDescr with the same color is not equal here, although the base Equals
			// of that BrushDescr would accept this object.
			HatchedBrushDescr d=obj as HatchedBrushDescr;
			if (d==null)
				return false;

			return (d._color==_color)&&(d._style==_style);
		}

		#region Serialization Members

		private static readonly int TypeID="GraphComponent.HatchedBrushInf".GetHashCode();

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected HatchedBrushDescr(){}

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
			// The base brush block (its version and color) is written before this type's version
			// and style.
			int ret=base.GetSize();

			ret+=Serializer.GetSize(Version);

			ret+=Serializer.GetSize((int)_style);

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

			// The hatch style is stored as a full int, unlike the DashStyle byte in PenDescr.
			s.Write((int)_style);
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
				// The value is cast without checking whether it is a defined HatchStyle.
				_style=(HatchStyle)s.ReadInt32();
			}
		}

		#endregion
	}
}

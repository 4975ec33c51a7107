using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;

using Altalia.Serialization;
using Altalia.Cryptography;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents pen parameters.
	/// </summary>
	public class PenDescr : ISerializer
	{
		/// <summary>
		/// Color of pen.
		/// </summary>
		protected Color _color;

		/// <summary>
		/// Color of pen.
		/// </summary>
		public Color Color
		{
			get { return _color; }
			set		
			{	
				// A locked descriptor may already be a cache key, and changing it would break
				// lookups.
				if (_locked) 
					throw new Exception("Object modification locked");
				_color=value;		
			}
		}

		/// <summary>
		/// Width of pen.
		/// </summary>
		protected float _width;

		/// <summary>
		/// Width of pen.
		/// </summary>
		public float Width
		{
			get { return _width; }
			set		
			{	
				if (_locked) 
					throw new Exception("Object modification locked");
				_width=value;	
			}
		}

		/// <summary>
		/// Style of pen.
		/// </summary>
		protected DashStyle _style;

		/// <summary>
		/// Style of pen.
		/// </summary>
		public DashStyle Style
		{
			get { return _style; }
			set		
			{	
				if (_locked) 
					throw new Exception("Object modification locked");
				_style=value;	
			}
		}
		
		/// <summary>
		/// Object modification lock flag.
		/// </summary>
		protected bool _locked=false;

		/// <summary>
		/// Property for tag storing.
		/// </summary>
		public Pen Tag;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="color">Color of pen.</param>
		public PenDescr(Color color)
			: this(color, 1f, DashStyle.Solid)
		{}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="color">Color of pen.</param>
		/// <param name="width">Width of pen.</param>
		/// <param name="style">Style of pen.</param>
		public PenDescr(Color color, float width, DashStyle style)
		{
			_color=color;
			_width=width;
			_style=style;
		}

		/// <summary>
		/// Copying of pen information.
		/// </summary>
		/// <returns>Copying of pen information.</returns>
		public virtual PenDescr Clone() 
		{
			// Subclasses override this so that a clone keeps their extra fields.
			return new PenDescr(_color, _width, _style);
		}

		/// <summary>
		/// Creates corresponding brush for filling.
		/// </summary>
		/// <returns></returns>
		public virtual BrushDescr ToBrush() 
		{
			// Only the color is carried over; width and style have no meaning for a brush.
			return new BrushDescr(_color);
		}

		/// <summary>
		/// Creates corresponding System.Drawing.Pen object.
		/// </summary>
		/// <returns>System.Drawing.Pen object.</returns>
		public virtual Pen CreatePen() 
		{
			// A descriptor creates its pen only once; afterwards the cache or Tag supplies it.
			if (_locked) 
				throw new Exception("Pen already created - cached value should be used");
			// Changing itself is locked
			_locked=true;

			return new Pen(_color, _width) {DashStyle=_style};
		}

		/// <summary>
		/// Returns parameters of pen.
		/// </summary>
		/// <returns>Parameters of pen.</returns>
		public override string ToString()
		{
			return String.Format("{0} W{1}, {2}", _color, _width, _style);
		}

		/// <summary>
		/// Returns object identifier (object based, but value based).
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Must match Equals, because these descriptors are PenCache keys.
			return HashCoder.GetHashCode(_color, _width, _style);
		}

		public override bool Equals(object obj)
		{
			// A DashPenDescr passes this cast, so a plain pen can compare equal to a dashed one by
			// color, width and style alone.
			PenDescr d=obj as PenDescr;
			if (d==null)
				return false;
			
			return (d._color==_color)&&(d._width==_width)&&(d._style==_style);
		}

		#region Serialization Members

		private static readonly int TypeID="GraphComponent.PenInf".GetHashCode();

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected PenDescr(){}

		private const int Version=1;

		/// <summary>
		/// Version of serialized format.
		/// Has to be incremented if format was changed.
		/// </summary>
		/// <returns>Format version.</returns>
		public virtual int GetVersion() { return Version; }

		/// <summary>
		/// Type identifier.
		/// Primarily used to identify object before deserialization.
		/// </summary>
		/// <returns>Type id.</returns>
		public virtual int GetTypeId() { return TypeID; }

		/// <summary>
		/// Returns count of bytes to be written while serialization.
		/// </summary>
		/// <returns>Size in bytes.</returns>
		public virtual int GetSize()
		{
			int ret=0;

			ret+=Serializer.GetSize(Version);

			ret+=Serializer.GetSize(_color);

			ret+=Serializer.GetSize(_width);

			// The style is stored as one byte. DashStyle values are small, 0 through 5.
			ret+=Serializer.GetSize((byte)_style);

			return ret;
		}

		/// <summary>
		/// Implements serialization for the type.
		/// </summary>
		/// <param name="s">Serializer object with internal data parameters.</param>
		public virtual void SerializeProperties(Serializer s)
		{
			s.Write(Version);

			s.Write(_color);
			s.Write(_width);
			// The order here must match GetSize and DeserializeProperties: version, color, width,
			// style.
			s.Write((byte)_style);
		}

		/// <summary>
		/// Implements deserialization for the type.
		/// </summary>
		/// <param name="s">Deserializer object</param>
		public virtual void DeserializeProperties(Deserializer s)
		{
			int ver=s.ReadInt32();
			if (ver>=1)
			{
				_color=s.ReadColor();
				_width=s.ReadSingle();
				_style=(DashStyle)s.ReadByte();
			}
		}

		/// <summary>
		/// Serializes object.
		/// Format:
		/// Byte[] Length - {Byte[] GetTypeId, Byte[] GetVersion(property), Byte[content]}
		/// </summary>
		/// <param name="binWriter"></param>	
		public void Serialize(BinaryWriter binWriter)
		{
			Serializer.Serialize(this, binWriter);
		}
		
		#endregion
	}
}

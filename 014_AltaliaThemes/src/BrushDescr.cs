using System;
using System.IO;
using System.Drawing;

using Altalia.Serialization;
using Altalia.Cryptography;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents brush parameters.
	/// </summary>
	public class BrushDescr : ISerializer
	{
		/// <summary>
		/// Brush color.
		/// </summary>
		protected Color _color;
		
		/// <summary>
		/// Brush color.
		/// </summary>
		public Color Color
		{
			// Color is the only value that defines this descriptor, both for equality and for the
			// brush it creates.
			get { return _color; }
			set	
			{
				// Once a brush has been created, the descriptor is a dictionary key, and changing
				// it would break lookups by hash.
				if (_locked) 
					throw new Exception("Object modification locked");
				_color=value;
			}
		}
		
		/// <summary>
		/// Object modification lock flag.
		/// </summary>
		protected bool _locked=false;

		/// <summary>
		/// Property for tag storing.
		/// </summary>
		public Brush Tag;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="Color">Color of brush.</param>
		public BrushDescr(Color Color) 
		{
			_color=Color; 
		}
	
		/// <summary>
		/// Copying of brush information.
		/// </summary>
		/// <returns>Copying of brush information.</returns>
		public virtual BrushDescr Clone() 
		{
			// The copy is unlocked and has no Tag, so it can be changed freely and given to a
			// cache again.
			return new BrushDescr(_color);
		}

		/// <summary>
		/// Returns parameters of brush.
		/// </summary>
		/// <returns>Parameters of brush.</returns>
		public override string ToString()
		{
			return String.Format("{0}", _color);
		}

		/// <summary>
		/// Creates corresponding pen.
		/// </summary>
		/// <returns></returns>
		public virtual PenDescr ToPen() 
		{
			return new PenDescr(_color);
		}

		/// <summary>
		/// Creates corresponding System.Drawing.Brush object.
		/// </summary>
		/// <returns>System.Drawing.Brush object.</returns>
		public virtual Brush CreateBrush() 
		{
			// A descriptor may create its brush only once; later requests should go through the
			// cache and Tag.
			if (_locked) 
				throw new Exception("Brush already created - cached value should be used");
			// Changing itself is locked
			_locked=true;

			return new SolidBrush(_color);
		}

		/// <summary>
		/// Returns object identifier (object based, but value based).
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Must stay consistent with Equals, because descriptors are used as keys in
			// BrushCache.
			return _color.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// An instance of a subclass also passes this cast, so only the color is compared in
			// that case.
			BrushDescr d=obj as BrushDescr;
			if (d==null)
				return false;

			return d._color==_color;
		}

		#region Serialization Members

		/// <summary>
		/// Written ahead of the content so that the stored type can be identified before it is
		/// deserialized.
		/// </summary>
		private static readonly int TypeID="GraphComponent.BrushInf".GetHashCode();

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected BrushDescr(){}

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

			// The size must match SerializeProperties exactly: the version first, then the color.
			ret+=Serializer.GetSize(Version);

			ret+=Serializer.GetSize(_color);

			return ret;
		}

		/// <summary>
		/// Implements serialization for the type.
		/// </summary>
		/// <param name="s">Serializer object with internal data parameters.</param>
		public virtual void SerializeProperties(Altalia.Serialization.Serializer s)
		{
			s.Write(Version);

			s.Write(_color);
		}

		/// <summary>
		/// Implements deserialization for the type.
		/// </summary>
		/// <param name="s">Deserializer object</param>
		public virtual void DeserializeProperties(Altalia.Serialization.Deserializer s)
		{
			// A subclass reads this base block first, then its own version and fields, in the same
			// order they were written.
			int ver=s.ReadInt32();
			if (ver>=1)
			{
				_color=s.ReadColor();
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

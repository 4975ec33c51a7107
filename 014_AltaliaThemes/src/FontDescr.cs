using System;
using System.IO;
using System.Drawing;

using Altalia.Serialization;
using Altalia.Cryptography;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents common parameters of font.
	/// </summary>
	public class FontDescr : ISerializer
	{
		#region Data

		/// <summary>
		/// Font name.
		/// </summary>
		private string _fontFamily;

		/// <summary>
		/// Font size.
		/// </summary>
		private float _fontSize;

		/// <summary>
		/// Font style.
		/// </summary>
		private FontStyle _fontStyle;

		/// <summary>
		/// Font family name.
		/// </summary>
		public string FontFamily
		{
			get { return _fontFamily; }
			set 
			{ 
				// Once a font has been created, this descriptor can be a cache key and must not
				// change.
				if (_locked) 
					throw new Exception("Object modification locked");
				if (value==null) 
					throw new ArgumentNullException(); 
				_fontFamily=value;
			}
		}

		/// <summary>
		/// Font size.
		/// </summary>
		public float FontSize
		{
			get { return _fontSize; }
			set 
			{ 
				if (_locked) 
					throw new Exception("Object modification locked");
				// Zero and negative sizes are rejected here, the same as in the constructor.
				if (value<=0f) 
					throw new ArgumentOutOfRangeException(); 
				_fontSize=value;
			}
		}

		/// <summary>
		/// Font style.
		/// </summary>
		public FontStyle FontStyle
		{
			get { return _fontStyle; }
			set 
			{ 
				if (_locked) 
					throw new Exception("Object modification locked");
				_fontStyle=value;
			}
		}

		/// <summary>
		/// Object modification lock flag.
		/// </summary>
		protected bool _locked=false;

		/// <summary>
		/// Property for tag storing.
		/// </summary>
		public Font Tag;

		#endregion

		/// <summary>
		/// Constructor. Creates a copy of font.
		/// </summary>
		/// <param name="fontSample">Font to be copied.</param>
		public FontDescr(Font fontSample)
			: this(fontSample.FontFamily.Name, fontSample.Size, fontSample.Style)
		{}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fontFamilyName">Font family name.</param>
		/// <param name="fontSize">Font size.</param>
		/// <param name="fontStyle">Font style.</param>
		public FontDescr(string fontFamilyName, 
			float fontSize, FontStyle fontStyle)
		{
			if (fontFamilyName==null) 
				throw new ArgumentNullException("fontFamilyName");
			// A size of zero or less is rejected before any font is created.
			if (fontSize<=0) 
				throw new ArgumentOutOfRangeException("fontSize");

			_fontFamily=fontFamilyName;
			_fontSize=fontSize;
			_fontStyle=fontStyle;
		}

		/// <summary>
		/// Copying font information. Good when changing font.
		/// </summary>
		/// <returns>Copying of font information.</returns>
		public virtual FontDescr Clone() 
		{
			return new FontDescr(_fontFamily, _fontSize, _fontStyle);
		}

		/// <summary>
		/// Returns parameters of font.
		/// </summary>
		/// <returns>Parameters of font.</returns>
		public override string ToString()
		{
			return String.Format("{0}, H{1}, {2}", 
				_fontFamily, _fontSize, _fontStyle);
		}
		
		/// <summary>
		/// Creates corresponding System.Drawing.Font object.
		/// </summary>
		/// <returns>System.Drawing.Font object.</returns>
		public virtual Font CreateFont() 
		{
			// A descriptor creates its font only once; afterwards the cache or Tag supplies it.
			if (_locked)
				throw new Exception("Font already created - cached value should be used");
			// Changing itself is locked
			_locked=true;

			// The size is always taken as points, whatever unit the source font had.
			return new Font(_fontFamily, _fontSize, _fontStyle, GraphicsUnit.Point);
		}

		/// <summary>
		/// Returns object identifier (object based, but value based).
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Must stay consistent with Equals because descriptors are used as FontCache keys.
			return HashCoder.GetHashCode(_fontSize, _fontStyle, _fontFamily);
		}

		public override bool Equals(object obj)
		{
			FontDescr d=obj as FontDescr;
			if (d==null)
				return false;

			// The family name is compared with ordinal, case-sensitive string equality, so names
			// that differ only in case are different keys.
			return d._fontSize==_fontSize
				&&d._fontStyle==_fontStyle
				&&d._fontFamily==_fontFamily;
		}

		#region Serialization Members

		private static readonly int TypeID="GraphComponent.FontInf".GetHashCode();

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected FontDescr(){}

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

			ret+=Serializer.GetSize(_fontFamily);
			ret+=Serializer.GetSize(_fontSize);
			// The style is stored as one byte. FontStyle flags all fit in the low bits.
			ret+=Serializer.GetSize((byte)_fontStyle);

			return ret;
		}

		/// <summary>
		/// Implements serialization for the type.
		/// </summary>
		/// <param name="s">Serializer object with internal data parameters.</param>
		public virtual void SerializeProperties(Serializer s)
		{
			s.Write(Version);

			s.Write(_fontFamily);
			s.Write(_fontSize);
			// The write order here must match GetSize and DeserializeProperties exactly.
			s.Write((byte)_fontStyle);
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
				// The values read here are not checked the way the property setters check them.
				_fontFamily=s.ReadString();
				_fontSize=s.ReadSingle();
				_fontStyle=(FontStyle)s.ReadByte();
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

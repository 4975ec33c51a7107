using System;

using System.Drawing;

using Altalia.Serialization;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents theme font.
	/// </summary>
	public class ThemeFont : ThemeElement
	{
		#region Data

		public FontDescr Info;
		/// <summary>
		/// One shared descriptor. If a cache creates its font, it is locked, and setting it
		/// afterwards throws.
		/// </summary>
		private static readonly FontDescr _defaultFont=new FontDescr("Tahoma", 8f, FontStyle.Regular);

		public static FontDescr DefaultFont
		{
			get	{return _defaultFont;}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Passes null for both the ID and the name, unlike ThemeBrush and ThemePen, which use an
		/// empty name.
		/// </summary>
		public ThemeFont(Font font) : this(null, null, font)
		{
		}


		public ThemeFont(string id, string name, string fontFamilyName, float fontSize, FontStyle fontStyle) : base(id, name)
		{
			if (fontFamilyName==null) 
				throw new ArgumentNullException("fontFamilyName");
			if (fontSize<=0) 
				throw new ArgumentOutOfRangeException("fontSize");

			Info=new FontDescr(fontFamilyName, fontSize, fontStyle);
		}

		public ThemeFont(string id, string name, Font font) : base(id, name)
		{
			if (font==null) 
				throw new ArgumentNullException();

			// Copies only the family, size and style; the caller keeps ownership of the font.
			Info=new FontDescr(font);
		}

		public ThemeFont(string id, string name, FontDescr font) : base(id, name)
		{
			if (font==null) 
				throw new ArgumentNullException();

			Info=font.Clone();
		}

		public ThemeFont(ThemeFont template) : base(template)
		{
			if (template==null) 
				throw new ArgumentNullException("template");

			// A deep copy: the descriptor is cloned, not shared with the template.
			Info=template.Info.Clone();
		}

		#endregion

		public override ThemeElement Clone()
		{
			return new ThemeFont(this);
		}

		public override void CopyFrom(ThemeElement src)
		{
			// The cast throws if src is not a ThemeFont. Only Info is copied.
			ThemeFont f=(ThemeFont)src;
			Info=f.Info.Clone();
		}

		public override string ToString()
		{
			return String.Format("{0} ({1})", _id, Info.ToString());
		}

		#region Serialization Members

		private static readonly int TypeID="GraphComponent.ThemeFont".GetHashCode();

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected ThemeFont(){}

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
			// The base element block comes first, then this type's version, then the font fields.
			int ret=base.GetSize();

			ret+=Serializer.GetSize(Version);

			ret+=Info.GetSize();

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

			Info.SerializeProperties(s);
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
				// Fills in the existing Info, creating one from the default font when it is not set.
				if (Info==null)
					Info=_defaultFont.Clone();
				Info.DeserializeProperties(s);
			}
		}

		#endregion
	}
}

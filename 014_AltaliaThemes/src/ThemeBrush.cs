using System;

using System.Drawing;

using Altalia.Serialization;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents theme brush.
	/// </summary>
	public class ThemeBrush : ThemeElement
	{
		#region Data

		/// <summary>
		/// The descriptor is owned by this element; the constructors and CopyFrom store clones,
		/// never the caller's instance.
		/// </summary>
		public BrushDescr Info;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="color"></param>
		public ThemeBrush(Color color) : base(null, "")
		{
			Info=new BrushDescr(color);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="inf"></param>
		public ThemeBrush(BrushDescr inf) : base(null, "")
		{
			// Cloning keeps the subclass type, for example HatchedBrushDescr, and leaves this copy
			// unlocked.
			Info=inf.Clone();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="color"></param>
		public ThemeBrush(string id, string name, Color color) : base(id, name)
		{
			Info=new BrushDescr(color);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="inf"></param>
		public ThemeBrush(string id, string name, BrushDescr inf) : base(id, name)
		{
			Info=inf.Clone();
		}

		#endregion

		/// <summary>
		/// Create deep clone of Theme element.
		/// </summary>
		/// <returns></returns>
		public override ThemeElement Clone()
		{
			// The constructor clones Info, so the new element does not share the descriptor with
			// this one.
			return new ThemeBrush(ID, Name, Info);
		}

		public override void CopyFrom(ThemeElement src)
		{
			// The cast throws if src is not a ThemeBrush. Only Info is copied; the ID and name
			// stay as they are.
			ThemeBrush b=(ThemeBrush)src;
			Info=b.Info.Clone();
		}

		public override string ToString()
		{
			return String.Format("{0} ({1})", _id, Info);
		}

		#region Serialization Members

		private static readonly int TypeID="GraphComponent.ThemeBrush".GetHashCode();

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected ThemeBrush(){}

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
			// The base element block is written first, then this type's version, then the brush
			// fields.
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

			// Only the properties are written, without the brush's type ID, so the reader must
			// already know Info's concrete type.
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
				// Reads into the existing Info object; a plain descriptor is created when none is set.
				if (Info==null)
					Info=new BrushDescr(Color.Empty);
				Info.DeserializeProperties(s);
			}
		}

		#endregion
	}
}

using System;

using System.Drawing;
using System.Drawing.Drawing2D;

using Altalia.Serialization;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents theme pen.
	/// </summary>
	public class ThemePen : ThemeElement
	{
		#region Data

		/// <summary>
		/// The descriptor is owned by this element; it is cloned on the way in and on copy.
		/// </summary>
		public PenDescr Info;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="color"></param>
		public ThemePen(Color color) : base(null, "")
		{
			// Default pen: width 1, solid, with no ID and an empty name.
			Info=new PenDescr(color, 1f, System.Drawing.Drawing2D.DashStyle.Solid);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="color"></param>
		public ThemePen(string id, string name, Color color) : 
			this(id, name, color, 1f, System.Drawing.Drawing2D.DashStyle.Solid)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="color"></param>
		/// <param name="width"></param>
		public ThemePen(string id, string name, Color color, float width) : 
			this(id, name, color, width, System.Drawing.Drawing2D.DashStyle.Solid)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="color"></param>
		/// <param name="width"></param>
		/// <param name="style"></param>
		public ThemePen(string id, string name, Color color, float width, DashStyle style) : base(id, name)
		{
			Info=new PenDescr(color, width, style);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="info"></param>
		public ThemePen(string id, string name, PenDescr info) : base(id, name)
		{
			// Clone keeps the subclass, so a DashPenDescr keeps its offset and pattern.
			Info=info.Clone();
		}

		#endregion
		/// <summary>
		/// Create deep clone of Theme element.
		/// </summary>
		/// <returns></returns>
		public override ThemeElement Clone()
		{
			// The constructor clones Info, so the copy does not share the descriptor with this
			// element.
			return new ThemePen(ID, Name, Info);
		}

		public override void CopyFrom(ThemeElement src)
		{
			// The cast throws if src is not a ThemePen. The ID and name are not copied.
			ThemePen p=(ThemePen)src;
			Info=p.Info.Clone();
		}

		public override string ToString()
		{
			return String.Format("{0} ({1})", _id, Info);
		}

		#region Serialization Members

		private static readonly int TypeID="GraphComponent.ThemePen".GetHashCode();

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected ThemePen(){}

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
			// Must cover the same blocks that SerializeProperties writes: base, version, then the
			// pen.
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

			// No type ID is written for Info, so a dashed pen is read back through whatever
			// descriptor Info already holds.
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
				// Reads into the existing Info in place; a plain solid descriptor is used when none is set.
				if (Info==null)
					Info=new PenDescr(Color.Black, 1f, System.Drawing.Drawing2D.DashStyle.Solid);
				Info.DeserializeProperties(s);
			}
		}

		#endregion
	}
}

using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace Altalia.Serialization
{
	/// <summary>
	/// Writes the properties of one object (<see cref="ParentObject"/>) to a binary stream.
	/// An object is stored as: Int32 length of what follows, Int32 type id, then its properties.
	/// A null object is stored as length 0.
	/// </summary>
	public class Serializer
	{
		private readonly BinaryWriter _writer;

		/// <summary>The object whose properties this serializer writes.</summary>
		public object ParentObject { get; private set; }

		private Serializer(ISerializer parentObject, BinaryWriter writer)
		{
			ParentObject = parentObject;
			_writer = writer;
		}

		/// <summary>Writes the object with its length and type id.</summary>
		public static void Serialize(ISerializer obj, BinaryWriter binWriter)
		{
			if (obj == null)
			{
				binWriter.Write(0);
				return;
			}
			binWriter.Write(GetSize(obj.GetTypeId()) + obj.GetSize());
			binWriter.Write(obj.GetTypeId());
			obj.SerializeProperties(new Serializer(obj, binWriter));
		}

		public void Write(int value) { _writer.Write(value); }
		public void Write(bool value) { _writer.Write(value); }
		public void Write(byte value) { _writer.Write(value); }
		public void Write(float value) { _writer.Write(value); }
		public void Write(double value) { _writer.Write(value); }
		public void Write(string value) { _writer.Write(value ?? ""); }
		public void Write(Color value) { _writer.Write(value.ToArgb()); }
		public void Write(ISerializer value) { Serialize(value, _writer); }

		public static int GetSize(int value) { return sizeof(int); }
		public static int GetSize(bool value) { return sizeof(bool); }
		public static int GetSize(byte value) { return sizeof(byte); }
		public static int GetSize(float value) { return sizeof(float); }
		public static int GetSize(double value) { return sizeof(double); }
		public static int GetSize(Color value) { return sizeof(int); }

		/// <summary>Size of a string as BinaryWriter writes it: 7-bit encoded length, then UTF-8 bytes.</summary>
		public static int GetSize(string value)
		{
			int bytes = Encoding.UTF8.GetByteCount(value ?? "");
			int prefix = 1;
			for (uint rest = (uint)bytes >> 7; rest != 0; rest >>= 7)
				prefix++;
			return prefix + bytes;
		}

		/// <summary>Size of a nested object: its length, type id and properties.</summary>
		public static int GetSize(ISerializer value)
		{
			return value == null ? sizeof(int) : 2 * sizeof(int) + value.GetSize();
		}
	}
}

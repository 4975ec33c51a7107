using System;
using System.Drawing;
using System.IO;

namespace Altalia.Serialization
{
	/// <summary>
	/// Reads back what <see cref="Serializer"/> wrote, value by value in the same order.
	/// </summary>
	public class Deserializer
	{
		private readonly BinaryReader _reader;

		public Deserializer(BinaryReader reader)
		{
			_reader = reader;
		}

		public int ReadInt32() { return _reader.ReadInt32(); }
		public bool ReadBoolean() { return _reader.ReadBoolean(); }
		public byte ReadByte() { return _reader.ReadByte(); }
		public float ReadSingle() { return _reader.ReadSingle(); }
		public double ReadDouble() { return _reader.ReadDouble(); }
		public string ReadString() { return _reader.ReadString(); }
		public Color ReadColor() { return Color.FromArgb(_reader.ReadInt32()); }

		/// <summary>
		/// Reads an object written by <see cref="Serializer.Serialize"/>: creates it with its parameterless
		/// constructor and lets it read its properties. Returns null for a stored null object.
		/// </summary>
		/// <exception cref="InvalidDataException">The stored type id is not the one of T.</exception>
		public T Read<T>() where T : class, ISerializer
		{
			int length = _reader.ReadInt32();
			if (length == 0)
				return null;
			int typeId = _reader.ReadInt32();
			T obj = (T)Activator.CreateInstance(typeof(T), true);
			if (obj.GetTypeId() != typeId)
				throw new InvalidDataException("Stored type id " + typeId + " is not the one of " + typeof(T).Name);
			obj.DeserializeProperties(this);
			return obj;
		}
	}
}

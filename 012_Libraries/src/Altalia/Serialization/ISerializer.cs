using System.IO;

namespace Altalia.Serialization
{
	/// <summary>
	/// An object that writes itself to a binary stream through <see cref="Serializer"/> and reads itself
	/// back through <see cref="Deserializer"/>. A type read with <see cref="Deserializer.Read{T}"/> needs
	/// a parameterless (serialization) constructor.
	/// </summary>
	public interface ISerializer
	{
		/// <summary>Identifies the type of the stored object before it is read.</summary>
		int GetTypeId();

		/// <summary>Version of the stored format, written by SerializeProperties as its first value.</summary>
		int GetVersion();

		/// <summary>Count of bytes that SerializeProperties writes.</summary>
		int GetSize();

		void SerializeProperties(Serializer s);

		void DeserializeProperties(Deserializer s);

		/// <summary>Writes the object: Length - {TypeId, properties}.</summary>
		void Serialize(BinaryWriter binWriter);
	}
}

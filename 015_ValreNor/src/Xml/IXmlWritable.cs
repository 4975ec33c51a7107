using System.Xml;

namespace ValreNor.Xml
{
    /// <summary>
    /// An object that saves itself into an XML node.
    /// </summary>
    public interface IXmlWritable
    {
        void WriteToXml(XmlNode dest);
    }

    /// <summary>
    /// An object that loads itself from an XML node written by a file of the given version.
    /// </summary>
    public interface IXmlReadable
    {
        void ReadFromXml(XmlNode src, string version);
    }
}

/*
 * Wraps a FontDescriptor as a theme tree entry and converts it to and from XML. WriteToXml writes
 * a type marker followed by Name, Size and Style child nodes, and ReadFromXml rebuilds the
 * descriptor from those nodes. ThemeV3.ReadFromXml first creates the object from that same element
 * with TypeLib.CreateXmlType, then calls ReadFromXml on it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using ValreNor;
using ValreNor.GDI;
using ValreNor.Xml;
using System.Xml;

namespace BrireDex.Theme
{
    //
    // Font descriptor of GDI FontManager
    //
    [Guid("AB7DE6DD-8E81-4B42-B298-2FF8FBDB5910")]
    public class ThemeFontV3 : BaseTreeNode, IXmlWritable, IXmlReadable
    {
        public FontDescriptor Descriptor;

        public ThemeFontV3(FontDescriptor desc)
            : base(true)
        {
            Descriptor = desc;
        }

        /// <summary>
        /// The default entry is Tahoma at size 8, built with the two-argument FontDescriptor
        /// constructor.
        /// </summary>
        public ThemeFontV3()
            : this("Tahoma", 8.0f)
        {
        }

        public ThemeFontV3(ThemeFontV3 src)
            : this(src.Descriptor)
        {
        }

        public ThemeFontV3(string name, float size, FontStyle style)
            : this(new FontDescriptor(name, size, style))
        {
        }

        public ThemeFontV3(string name, float size)
            : this(new FontDescriptor(name, size))
        {
        }

        public void WriteToXml(XmlNode dest)
        {
            TypeLib.WriteTypeToXml(dest, this);
            XMLLib.AddXmlNode(dest, "Name", Descriptor.FamilyName);
            XMLLib.AddXmlNode(dest, "Size", Descriptor.Size);
            XMLLib.AddXmlNode(dest, "Style", Descriptor.Style);
        }

        public void ReadFromXml(XmlNode src, string version)
        {
            // Each read starts from a parameterless descriptor. If Name, Size or Style is missing
            // from the XML, that part keeps the new descriptor's default, not the earlier value.
            Descriptor = new FontDescriptor();
            XmlNode node = XMLLib.GetXmlNode(src, "Name");
            if (node != null)
                Descriptor.FamilyName = XMLLib.NodeToString(node);
            node = XMLLib.GetXmlNode(src, "Size");
            if (node != null)
                Descriptor.Size = (float)XMLLib.NodeToDouble(node);
            // FontStyle.Regular is the default value handed to NodeToEnum for the stored style.
            node = XMLLib.GetXmlNode(src, "Style");
            if (node != null)
                Descriptor.Style = (FontStyle)XMLLib.NodeToEnum(node, FontStyle.Regular);
        }
    }
}

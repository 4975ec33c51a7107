/*
 * Wraps a PenDescriptor as a theme tree entry and converts it to XML and back. WriteToXml writes a
 * type marker followed by Color, Width and Style children, and ReadFromXml reads them back.
 * ThemeV3 creates the instance from the marker element before that read.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using ValreNor;
using ValreNor.Xml;
using System.Xml;
using ValreNor.GDI;

namespace BrireDex.Theme
{
    //
    // Pen descriptor of GDI PenManager
    //
    [Guid("DE922262-B816-4244-89AB-4901C8EC0B42")]
    public class ThemePenV3 : BaseTreeNode, IXmlWritable, IXmlReadable
    {
        public PenDescriptor Descriptor;

        public ThemePenV3(PenDescriptor desc)
            : base(true)
        {
            Descriptor = desc;
        }

        /// <summary>
        /// The default pen is black with width 1, built with the two-argument PenDescriptor
        /// constructor.
        /// </summary>
        public ThemePenV3()
            : this(Color.Black, 1.0f)
        {
        }

        public ThemePenV3(ThemePenV3 src)
            : this(src.Descriptor)
        {
        }

        public ThemePenV3(Color color, float width, DashStyle style)
            : this(new PenDescriptor(color, width, style))
        {
        }

        public ThemePenV3(Color color, float width)
            : this(new PenDescriptor(color, width))
        {
        }

        public void WriteToXml(XmlNode dest)
        {
            TypeLib.WriteTypeToXml(dest, this);
            XMLLib.AddXmlNode(dest, "Color", Descriptor.Color);
            XMLLib.AddXmlNode(dest, "Width", Descriptor.Width);
            // The dash style is stored under the element name Style, and ReadFromXml maps it back
            // to DashStyle.
            XMLLib.AddXmlNode(dest, "Style", Descriptor.DashStyle);
        }

        public void ReadFromXml(XmlNode src, string version)
        {
            // Starting from a fresh descriptor means an absent Color, Width or Style node leaves
            // the PenDescriptor default, not the earlier value.
            Descriptor = new PenDescriptor();
            XmlNode node = XMLLib.GetXmlNode(src, "Color");
            if (node != null)
                Descriptor.Color = XMLLib.NodeToColor(node);
            node = XMLLib.GetXmlNode(src, "Width");
            if (node != null)
                Descriptor.Width = (float)XMLLib.NodeToDouble(node);
            node = XMLLib.GetXmlNode(src, "Style");
            // DashStyle.Solid is the default value passed to NodeToEnum for the stored style.
            if (node != null)
                Descriptor.DashStyle = (DashStyle)XMLLib.NodeToEnum(node, DashStyle.Solid);
        }
    }
}

/*
 * Holds one color as a tree node that saves itself to XML as its type info followed by a "Value"
 * child, and reads only that child back.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor;
using ValreNor.Xml;

namespace BrireDex.Theme
{
    [Guid("54124313-886D-4852-B3BB-F2A6786C0C31")]
    public class ThemeColorV3 : BaseTreeNode, IXmlWritable, IXmlReadable
    {
        public Color Color;

        public ThemeColorV3(Color color) : 
            base(true) {
            this.Color = color;
        }

        /// <summary>
        /// Starts at black, so reading XML with no Value child leaves the color black.
        /// </summary>
        public ThemeColorV3() : 
            this(Color.Black) {
        }

        /// <summary>
        /// Copies only the color, and dereferences src, so src must not be null.
        /// </summary>
        public ThemeColorV3(ThemeColorV3 src) : 
            this(src.Color) {
        }

        public void WriteToXml(XmlNode dest) {
            TypeLib.WriteTypeToXml(dest, (object)this);
            XMLLib.AddXmlNode(dest, "Value", this.Color);
        }

        public void ReadFromXml(XmlNode src, string version) {
            XmlNode xmlNode = XMLLib.GetXmlNode(src, "Value");
            // A missing Value child keeps whatever color is already set.
            if (xmlNode != null) {
                this.Color = XMLLib.NodeToColor(xmlNode);
            }
        }
    }
}

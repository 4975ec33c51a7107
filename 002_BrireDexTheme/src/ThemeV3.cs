/*
 * Keeps a keyed collection of theme entries and saves or loads it as an XML document. The public
 * save and load methods all go through SaveToXmlDoc and LoadFromXmlDoc. These put Application and
 * Version attributes on the document root and place the theme itself in a Node element below it.
 * WriteToXml and ReadFromXml walk the children, giving each one its own Node element keyed by a
 * NodeID attribute. A ThemeV3 child writes and reads the same way, so groups can nest inside
 * groups.
 */
using System;
using System.Runtime.InteropServices;
using ValreNor;
using ValreNor.Xml;
using System.Xml;

namespace BrireDex.Theme
{
    [Guid("877CAC40-5EAF-4741-A07F-680BEEC334ED")]
    public class ThemeV3 : BaseTreeNode, IXmlWritable, IXmlReadable
    {
        /// <summary>
        /// Written as the Version attribute on save. On load, the file's own Version attribute is
        /// what gets passed on to the children instead.
        /// </summary>
        public const string CurrentXMLVersion = "1.0";

        public ThemeV3()
            : base(false)
        {
        }

        public ThemeV3(ThemeV3 src)
            : this()
        {
            // The copy adds each child's Clone() under the same key.
            foreach (var n in src._Collection)
                Add(n.Key, (BaseTreeNode)n.Value.Clone());
        }

        public void WriteToXml(XmlNode dest)
        {
            TypeLib.WriteTypeToXml(dest, this);
            // Every child must implement IXmlWritable, or the cast below throws
            // InvalidCastException.
            foreach (var n in _Collection)
            {
                XmlNode child = XMLLib.AddXmlNode(dest, "Node");
                XMLLib.AddXmlAttribute(child, "NodeID", n.Key);
                ((IXmlWritable)n.Value).WriteToXml(child);
            }
        }

        public void ReadFromXml(XmlNode src, string version)
        {
            // Clearing first makes a load replace the current entries instead of merging into
            // them.
            Clear();
            foreach (XmlNode child in src.SelectNodes("Node"))
            {
                XmlAttribute attr = XMLLib.GetXmlAttribute(child, "NodeID");
                if (attr != null)
                {
                    string id = XMLLib.AttributeToString(attr);
                    // A Node element is skipped when its NodeID attribute is missing or empty, and
                    // also when CreateXmlType returns null for it.
                    if (!string.IsNullOrEmpty(id))
                    {
                        object node = TypeLib.CreateXmlType(child);
                        if (node != null)
                        {
                            ((IXmlReadable)node).ReadFromXml(child, version);
                            // A child is added only after its ReadFromXml returns, so a child
                            // whose read throws is never added.
                            Add(id, (BaseTreeNode)node);
                        }
                    }
                }
            }
        }

        private XmlDocument SaveToXmlDoc(string appID)
        {
            XmlDocument xmlDoc = XMLLib.CreateEmptyXml();
            XMLLib.AddXmlAttribute(xmlDoc.DocumentElement, "Application", appID);
            XMLLib.AddXmlAttribute(xmlDoc.DocumentElement, "Version", CurrentXMLVersion);
            XmlNode root = XMLLib.AddXmlNode(xmlDoc.DocumentElement, "Node");
            WriteToXml(root);
            return xmlDoc;
        }

        [Obsolete("Use SaveToXmlFile(string fileName, string appID)")]
        public void SaveToXmlFile(string fileName)
        {
            SaveToXmlFile(fileName, null);
        }

        public void SaveToXmlFile(string fileName, string appID)
        {
            XmlDocument xmlDoc = SaveToXmlDoc(appID);
            XMLLib.SaveXmlToFile(xmlDoc, fileName, false);
        }

        public string SaveToString(string appID, string version)
        {
            XmlDocument xmlDoc = SaveToXmlDoc(appID);
            return XMLLib.SaveXmlToString(xmlDoc);
        }

        private void LoadFromXmlDoc(XmlDocument xmlDoc, out string appID, out string version)
        {
            appID = null;
            version = null;
            XmlAttribute attr = XMLLib.GetXmlAttribute(xmlDoc.DocumentElement, "Application");
            if (attr != null)
                appID = XMLLib.AttributeToString(attr);
            attr = XMLLib.GetXmlAttribute(xmlDoc.DocumentElement, "Version");
            if (attr != null)
                version = XMLLib.AttributeToString(attr);
            // The version from the root, or null if the root has none, is passed to ReadFromXml
            // together with the root's Node element.
            ReadFromXml(XMLLib.GetXmlNode(xmlDoc.DocumentElement, "Node"), version);
        }

        public void LoadFromXmlFile(string fileName, out string appID, out string version)
        {
            XmlDocument xmlDoc = XMLLib.LoadXmlFromFile(fileName, false);
            LoadFromXmlDoc(xmlDoc, out appID, out version);
        }

        public void LoadFromXmlFile(string fileName)
        {
            string appID = null;
            string version = null;
            // The overloads without out parameters discard the application id and version read
            // from the file.
            LoadFromXmlFile(fileName, out appID, out version);
        }

        public void LoadFromString(string xml, out string appID, out string version)
        {
            XmlDocument xmlDoc = XMLLib.LoadXmlFromString(xml);
            LoadFromXmlDoc(xmlDoc, out appID, out version);
        }

        public void LoadFromString(string xml)
        {
            string appID = null;
            string version = null;
            LoadFromString(xml, out appID, out version);
        }
    }
}

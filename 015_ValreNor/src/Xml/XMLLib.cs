/*
 * Reads and writes values as XML: extension methods on XmlNode turn numbers, colors, dates,
 * points, sizes, byte arrays, enums and serialized objects into child elements, and the matching
 * NodeTo readers parse that element text back. A value written by one AddXmlNode overload is meant
 * to be read by the reader for the same type, because each pair agrees on a text form such as 0/1
 * for booleans or base64 for bytes. Documents are loaded from and saved to files (optionally
 * gzip-compressed) or strings, or created empty with one root element. The shared NumberFormat
 * sets the decimal separator for both the double writer and the double reader. Binary-serialized
 * objects are read back through a binder that admits only the type the caller names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;
using ValreNor.IO;

namespace ValreNor.Xml
{
    public static class XMLLib
    {
        /// <summary>
        /// Chooses how an object is encoded by AddXmlNode and decoded by NodeToObject or
        /// GetXmlNodeAsObject. The choice is not written into the XML, so the reader must pass the
        /// same value the writer used.
        /// </summary>
        public enum EnumSerializeType
        {
            Binary = 0,
            Xml = 1
        }

        /// <summary>
        /// Shared by the double writers and readers so a stored number keeps "." as its separator
        /// whatever the current culture is, e.g. 3.5 is written and read as "3.5". It is public and
        /// mutable, and a change affects every later read and write.
        /// </summary>
        public static NumberFormatInfo NumberFormat;

        static XMLLib()
        {
            NumberFormat = new NumberFormatInfo();
            NumberFormat.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// FileMode.Create truncates an existing file of that name. When compress is true the
        /// document goes through a GZipStream, which is closed before fs so that the compressed
        /// data is completely written out.
        /// </summary>
        public static void SaveXmlToFile(this XmlDocument xmlDoc, string strFileName, bool compress)
        {
            var fs = File.Open(strFileName, FileMode.Create);

            if (compress)
            {
                var gzipStream = new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Compress);
                xmlDoc.Save(gzipStream);
                gzipStream.Close();
            }
            else
            {
                xmlDoc.Save(fs);
            }

            fs.Close();
        }

        public static void SaveXmlToFile(this XmlDocument xmlDoc, string strFileName)
        {
            xmlDoc.SaveXmlToFile(strFileName, false);
        }

        public static string SaveXmlToString(this XmlDocument xmlDoc)
        {
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Passes Auto, so a gzip file and a plain file can both be opened without the caller
        /// knowing which it is.
        /// </summary>
        public static XmlDocument LoadXmlFromFile(String strFileName)
        {
            return LoadXmlFromFile(strFileName, EnumFileCompression.Auto);
        }

        /// <summary>
        /// Unlike the single-argument overload, this skips detection: true forces gzip decoding and
        /// false reads the file as plain XML.
        /// </summary>
        public static XmlDocument LoadXmlFromFile(string strFileName, bool decompress)
        {
            return LoadXmlFromFile(strFileName, decompress ? EnumFileCompression.GZip : EnumFileCompression.NoCompression);
        }

        public static XmlDocument LoadXmlFromFile(string strFileName, EnumFileCompression compression)
        {
            var xmlDoc = new XmlDocument();
            // FileShare.ReadWrite lets the file be opened while another handle still holds it open
            // for writing.
            using (FileStream fs = File.Open(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (compression == EnumFileCompression.Auto)
                {
                    // Auto is replaced by the result of FileLib.CheckOnGZip on the open stream, so
                    // the load branch below only ever sees GZip or NoCompression.
                    compression = FileLib.CheckOnGZip(fs) ? EnumFileCompression.GZip : EnumFileCompression.NoCompression;
                }

                if (compression == EnumFileCompression.GZip)
                {
                    var gzipStream = new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Decompress);
                    xmlDoc.Load(gzipStream);
                    gzipStream.Close();
                }
                else
                {
                    xmlDoc.Load(fs);
                }

                fs.Close();
            }

            return xmlDoc;
        }

        public static XmlDocument CreateEmptyXml()
        {
            return CreateEmptyXml("Root");
        }

        /// <summary>
        /// The root name is inserted into the markup as given, so it must be a valid XML element
        /// name or LoadXml throws XmlException. The space between the tags is whitespace only and
        /// is not kept, because XmlDocument does not preserve whitespace by default, so the root
        /// starts with no children.
        /// </summary>
        public static XmlDocument CreateEmptyXml(string root)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml($"<?xml version='1.0' encoding='utf-8'?> <{root}> </{root}>");
            return xmlDoc;
        }

        public static XmlDocument LoadXmlFromString(String xml)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            return xmlDoc;
        }

        /// <summary>
        /// The XPath is evaluated relative to cParent, and only the first match is removed. Returns
        /// false and changes nothing when no node matches.
        /// </summary>
        public static bool DeleteXmlNode(this XmlNode cParent, string xPath)
        {
            XmlNode node = cParent.SelectSingleNode(xPath);

            if (node == null)
                return false;

            node.ParentNode.RemoveChild(node);

            return true;
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName)
        {
            // The element is created by the parent's owner document with no namespace and appended
            // after any existing children. Adding the same name twice gives two sibling elements.
            var node = cParent.OwnerDocument.CreateNode(XmlNodeType.Element, strName, null);
            cParent.AppendChild(node);

            return node;
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, string strValue)
        {
            XmlNode node1 = cParent.AddXmlNode(strName);
            // InnerText replaces any content with one text node; characters such as < are escaped
            // when the document is saved.
            node1.InnerText = strValue;
            return node1;
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, byte iValue)
        {
            // The integer overloads format with the invariant culture, so the stored digits do not
            // depend on the machine's regional settings.
            return cParent.AddXmlNode(strName, iValue.ToString(CultureInfo.InvariantCulture));
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, int iValue)
        {
            return cParent.AddXmlNode(strName, iValue.ToString(CultureInfo.InvariantCulture));
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, uint iValue)
        {
            return cParent.AddXmlNode(strName, iValue.ToString(CultureInfo.InvariantCulture));
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, long iValue)
        {
            return cParent.AddXmlNode(strName, iValue.ToString(CultureInfo.InvariantCulture));
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, ulong iValue)
        {
            return cParent.AddXmlNode(strName, iValue.ToString(CultureInfo.InvariantCulture));
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, Boolean bValue)
        {
            // Stored as 1 or 0 through the int overload; NodeToBool reads it back as an int, so
            // any nonzero number, e.g. "2", reads as true.
            return cParent.AddXmlNode(strName, Convert.ToInt32(bValue));
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, Double dValue, NumberFormatInfo numberFormat)
        {
            return cParent.AddXmlNode(strName, dValue.ToString(numberFormat));
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, Double dValue)
        {
            return cParent.AddXmlNode(strName, dValue, NumberFormat);
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, Color color)
        {
            // Writes the packed ARGB value as eight hex digits, e.g. opaque red becomes
            // "0xFFFF0000". NodeToColor removes the prefix and parses the digits as base 16.
            return cParent.AddXmlNode(strName, $"0x{color.ToArgb():X8}");
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, Byte[] bytes)
        {
            // InsertLineBreaks wraps the base64 text every 76 characters; Convert.FromBase64String
            // in NodeToByteArray ignores that whitespace.
            return cParent.AddXmlNode(strName, Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks));
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, Enum value)
        {
            // Stores the member name rather than the number. Enum.GetName returns null when no
            // single member has this exact value, e.g. a combination of flags.
            return cParent.AddXmlNode(strName, Enum.GetName(value.GetType(), value));
        }

        /// <summary>
        /// Any serializeType other than Binary takes the XmlSerializer path.
        /// </summary>
        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, object serializeObject, EnumSerializeType serializeType)
        {
            if (serializeType == EnumSerializeType.Binary)
                return cParent.BinarySerializeObjAndAddToXmlNode(strName, serializeObject);
            else
                return cParent.XmlSerializeObjAndAddToXmlNode(strName, serializeObject);
        }

        private static XmlNode XmlSerializeObjAndAddToXmlNode(this XmlNode cParent, string strName, object serializeObject)
        {
            // XmlSerializer works from the runtime type of the object, so the reader must pass
            // that same type (or one the serializer accepts) to NodeToObject.
            var xmlSerializer = new XmlSerializer(serializeObject.GetType());

            var output = new StringWriter();
            xmlSerializer.Serialize(output, serializeObject);

            // The serializer's complete output, declaration included, becomes escaped text inside
            // the new element rather than child elements.
            return cParent.AddXmlNode(strName, output.ToString());
        }

        private static XmlNode BinarySerializeObjAndAddToXmlNode(this XmlNode cParent, string strName, object serializeObject)
        {
            var bf = new BinaryFormatter();
            var ms = new MemoryStream();

            bf.Serialize(ms, serializeObject);
            // The serialized bytes are stored as base64 on one line, unlike the byte-array
            // overload, which inserts line breaks.
            var encodeResult = Convert.ToBase64String(ms.ToArray());

            ms.Close();
            return cParent.AddXmlNode(strName, encodeResult);
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, Guid guid)
        {
            return cParent.AddXmlNode(strName, guid.ToString());
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, IPAddress ipAddress)
        {
            return cParent.AddXmlNode(strName, ipAddress.ToString());
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, DateTime date)
        {
            // ToBinary packs the ticks and the Kind into one long, so NodeToDateTime can restore
            // the value together with its Kind through DateTime.FromBinary.
            return cParent.AddXmlNode(strName, date.ToBinary());
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, Point point)
        {
            // Stored as child elements X and Y rather than as one text value; NodeToPoint looks
            // for those two names.
            var pointNode = cParent.AddXmlNode(strName);
            pointNode.AddXmlNode("X", point.X);
            pointNode.AddXmlNode("Y", point.Y);

            return pointNode;
        }

        public static XmlNode AddXmlNode(this XmlNode cParent, string strName, Size size)
        {
            var sizeNode = cParent.AddXmlNode(strName);
            sizeNode.AddXmlNode("Height", size.Height);
            sizeNode.AddXmlNode("Width", size.Width);

            return sizeNode;
        }

        public static XmlAttribute AddXmlAttribute(this XmlNode cParent, string strName, string strValue)
        {
            // Attributes.Append replaces an existing attribute of the same name, so calling this
            // twice with one name leaves a single attribute holding the second value.
            XmlAttribute xAtr = cParent.OwnerDocument.CreateAttribute(strName);
            xAtr.Value = strValue;
            cParent.Attributes.Append(xAtr);
            return xAtr;
        }

        public static XmlAttribute AddXmlAttribute(this XmlNode cParent, string strName, Guid guid)
        {
            return cParent.AddXmlAttribute(strName, guid.ToString());
        }

        /// <summary>
        /// Returns the new attribute typed as XmlNode, since it delegates to the string overload.
        /// </summary>
        public static XmlNode AddXmlAttribute(this XmlNode cParent, string strName, int iValue)
        {
            return cParent.AddXmlAttribute(strName, iValue.ToString());
        }

        [Obsolete("Use AddXmlNode(XmlNode, string, object, EnumSerializeType)")]
        public static XmlNode AddXmlNode(XmlNode cParent, string strName, object serializeObject)
        {
            // Always uses XML serialization, and is called as a static method because cParent is
            // not marked this.
            return XmlSerializeObjAndAddToXmlNode(cParent, strName, serializeObject);
        }


        /// <summary>
        /// True when the XPath matches at least one node below cParent.
        /// </summary>
        public static bool ExistsXmlNode(XmlNode cParent, string xPath)
        {
            return cParent.GetXmlNode(xPath) != null;
        }

        public static XmlNode GetXmlNode(this XmlNode cParent, string xPath)
        {
            return cParent.SelectSingleNode(xPath);
        }

        public static XmlAttribute GetXmlAttribute(this XmlNode cNode, String strName)
        {
            // The attribute indexer yields null when no attribute has this name, which
            // ExistsXmlAttribute relies on.
            return cNode.Attributes[strName];
        }

        public static bool ExistsXmlAttribute(XmlNode cNode, string strName)
        {
            return cNode.GetXmlAttribute(strName) != null;
        }

        public static string AttributeToString(this XmlAttribute attribute)
        {
            return attribute.Value;
        }

        public static Int32 AttributeToInt32(this XmlAttribute attribute)
        {
            return Convert.ToInt32(attribute.AttributeToString());
        }

        public static Guid AttributeToGuid(this XmlAttribute attribute)
        {
            return new Guid(attribute.AttributeToString());
        }

        [Obsolete("Use AttributeToString()")]
        public static string GetXmlAttributeAsString(XmlNode cNode, string strName)
        {
            return cNode.GetXmlAttribute(strName).Value;
        }

        [Obsolete("Use AttributeToGuid()")]
        public static Guid GetXmlAttributeAsGuid(XmlNode cNode, string strName)
        {
            return new Guid(GetXmlAttributeAsString(cNode, strName));
        }

        public static string NodeToString(this XmlNode node)
        {
            // InnerText joins the text of every descendant, so on a Point element holding X=12 and
            // Y=34 this returns "1234" rather than failing.
            return node.InnerText;
        }

        public static byte NodeToByte(this XmlNode node)
        {
            return Convert.ToByte(node.NodeToString());
        }

        public static int NodeToInt32(this XmlNode node)
        {
            return Convert.ToInt32(node.NodeToString());
        }

        public static int NodeToInt32(this XmlNode node, int fromBase)
        {
            // fromBase must be 2, 8, 10 or 16, e.g. "ff" with base 16 gives 255.
            return Convert.ToInt32(node.NodeToString(), fromBase);
        }

        public static uint NodeToUInt32(this XmlNode node)
        {
            return Convert.ToUInt32(node.NodeToString());
        }

        public static long NodeToInt64(this XmlNode node)
        {
            return Convert.ToInt64(node.NodeToString());
        }

        public static ulong NodeToUInt64(this XmlNode node)
        {
            return Convert.ToUInt64(node.NodeToString());
        }

        public static Color NodeToColor(this XmlNode node)
        {
            string strHex = node.NodeToString().ToUpperInvariant();
            // After upper-casing, text starting with "0X" is parsed as hex, e.g. "0xFFFF0000"
            // gives the int -65536, which FromArgb takes as the packed ARGB value. Any other text
            // is parsed as a decimal integer.
            return Color.FromArgb(strHex.StartsWith("0X") ? Convert.ToInt32(strHex.Substring(2), 16) : Convert.ToInt32(strHex));
        }

        public static Boolean NodeToBool(this XmlNode node)
        {
            return Convert.ToBoolean(node.NodeToInt32());
        }

        public static Double NodeToDouble(this XmlNode node)
        {
            return node.NodeToDouble(NumberFormat);
        }

        public static Double NodeToDouble(this XmlNode node, NumberFormatInfo numberFormat)
        {
            // Parses with the given format, so text written with a different separator than
            // numberFormat holds throws FormatException or parses to another value.
            return Convert.ToDouble(node.NodeToString(), numberFormat);
        }

        /// <summary>
        /// serializeType must match the one used when the node was written; text produced by one
        /// encoding cannot be decoded by the other.
        /// </summary>
        public static object NodeToObject(this XmlNode node, Type objType, EnumSerializeType serializeType)
        {
            if (serializeType == EnumSerializeType.Binary)
                return BinaryDeserializeObj(node, objType);
            else
                return XmlDeserializeObj(node, objType);
        }

        private static object XmlDeserializeObj(XmlNode node, Type objType)
        {
            var input = new StringReader(node.NodeToString());
            var xmlSerializer = new XmlSerializer(objType);

            return xmlSerializer.Deserialize(input);
        }

        private static object BinaryDeserializeObj(XmlNode node, Type objType)
        {
            string strEncodeObj = node.NodeToString();

            // The binder limits the types the formatter may create to objType and the types
            // reachable through its fields; any other type in the stream makes Deserialize throw
            // SerializationException.
            IFormatter bf = new BinaryFormatter { Binder = new ExpectedTypeBinder(objType) };
            var ms = new MemoryStream(Convert.FromBase64String(strEncodeObj));

            object obj = bf.Deserialize(ms);
            ms.Close();

            return obj;
        }

        public static byte[] NodeToByteArray(this XmlNode node)
        {
            return Convert.FromBase64String(node.NodeToString());
        }

        public static object NodeToEnum(this XmlNode node, Type enumType)
        {
            string strName = node.NodeToString();
            // Enum.Parse is case-sensitive here and also accepts a number in the text, e.g. "3",
            // even when no member has that value.
            return Enum.Parse(enumType, strName);
        }

        /// <summary>
        /// Any parse failure, including empty text or an unknown name, returns defValue instead of
        /// throwing. The result is boxed, so callers cast it to their enum type.
        /// </summary>
        public static object NodeToEnum(this XmlNode node, Enum defValue)
        {
            string strName = node.NodeToString();
            try
            {
                return Enum.Parse(defValue.GetType(), strName);
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        public static Guid NodeToGuid(this XmlNode node)
        {
            return new Guid(node.NodeToString());
        }

        public static IPAddress NodeToIPAddress(this XmlNode node)
        {
            return IPAddress.Parse(node.NodeToString());
        }

        public static DateTime NodeToDateTime(this XmlNode node)
        {
            return DateTime.FromBinary(node.NodeToInt64());
        }

        public static Point NodeToPoint(this XmlNode node)
        {
            // Each child is looked up by name, and a missing one throws XmlException before either
            // value is parsed.
            var nodeY = node.GetXmlNode("Y");
            var nodeX = node.GetXmlNode("X");

            if (nodeX == null || nodeY == null)
                throw new XmlException("Node X or Y is not found");

            return new Point(nodeX.NodeToInt32(), nodeY.NodeToInt32());
        }

        public static Size NodeToSize(this XmlNode node)
        {
            var nodeH = node.GetXmlNode("Height");
            var nodeW = node.GetXmlNode("Width");

            if (nodeH == null || nodeW == null)
                throw new XmlException("Node Width or Height is not found");

            // Size takes width first, while the elements are written Height then Width; the
            // lookups by name keep the order of the stored children from mattering.
            return new Size(nodeW.NodeToInt32(), nodeH.NodeToInt32());
        }


        [Obsolete("Use GetXmlNodeAsString()")]
        public static string GetXmlString(XmlNode cParent, string xPath)
        {
            // Throws NullReferenceException when xPath matches no node, because InnerText is read
            // from the null result; every GetXmlNodeAs reader below shares this through
            // GetXmlNodeAsString.
            return cParent.GetXmlNode(xPath).InnerText;
        }

        [Obsolete("Use GetXmlNodeAsInt32()")]
        public static int GetXmlInt32(XmlNode cParent, string xPath)
        {
            return Convert.ToInt32(GetXmlNodeAsString(cParent, xPath));
        }

        [Obsolete("Use GetXmlNodeAsBool()")]
        public static bool GetXmlBool(XmlNode cParent, string xPath)
        {
            return Convert.ToBoolean(GetXmlNodeAsInt32(cParent, xPath));
        }

        [Obsolete("Use GetXmlNodeAsDouble()")]
        public static Double GetXmlDouble(XmlNode cParent, string xPath)
        {
            return GetXmlNodeAsDouble(cParent, xPath, NumberFormat);
        }

        [Obsolete("Use GetXmlNodeAsDouble()")]
        public static Double GetXmlDouble(XmlNode cParent, String xPath, NumberFormatInfo numberFormat)
        {
            return Convert.ToDouble(GetXmlNodeAsString(cParent, xPath), numberFormat);
        }


        [Obsolete]
        public static object GetXmlObject(XmlNode cParent, string xPath, Type objType)
        {
            return GetXmlNodeAndXmlDeserializeObj(cParent, xPath, objType);
        }


        [Obsolete("Use NodeTo[NeedType]()")]
        public static string GetXmlNodeAsString(XmlNode cParent, string xPath)
        {
            return cParent.GetXmlNode(xPath).InnerText;
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static int GetXmlNodeAsInt32(XmlNode cParent, string xPath)
        {
            return Convert.ToInt32(GetXmlNodeAsString(cParent, xPath));
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static uint GetXmlNodeAsUInt32(XmlNode cParent, string xPath)
        {
            return Convert.ToUInt32(GetXmlNodeAsString(cParent, xPath));
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static bool GetXmlNodeAsBool(XmlNode cParent, string xPath)
        {
            // Reads the text as an int first, so "1" gives true and "true" throws FormatException.
            return Convert.ToBoolean(GetXmlNodeAsInt32(cParent, xPath));
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static Double GetXmlNodeAsDouble(XmlNode cParent, string xPath)
        {
            return GetXmlNodeAsDouble(cParent, xPath, NumberFormat);
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static Double GetXmlNodeAsDouble(XmlNode cParent, String xPath, NumberFormatInfo numberFormat)
        {
            return Convert.ToDouble(GetXmlNodeAsString(cParent, xPath), numberFormat);
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static object GetXmlNodeAsObject(XmlNode cParent, string xPath, Type objType, EnumSerializeType serializeType)
        {
            // Same dispatch as NodeToObject, except that the node is first found by XPath under
            // cParent.
            if (serializeType == EnumSerializeType.Binary)
                return GetXmlNodeAndBinaryDeserializeObj(cParent, xPath, objType);
            else
                return GetXmlNodeAndXmlDeserializeObj(cParent, xPath, objType);
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        private static object GetXmlNodeAndXmlDeserializeObj(XmlNode cParent, string xPath, Type objType)
        {
            var input = new StringReader(GetXmlNodeAsString(cParent, xPath));
            var xmlSerializer = new XmlSerializer(objType);

            return xmlSerializer.Deserialize(input);
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        private static object GetXmlNodeAndBinaryDeserializeObj(XmlNode cParent, string xPath, Type objType)
        {
            string strEncodeObj = GetXmlNodeAsString(cParent, xPath);

            // Uses the same type-limiting binder as BinaryDeserializeObj, so both binary paths
            // admit only the types reachable from objType.
            IFormatter bf = new BinaryFormatter { Binder = new ExpectedTypeBinder(objType) };
            var ms = new MemoryStream(Convert.FromBase64String(strEncodeObj));

            object obj = bf.Deserialize(ms);
            ms.Close();

            return obj;
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static byte[] GetXmlNodeAsBytes(XmlNode cParent, string xPath)
        {
            return Convert.FromBase64String(GetXmlNodeAsString(cParent, xPath));
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static object GetXmlNodeAsEnum(XmlNode cParent, string xPath, Type enumType)
        {
            string strName = GetXmlNodeAsString(cParent, xPath);
            return Enum.Parse(enumType, strName);
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static object GetXmlNodeAsEnum(XmlNode cParent, string xPath, Enum defValue)
        {
            // On a parse failure the exception is passed to MessageLib.OutputException before
            // defValue is returned, whereas NodeToEnum returns the default without reporting
            // anything.
            string strName = GetXmlNodeAsString(cParent, xPath);
            try
            {
                return Enum.Parse(defValue.GetType(), strName);
            }
            catch (Exception exception)
            {
                MessageLib.OutputException(exception);
                return defValue;
            }
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static Guid GetXmlNodeAsGuid(XmlNode cParent, string strName)
        {
            return new Guid(GetXmlNodeAsString(cParent, strName));
        }

        [Obsolete("Use NodeTo[NeedType]()")]
        public static IPAddress GetXmlNodeAsIPAddress(XmlNode cParent, string strName)
        {
            return IPAddress.Parse(GetXmlNodeAsString(cParent, strName));
        }

        /// <summary>
        /// Lets the binary formatter create only the expected type and the types that its
        /// serializable fields can hold, so the stored text cannot make it create any other type.
        /// </summary>
        private sealed class ExpectedTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Filled once by the constructor and only read afterwards by BindToType.
            /// </summary>
            private readonly HashSet<Type> _allowed = new HashSet<Type>();

            public ExpectedTypeBinder(Type objType)
            {
                Allow(objType);
            }

            private void Allow(Type type)
            {
                // HashSet.Add returns false for a type already present, which ends the recursion
                // for types that refer to themselves, e.g. a node class with a field of its own
                // type.
                if (type == null || !_allowed.Add(type))
                    return;
                // Arrays and other element-bearing types add their element type, e.g. Foo[] admits
                // Foo.
                if (type.HasElementType)
                    Allow(type.GetElementType());
                if (type.IsGenericType)
                    foreach (var argument in type.GetGenericArguments())
                        Allow(argument);
                // Walks the whole base-type chain, and DeclaredOnly makes each level list only its
                // own fields, including private ones, so none is visited twice. Fields marked
                // NonSerialized are skipped because the formatter never writes them. For class A {
                // int n; B b; }, the allowed set becomes A, int, B and whatever B's fields add.
                for (var declaring = type; declaring != null; declaring = declaring.BaseType)
                    foreach (var field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsNotSerialized)
                            Allow(field.FieldType);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null for a name it cannot resolve, and that case falls
                // through to the exception below.
                var type = Type.GetType(typeName + ", " + assemblyName);
                // A stored type is taken when it is one of the allowed types or derives from one,
                // as a field declared with a base class or an interface holds.
                if (type != null)
                    foreach (var allowed in _allowed)
                        if (allowed != typeof(object) && allowed.IsAssignableFrom(type))
                            return type;
                throw new SerializationException("The stored object holds a type that is not expected here: " + typeName);
            }
        }
    }
}

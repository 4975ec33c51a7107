/*
 * Checks the XML file helpers: documents saved plain or gzipped load back, a file another stream
 * holds open still loads, and binary node payloads load only as the type they were saved as.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using ValreNor.Xml;
using Xunit;

namespace MeterFramework.Tests.Utilities
{
	public class XMLLibTests
	{
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void DocumentSavedPlainOrGzippedLoadsBack(bool compress)
		{
			string file = Path.GetTempFileName();
			try
			{
				var doc = XMLLib.CreateEmptyXml("Measurement");
				doc.DocumentElement.AddXmlNode("Name", "Опыт 1");
				doc.SaveXmlToFile(file, compress);

				byte[] head = File.ReadAllBytes(file);
				// 0x1F 0x8B are the gzip magic bytes, so they must appear exactly when compress is
				// true.
				Assert.Equal(compress, head[0] == 0x1F && head[1] == 0x8B);

				var loaded = XMLLib.LoadXmlFromFile(file);
				Assert.Equal("Опыт 1", loaded.DocumentElement.GetXmlNode("Name").InnerText);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void DocumentOpenForReadingElsewhereLoads()
		{
			string file = Path.GetTempFileName();
			try
			{
				var doc = XMLLib.CreateEmptyXml("Measurement");
				doc.DocumentElement.AddXmlNode("Name", "Опыт 1");
				doc.SaveXmlToFile(file, false);

				// The file stays open for reading while LoadXmlFromFile runs, so loading must
				// share read access.
				using (File.OpenRead(file))
				{
					var loaded = XMLLib.LoadXmlFromFile(file);
					Assert.Equal("Опыт 1", loaded.DocumentElement.GetXmlNode("Name").InnerText);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void BinaryObjectLoadsBackOnlyAsTheTypeItWasSavedAs()
		{
			var doc = XMLLib.CreateEmptyXml("Measurement");
			var node = doc.DocumentElement.AddXmlNode("Points", new List<double> { 1.5, 2.5 }, XMLLib.EnumSerializeType.Binary);

			Assert.Equal(new List<double> { 1.5, 2.5 }, node.NodeToObject(typeof(List<double>), XMLLib.EnumSerializeType.Binary));
			// The same binary payload asked for as string[] must throw SerializationException
			// instead of converting.
			Assert.Throws<SerializationException>(() => node.NodeToObject(typeof(string[]), XMLLib.EnumSerializeType.Binary));
		}
	}
}

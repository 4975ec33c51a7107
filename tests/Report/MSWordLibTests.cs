using System.Drawing;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using VBLibrary;
using Xunit;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace MeterFramework.Tests.Report
{
	public class MSWordLibTests
	{
		[Fact]
		public void ReportFromTemplateHoldsTheTextAndThePicture()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			string template = Path.Combine(dir, "Template.doc");
			string report = Path.Combine(dir, "Report.doc");
			// Word splits text into runs: the placeholder spans two of them.
			using (var package = WordprocessingDocument.Create(template, WordprocessingDocumentType.Document))
				package.AddMainDocumentPart().Document = new W.Document(new W.Body(
					new W.Paragraph(new W.Run(new W.Text("Измерение: [Изме")), new W.Run(new W.Text("рение]."))),
					new W.Paragraph(new W.Run(new W.Text("[Рисунок 1]")))));

			var word = new Microsoft.Office.Interop.Word.Application();
			var doc = MSWordLib.CreateDocByTemplate(word, template);
			MSWordLib.Replace(word, "[Измерение]", "Осциллограф 1");
			using (var image = new Bitmap(40, 20))
				MSWordLib.InsertImageUseTempFile(word, image, "[Рисунок 1]", 4f, 2f);
			MSWordLib.SaveDoc(doc, report);
			MSWordLib.QuitMSWord(word);

			using (var saved = WordprocessingDocument.Open(report, false))
			{
				var body = saved.MainDocumentPart.Document.Body;
				Assert.Equal(new[] { "Измерение: Осциллограф 1.", "" }, body.Elements<W.Paragraph>().Select(p => p.InnerText));
				Assert.Single(saved.MainDocumentPart.ImageParts);
				Assert.Equal(1440000L, body.Descendants<DW.Extent>().Single().Cx.Value);
			}
			Directory.Delete(dir, true);
		}
	}
}

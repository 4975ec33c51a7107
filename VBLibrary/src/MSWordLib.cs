using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;

namespace VBLibrary
{
    /// <summary>
    /// Reports through Word: a document is made from a template, its placeholders are filled in and it is saved.
    /// Find, replace and pictures act on Word's active document, the one made last.
    /// </summary>
    public static class MSWordLib
    {
        /// <summary>Makes a new document from the template file; it becomes the active document.</summary>
        public static Document CreateDocByTemplate(Application wordApp, string templateFile)
        {
            return wordApp.Documents.Add(templateFile);
        }

        /// <summary>Replaces every occurrence of the text in the active document.</summary>
        public static void Replace(Application wordApp, string findText, string replaceText)
        {
            wordApp.ActiveDocument.Content.Find.Execute(FindText: findText, ReplaceWith: replaceText, Replace: WdReplace.wdReplaceAll);
        }

        /// <summary>
        /// Puts the image in place of the first occurrence of the placeholder in the active document, sized in
        /// centimetres. Word takes pictures from files, so the image goes through a temporary PNG file.
        /// </summary>
        public static void InsertImageUseTempFile(Application wordApp, Image image, string placeholder, float widthCm, float heightCm)
        {
            string tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            image.Save(tempFile, ImageFormat.Png);
            try
            {
                Document doc = wordApp.ActiveDocument;
                Range range = doc.Content;
                if (range.Find.Execute(FindText: placeholder))
                {
                    InlineShape picture = doc.InlineShapes.AddPicture(tempFile, LinkToFile: false, SaveWithDocument: true, Range: range);
                    picture.Width = wordApp.CentimetersToPoints(widthCm);
                    picture.Height = wordApp.CentimetersToPoints(heightCm);
                }
            }
            finally
            {
                File.Delete(tempFile);
            }
        }

        /// <summary>Saves the document under the file name.</summary>
        public static void SaveDoc(Document doc, string fileName)
        {
            doc.SaveAs2(fileName);
        }

        /// <summary>Closes the document without saving it.</summary>
        public static void CloseDoc(Document doc)
        {
            doc.Close(SaveChanges: WdSaveOptions.wdDoNotSaveChanges);
        }

        /// <summary>
        /// Quits Word, dropping unsaved changes. The report code quits again after a successful save: a Word that
        /// has already quit no longer answers, and that is left alone.
        /// </summary>
        public static void QuitMSWord(Application wordApp)
        {
            try
            {
                wordApp.Quit(SaveChanges: WdSaveOptions.wdDoNotSaveChanges);
            }
            catch (COMException)
            {
            }
        }
    }
}

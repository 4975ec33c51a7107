/*
 * Packs files into a zip archive or unpacks one with the Ionic.Zip library, showing a progress
 * dialog owned by the given window. Each operation then closes the dialog, reactivates the window
 * and returns the dialog's IsCancelled flag. Unpacking first checks that every entry resolves
 * inside the destination directory.
 */
namespace MeterFramework.Gui.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;

    using Ionic.Zip;
    using Ionic.Zlib;

    public class ZipArchivator
    {
        public static bool ZipToFile(IEnumerable<string> files, string fileZip, string comment, Form window)
        {
            using (ZipFile zip = new ZipFile())
            {
                zip.Comment = comment;
                zip.CompressionLevel = CompressionLevel.BestSpeed;
                zip.BufferSize = 0x20000;
                // The empty archive path puts every file at the archive root; compression uses the
                // fastest level and a 0x20000-byte (128 KiB) buffer.
                zip.AddFiles(files, "");

                ZipSaveProgressDialog dlg = new ZipSaveProgressDialog(zip);
                dlg.ShowDialog(window);

                zip.Save(fileZip);
                
                dlg.CloseDialog();
                window.Activate();

                return dlg.IsCancelled;
            }
        }

        public static bool ZipToFile(string srcDir, string fileZip, string comment, Form window)
        {
            // Directory.GetFiles returns only the top-level files of srcDir, so subdirectories are
            // not packed.
            return ZipToFile(Directory.GetFiles(srcDir), fileZip, comment, window);
        }

        public static bool UnZipFromFile(string fileZip, string destDir, Form window)
        {
            using (ZipFile zipFile = ZipFile.Read(fileZip))
            {
                zipFile.BufferSize = 0x20000;

                // The check runs before ExtractAll, so an entry that resolves outside destDir
                // throws an IOException before any file is written.
                CheckEntriesInsideDir(zipFile, destDir);

                ZipExtractProgressDialog dlg = new ZipExtractProgressDialog(zipFile);
                dlg.ShowDialog(window);

                // Existing files in destDir are overwritten without prompting.
                zipFile.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                zipFile.ExtractAll(destDir);

                dlg.CloseDialog();
                window.Activate();
                return dlg.IsCancelled;
            }
        }

        private static void CheckEntriesInsideDir(ZipFile zipFile, string destDir)
        {
            // An empty destDir means the current directory. The trailing separator stops a sibling
            // path such as C:\data2 from matching the prefix C:\data, and an entry such as
            // ../x.txt resolves above the base and is rejected.
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(destDir) ? "." : destDir);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;

            foreach (ZipEntry entry in zipFile)
            {
                string entryName = entry.FileName.Replace('/', Path.DirectorySeparatorChar);
                string fullPath = Path.GetFullPath(Path.Combine(baseDir, entryName));
                if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    throw new IOException("Archive entry '" + entry.FileName + "' is outside of the target directory.");
            }
        }
    }
}

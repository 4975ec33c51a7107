using System;
using System.IO;

namespace ValreNor.IO
{
    /// <summary>
    /// Вспомогательные функции для работы с файлами и папками.
    /// </summary>
    public static class FileLib
    {
        /// <summary>
        /// True when the stream starts with the gzip signature 1F 8B. The stream position is kept.
        /// </summary>
        public static bool CheckOnGZip(Stream stream)
        {
            long position = stream.Position;
            int b1 = stream.ReadByte();
            int b2 = stream.ReadByte();
            stream.Position = position;
            return b1 == 0x1F && b2 == 0x8B;
        }

        /// <summary>
        /// Полный путь к папке файла, or null when no file is given.
        /// </summary>
        public static string GetFullPath(string file)
        {
            if (string.IsNullOrEmpty(file))
                return null;
            return Path.GetDirectoryName(Path.GetFullPath(file));
        }

        /// <summary>
        /// The folder itself or its nearest existing parent; the documents folder when none exists.
        /// </summary>
        public static string GetExistedDir(string dir)
        {
            while (!string.IsNullOrEmpty(dir))
            {
                if (Directory.Exists(dir))
                    return dir;
                dir = Path.GetDirectoryName(dir);
            }
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// Replaces the characters that a file name can't hold with replaceChar.
        /// </summary>
        public static string FixFileName(string fileName, char replaceChar)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                fileName = fileName.Replace(c, replaceChar);
            return fileName;
        }
    }
}

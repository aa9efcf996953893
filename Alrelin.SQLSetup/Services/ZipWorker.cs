/*
 * Extracts a zip archive into a folder one entry at a time. Each name is screened by
 * IsEntryNameInsideTarget, then the entry is read fully into memory and either created as a
 * directory or written as a file, with results sent to InstallLog.
 */
using System.IO;
using Alrelin.Extentions.Loging;
using ICSharpCode.SharpZipLib.Zip;

namespace Alrelin.SQLSetup.Services
{
    public class ZipWorker
    {
        /// <summary>
        /// targetDir is joined to entry names by plain concatenation, so it must end with a
        /// separator. Files are created with FileMode.Create, which overwrites existing files.
        /// </summary>
        public static void Unzip(string fileName, string targetDir)
        {

            ZipFile inputZipFile = new ZipFile(fileName);
            foreach (ZipEntry fileEntry in inputZipFile)
            {
                if (!IsEntryNameInsideTarget(fileEntry.Name))
                {
                    InstallLog.AddLog($"\r\nОшибка при распаковке файла{targetDir + fileEntry.Name}\r\n"
                        + "Путь выходит за пределы папки назначения");
                    continue;
                }
                Stream unzippingStream = inputZipFile.GetInputStream(fileEntry);
                var buffer = new byte[fileEntry.Size];
                try
                {
                    int offset = 0, read;
                    // Read may return fewer bytes than requested, so the loop runs until the
                    // buffer is full or Read returns 0.
                    while (offset < buffer.Length && (read = unzippingStream.Read(buffer, offset, buffer.Length - offset)) > 0)
                        offset += read;
                }
                finally { unzippingStream.Close(); }
                if (fileEntry.Name[fileEntry.Name.Length - 1] == '/')
                {
                    Directory.CreateDirectory(targetDir + fileEntry.Name);
                }
                else
                {
                    // Only the file write is guarded. A failure, such as a missing parent folder,
                    // is logged, and extraction continues with the next entry.
                    try
                    {
                        var newZipFileStream = new FileStream(targetDir + fileEntry.Name, FileMode.Create);
                        try
                        {
                            newZipFileStream.Write(buffer, 0, buffer.Length);                            
                        }
                        finally { newZipFileStream.Close(); }
                        InstallLog.AddLog($"Распакован {targetDir + fileEntry.Name}");
                    }
                    catch (System.Exception ex)
                    {
                        InstallLog.AddLog($"\r\nОшибка при распаковке файла{targetDir + fileEntry.Name}\r\n"
                            + $"{ex.ToString()}:");
                    }
                }
            }
        }

        private static bool IsEntryNameInsideTarget(string entryName)
        {
            if (entryName.IndexOf(':') >= 0)
                return false;
            foreach (string part in entryName.Split('/', '\\'))
            {
                // Rejects a segment made only of dots and spaces that contains "..", such as
                // "a/../b". A name like "a..b" passes because trimming leaves letters.
                if (part.Contains("..") && part.Trim(' ', '.').Length == 0)
                    return false;
            }
            return true;
        }
    }
}

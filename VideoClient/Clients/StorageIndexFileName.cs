/*
 * Splits a storage index file path into its directory and file name, and on demand derives the
 * naming version and the time index encoded in the name. The version comes from the characters the
 * name uses. The time index is parsed as hex for version 1 or by StorageSegmentDescriptor for
 * version 2, and both values are cached after the first read. Equality and hashing use the
 * recombined path with ordinal comparison, and GetDataFileName strips the last character of that
 * path.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

using Domination.Net;
using Domination.Utils;

namespace Clients
{
    public sealed class StorageIndexFileName
    {
        /// <summary>
        /// Characters allowed in version-1 names: lowercase hexadecimal digits.
        /// </summary>
        private static readonly char[] StorageVersion1Chars = "0123456789abcdef".ToCharArray();
        /// <summary>
        /// Any one of these characters marks a name as version 2.
        /// </summary>
        private static readonly char[] StorageVersion2ExclusiveChars = "-ABCDEFGHIJKLMNOPQRSTUVWXYZ`ghijklmnopqrstuvwxyz!#@~".ToCharArray();

        private string file;

        private int? version;
        private uint? timeIndex;

        public PathString DirectoryName { get; private set; }
        public string FileName { get; private set; }

        public int Version
        {
            get
            {
                if (version == null)
                    version = DetectVersion(FileName);
                return version.Value;
            }
        }

        public uint TimeIndex
        {
            get
            {
                if (timeIndex != null)
                    return timeIndex.Value;

                switch (Version)
                {
                    case 1: timeIndex = ParseTimeIndexVer1(FileName); break;
                    case 2: timeIndex = vi.StorageSegmentDescriptor.Parse(FileName).Index; break;
                    default: throw new Exception("Ошибка определения версии сегмента \"" + file + "\"");
                }

                return timeIndex.Value;
            }
        }

        public StorageIndexFileName(string file)
        {
            // A path with no directory part, or whose remaining name is empty or just "_", is
            // rejected. The name is whatever follows the directory and one separator.
            string directoryName = new StringTokenizer(file).TryGetTokenGreedily(Path.DirectorySeparatorChar);
            if (String.IsNullOrEmpty(directoryName))
                throw new ArgumentException("Путь \"" + file + "\" имеет неверный формат.");

            string fileName = file.Substring(directoryName.Length + 1);
            if (String.IsNullOrEmpty(fileName) || fileName == "_")
                throw new ArgumentException("Путь \"" + file + "\" имеет неверный формат.");

            DirectoryName = new PathString(directoryName);
            FileName = fileName;
            this.file = Path.Combine(DirectoryName.ToString(), FileName);
        }

        /// <summary>
        /// The first version-2 character decides version 2 at once, and later characters are not
        /// checked. Otherwise any hex digit gives version 1. Underscores are skipped and any other
        /// character throws, as does a name made only of underscores. For example "0a1b_" gives 1,
        /// "0aZ" gives 2 and "0a." throws.
        /// </summary>
        public static int DetectVersion(String fileName)
        {
            bool version1 = false;
            bool version2 = false;

            foreach (char ch in fileName)
            {
                if (StorageVersion1Chars.Contains(ch))
                    version1 = true;
                else if (StorageVersion2ExclusiveChars.Contains(ch))
                    version2 = true;
                else if (ch != '_')
                    throw new Exception("Недопустимый символ '" + ch + "' в имени файла \"" + fileName + "\"");

                if (version2)
                    break;
            }

            if (version2) return 2;
            if (version1) return 1;

            throw new Exception("Ошибка определения версии сегмента \"" + fileName + "\"");
        }

        /// <summary>
        /// The first 8 hex digits are the index; in names of 30 or more characters the next 8 hex
        /// digits are added to it, so "00000010" followed by "00000005" gives 16 + 5 = 21. A name
        /// shorter than 8 characters makes Substring throw.
        /// </summary>
        public static uint ParseTimeIndexVer1(String fileName)
        {
            uint timeIndex = uint.Parse(fileName.Substring(0, 8), NumberStyles.AllowHexSpecifier); // Важно сохранить совместимость
            if (fileName.Length >= 30)
            {
                uint bookmark = uint.Parse(fileName.Substring(8, 8), NumberStyles.AllowHexSpecifier);
                timeIndex += bookmark;
            }
            return timeIndex;
        }

        public override string ToString()
        {
            return file;
        }

        /// <summary>
        /// A plain string path is also compared with the stored path, ordinally.
        /// </summary>
        public override bool Equals(object obj)
        {
            var indexFile = obj as StorageIndexFileName;
            if (indexFile != null)
                return file.Equals(indexFile.file, StringComparison.Ordinal);

            var filePath = obj as string;
            if (filePath != null)
                return file.Equals(filePath, StringComparison.Ordinal);

            return false;
        }

        public bool Equals(StorageIndexFileName indexFile)
        {
            return indexFile != null && file.Equals(indexFile.file, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return file.GetHashCode();
        }

        /// <summary>
        /// Removes the last character, which is the "_" that StorageDataFileName.GetIndexFileName
        /// appends when the index name is built from a data path.
        /// </summary>
        public StorageDataFileName GetDataFileName()
        {
            return new StorageDataFileName(file.Substring(0, file.Length - 1));
        }
    }
}

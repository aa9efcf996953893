/*
 * Describes one stored segment as an index file, the data file derived from its name, and optional
 * known sizes of both. Equality and hashing use only the index file, so entries with different
 * sizes still match. ToString and Parse use one line format: path, then optional " i=" and " d="
 * size tokens, which StorageIndex writes relative to its directory.
 */
using System;
using System.IO;
using System.Text;
using Clients;
using Domination.Net;
using Domination.Utils;

namespace vi.Storage
{
    public class StorageSegmentFilesInfo
    {
        public StorageIndexFileName IndexFile { get; private set; }
        public long? IndexFileSize { get; private set; }
        /// <summary>
        /// Derived each time from the index file name, never stored.
        /// </summary>
        public StorageDataFileName DataFile { get { return IndexFile.GetDataFileName(); } }
        public long? DataFileSize { get; private set; }

        /// <summary>
        /// Unknown sizes count as 0, so with only i=100 known the sum is 100.
        /// </summary>
        public long AmountSize { get { return (IndexFileSize ?? 0) + (DataFileSize ?? 0); } }

        public StorageSegmentFilesInfo(StorageIndexFileName indexFile, long? indexFileSize, long? dataFileSize)
        {
            IndexFile = indexFile;
            IndexFileSize = indexFileSize;
            DataFileSize = dataFileSize;
        }

        /// <summary>
        /// A null getFileSize leaves both sizes unknown; otherwise it is asked once per file.
        /// </summary>
        public static StorageSegmentFilesInfo Create(StorageIndexFileName indexFile, Func<string, long?> getFileSize)
        {
            var dataFile = indexFile.GetDataFileName();
            return new StorageSegmentFilesInfo(indexFile, getFileSize == null ? null : getFileSize(indexFile.ToString()), getFileSize == null ? null : getFileSize(dataFile.ToString()));
        }

        protected bool Equals(StorageSegmentFilesInfo other)
        {
            return Equals(IndexFile, other.IndexFile);
        }

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(null, obj))
                return false;
            if(ReferenceEquals(this, obj))
                return true;
            // Exact type match, so an instance of a derived type never equals a base instance.
            if(obj.GetType() != GetType())
                return false;
            return Equals((StorageSegmentFilesInfo)obj);
        }

        public override int GetHashCode()
        {
            return (IndexFile != null ? IndexFile.GetHashCode() : 0);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(IndexFile);
            if(IndexFileSize != null) { builder.Append(" i="); builder.Append(IndexFileSize); }
            if(DataFileSize != null) { builder.Append(" d="); builder.Append(DataFileSize); }
            return builder.ToString();
        }

        /// <summary>
        /// The first token is a path relative to storagePath. Later tokens starting "i=" or "d="
        /// set sizes; unparsable values stay null, and other tokens are skipped. With D:\s and
        /// "a\b\x i=100 d=2000" the index file is D:\s\a\b\x, the sizes are 100 and 2000, and
        /// AmountSize is 2100.
        /// </summary>
        public static StorageSegmentFilesInfo Parse(PathString storagePath, string s)
        {
            var st = new StringTokenizer(s);
            var tokenForIndex = st.GetTokenOrReminder(new[] {' '});
            long? indexFileSize = null;
            long? dataFileSize = null;
            do
            {
                var t = st.GetTokenOrReminder(new[] {' '});
                if(t.StartsWith("i=", StringComparison.Ordinal))
                {
                    long indexFileSize0;
                    if(long.TryParse(t.Substring("i=".Length), out indexFileSize0))
                        indexFileSize = indexFileSize0;
                }
                else if(t.StartsWith("d=", StringComparison.Ordinal))
                {
                    long dataFileSize0;
                    if(long.TryParse(t.Substring("d=".Length), out dataFileSize0))
                        dataFileSize = dataFileSize0;
                }
            } while(!st.IsDone);
            return new StorageSegmentFilesInfo(new StorageIndexFileName(Path.Combine(storagePath.ToString(), tokenForIndex)), indexFileSize, dataFileSize);
        }

        /// <summary>
        /// Fills only the sizes still unknown, so known values are never re-read; getFileSize is
        /// called here without a null check.
        /// </summary>
        public void DetectSizes(Func<string, long?> getFileSize)
        {
            if(IndexFileSize == null)
                IndexFileSize = getFileSize(IndexFile.ToString());
            if(DataFileSize == null)
                DataFileSize = getFileSize(DataFile.ToString());
        }
    }
}

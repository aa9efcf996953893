using System;
using System.IO;

namespace Domination.Net
{
    public sealed class PathString : FileSystemSource
    {
        public static readonly PathString Empty = new PathString(string.Empty);

        private readonly string path;

        /// <summary>
        /// Normalised to lower case without trailing separators, so "C:\Video\" becomes "c:\video"; the case stays
        /// where the file system keeps it (not Windows: a lowered path names another folder there).
        /// A bare drive regains its separator, so "D:\" becomes "d:\". "\" trims to empty.
        /// </summary>
        public PathString(string path)
        {
            if(path == string.Empty)
                this.path = string.Empty;
            else
                this.path = (Path.DirectorySeparatorChar == '\\' ? path.ToLowerInvariant() : path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if(this.path.EndsWith(":", StringComparison.Ordinal))
                this.path += Path.DirectorySeparatorChar;
        }

        public override PathString GetPath()
        {
            return this;
        }

        public override string ToString()
        {
            return path;
        }

        public override bool IsEmpty
        {
            get { return string.IsNullOrEmpty(path); }
        }

        /// <summary>
        /// Compares the normalised form, so trailing-slash differences (and on Windows case) compare equal.
        /// </summary>
        public bool Equals(PathString other)
        {
            return string.Equals(path, other.path, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            if(obj == null)
                return false;
            if(ReferenceEquals(this, obj))
                return true;
            return obj is PathString && Equals((PathString)obj);
        }

        public override int GetHashCode()
        {
            return path == null ? 0 : path.GetHashCode();
        }

        /// <summary>
        /// Rejects null, whitespace and invalid path characters. Everything else is accepted, which
        /// makes this the catch-all.
        /// </summary>
        public static PathString TryParse(string host)
        {
            if(string.IsNullOrWhiteSpace(host) || host.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return null;
            return new PathString(host);
        }
    }
}

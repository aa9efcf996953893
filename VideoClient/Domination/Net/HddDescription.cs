/*
 * File-system source named by a numeric disk index and written as <hddN>, such as <hdd3>, which
 * TryParse reads back. The folder path starts empty and is set later through SetPath. Identity
 * rests on the index alone, so the title and the path do not affect equality or hashing.
 */
using System;
using System.Text.RegularExpressions;

namespace Domination.Net
{
    public sealed class HddDescription : FileSystemSource
    {
        #region Constants

        public const string HDD = "hdd";

        #endregion

        #region Public

        public uint Index { get; private set; }
        public string Title { get; set; }

        public HddDescription(uint index)
        {
            Index = index;
            path = PathString.Empty;
        }

        public override PathString GetPath()
        {
            return path;
        }

        public override string ToString()
        {
            return "<" + HDD + Index + ">";
        }

        /// <summary>
        /// Never empty, even while the path is still PathString.Empty.
        /// </summary>
        public override bool IsEmpty
        {
            get { return false; }
        }

        private bool Equals(HddDescription other)
        {
            return Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            if(obj == null)
                return false;
            if(ReferenceEquals(this, obj))
                return true;
            return obj is HddDescription && Equals((HddDescription)obj);
        }

        public override int GetHashCode()
        {
            return (int)Index;
        }

        /// <summary>
        /// The pattern need not cover the whole text, so a &lt;hddN&gt; anywhere inside it matches;
        /// a number too large for uint fails the parse and gives null.
        /// </summary>
        public static HddDescription TryParse(string host)
        {
            var regex = new Regex("<" + HDD + @"(?<index>\d+)>");
            var match = regex.Match(host);
            if(!match.Success)
                return null;
            uint index;
            if(!uint.TryParse(match.Groups["index"].Value, out index))
                return null;
            return new HddDescription(index);
        }

        #endregion

        #region Setup

        public void SetPath(PathString folderPath)
        {
            path = folderPath;
        }

        #endregion

        #region Private

        private PathString path;

        #endregion
    }
}

/*
 * IconKey pairs an optional path with a fallback key. TitlesIcons holds a list of key, text and
 * object tuples that can be replaced as a whole, and raises Changed when it is. Enumeration walks
 * whichever list is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace vi.VideoPanel.Titles
{
    public class IconKey
    {
        private readonly string defaultValue;

        public string Path { get; }

        /// <summary>
        /// Falls back to the default when Path is null or empty. For example, IconKey(null, "d")
        /// gives "d".
        /// </summary>
        public string Key {
            get
            {
                if (!string.IsNullOrEmpty(Path))
                    return Path;
                return defaultValue;
            }
        }
        public IconKey(string defaultValue)
        {
            Path = string.Empty;
            this.defaultValue = defaultValue;
        }
        public IconKey(string path, string defaultValue)
        {
            Path = path;
            this.defaultValue = defaultValue;
        }

    }
    public class TitlesIcons : IEnumerable<Tuple<IconKey, string, object>>
    {
        public event Action<TitlesIcons> Changed;
        public IEnumerator<Tuple<IconKey, string, object>> GetEnumerator()
        {
            return icons.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return icons.GetEnumerator();
        }
        /// <summary>
        /// The caller's list itself is stored, not a copy, so later changes to it show through
        /// here.
        /// </summary>
        public void SetList(List<Tuple<IconKey, string, object>> states)
        {
            icons = states;
            Changed?.Invoke(this);
        }
        /// <summary>
        /// Clearing empties the stored list, which may be the caller's list, and does not raise
        /// Changed.
        /// </summary>
        public void Clear()
        {
            icons.Clear();
        }
        private List<Tuple<IconKey, string, object>> icons = new List<Tuple<IconKey, string, object>>();
    }
}

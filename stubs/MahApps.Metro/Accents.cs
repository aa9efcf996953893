// Stand-in for MahApps.Metro (not served on NuGet): the named accent colours.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro
{
    /// <summary>A named colour; Resources holds AccentColor and AccentColorBrush.</summary>
    public class Accent
    {
        public string Name { get; }

        public ResourceDictionary Resources { get; }

        public Accent(string name, Color color)
        {
            Name = name;
            // Only these two keys are filled; the library's accent dictionaries also hold further
            // shades and highlight resources, such as AccentColor2 and HighlightColor.
            Resources = new ResourceDictionary
            {
                { "AccentColor", color },
                { "AccentColorBrush", new SolidColorBrush(color) }
            };
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class ThemeManager
    {
        private static readonly (string Name, uint Argb)[] Colors =
        {
            ("Red", 0xFFE51400), ("Green", 0xFF60A917), ("Blue", 0xFF0078D7), ("Purple", 0xFF6459DF),
            ("Orange", 0xFFFA6800), ("Lime", 0xFFA4C400), ("Emerald", 0xFF008A00), ("Teal", 0xFF00ABA9),
            ("Cyan", 0xFF1BA1E2), ("Cobalt", 0xFF0050EF), ("Indigo", 0xFF6A00FF), ("Violet", 0xFFAA00FF),
            ("Pink", 0xFFF472D0), ("Magenta", 0xFFD80073), ("Crimson", 0xFFA20025), ("Amber", 0xFFF0A30A),
            ("Yellow", 0xFFFEDE06), ("Brown", 0xFF825A2C), ("Olive", 0xFF6D8764), ("Steel", 0xFF647687),
            ("Mauve", 0xFF76608A), ("Taupe", 0xFF87794E), ("Sienna", 0xFFA0522D),
        };

        private static List<Accent> _accents;

        public static IEnumerable<Accent> Accents
        {
            get
            {
                return _accents ?? (_accents = Colors.Select(c => new Accent(c.Name, Color.FromArgb(
                    (byte)(c.Argb >> 24), (byte)(c.Argb >> 16), (byte)(c.Argb >> 8), (byte)c.Argb))).ToList());
            }
        }

        public static Accent GetAccent(string name)
        {
            return Accents.FirstOrDefault(a => a.Name == name);
        }
    }
}

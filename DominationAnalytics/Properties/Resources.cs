using System.Drawing;

namespace DominationAnalytics.Properties
{
    /// <summary>The plug-in's images (the dialogs' close button): blank placeholders.</summary>
    internal static class Resources
    {
        internal static Bitmap Close => new Bitmap(16, 16);
    }
}

/*
 * Shared colour kept in a mutable static field, so any assignment affects every reader.
 */
using System.Drawing;

namespace Alrelin.AppFramework.BaseControls
{
    public class DefaultColor
    {
        public static Color Value = Color.FromArgb(58, 110, 165);
    }
}

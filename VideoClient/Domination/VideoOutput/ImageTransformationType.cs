/*
 * Rotation choices in 90-degree steps; NoTransformation is zero, and the Description attributes
 * carry the display text.
 */
using System.ComponentModel;

namespace Domination.VideoOutput
{
    public enum ImageTransformationType
    {
        [Description("Нет")] NoTransformation,
        [Description("Поворот 90")] Rotation90,
        [Description("Поворот 180")] Rotation180,
        [Description("Поворот 270")] Rotation270
    }
}

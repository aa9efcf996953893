/*
 * Lets an editor control supply a caption string through GetCaption.
 */
namespace Alrelin.BL.BD.Users.EditorControls
{
    public interface ICaptionGetter
    {
        string GetCaption();
    }
}

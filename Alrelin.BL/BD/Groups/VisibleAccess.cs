/*
 * Three visibility access states with explicit values 0, 1 and 2.
 */
namespace Alrelin.BL.BD.Groups
{
    public enum VisibleAccess
    {
        Запрещен = 0,
        Разрешен = 1,
        Игнорировать = 2
    }
}

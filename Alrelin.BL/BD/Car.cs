/*
 * Defines a four-value access enum and delegate signatures carrying a car id, plus new number and
 * direction for renames.
 */
namespace Alrelin.BL.BD
{
    public enum Access
    {
        ДоступРазрешен,
        ДоступЗапрещен,
        ИгнорироватьАвтомобиль,
        Неизвестно
    }

    public delegate void CarRenameHandler(ulong carId, string newCarNo, int direction);
    public delegate void NewCarRecognizedHandler(ulong carId);
}

namespace Alrelin.BL.BD.Channels
{
    public enum ChannelDirection
    {
        /// <summary>
        /// Sets how recognitions on a channel count as entries or exits.
        /// </summary>
        None,            // Не известно
        ForwardDirection, // в прямом направлении распознание 
        BackDirection,   // в обратном направлении распознование
        AlwaysEnter,     // Все распознанные - въезжающие
        AlwaysExit       // Всее распознанные - выезжающие
    }
}

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The archive player's direction changed (the sign of the direction tells forward/backward).
    /// </summary>
    public delegate void ChangePlayDirectionHandler(int direction);
}

namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// Type of a user message sent through the server to the clients that show a camera (the first
    /// byte after the version in the user message stream).
    /// </summary>
    public enum MessageID : byte
    {
        /// <summary>A note for the clients' operators, shown over the camera.</summary>
        ToClientNote = 1,
    }
}

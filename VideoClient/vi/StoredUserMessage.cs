using System;

namespace vi
{
    /// <summary>
    /// Represents user message stored in core
    /// </summary>
    public class StoredUserMessage
    {
        /// <summary>
        /// Type of message in core
        /// </summary>
        public int MessageType { get; set; }
        /// <summary>
        /// Index of message for identifying
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Message itself
        /// </summary>
        public string Message { get; set; }
    }
}

using System;
using System.Net.Sockets;
using Alrelin.AppFramework.Net;
using Alrelin.Extentions.Loging;
using Alrelin.AppFramework;
using Alrelin.BL.BD.Channels;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Groups;
using System.Collections.Concurrent;

namespace Alrelin.BL.Net.SDK
{
    /// <summary>
    /// аргументы для события SDK
    /// </summary>
    public class SDKEventArgs : EventArgs
    {
        /// <summary>
        /// Пакет
        /// </summary>
        public SDKPacket Packet;
        /// <summary>
        /// конструктор
        /// </summary>
        public SDKEventArgs(SDKPacket packet) { Packet = packet; }
    }
}

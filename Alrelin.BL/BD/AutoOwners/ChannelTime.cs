/*
 * Plain value struct pairing a channel name with a timestamp and a time span, assigned as given.
 */
using System;
using Alrelin.BL.BD.Colors;

namespace Alrelin.BL.BD.AutoOwners
{
    public struct ChannelTime
    {
        public string channel;
        public DateTime time;
        public TimeSpan delta;
        public ChannelTime(string channel, DateTime time, TimeSpan delta) { this.channel = channel; this.time = time; this.delta = delta; }
    }
}

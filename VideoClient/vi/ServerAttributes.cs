/*
 * A mutable settings record for one server host, holding its export path, sync and check flags,
 * and limits.
 */
using Domination.Net;

namespace vi
{
	public class ServerAttributes
	{
		public Host Host;
		public bool Checked;
		public PathString Export;
		public bool AutoSync;
		public ulong Limit;
		public int OverflowBehavior;
		public ulong MemoryLimitRealtime;
		public ulong MemoryLimitPlayer;

		/// <summary>
		/// Only four fields are set here. Limit, OverflowBehavior and both memory limits stay 0
		/// until the caller assigns them.
		/// </summary>
		public ServerAttributes(Host Host, bool Checked, PathString Export, bool AutoSync)
		{
			this.Host = Host;
			this.Checked = Checked;
			this.Export = Export;
			this.AutoSync = AutoSync;
		}
	}
}

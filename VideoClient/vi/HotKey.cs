/*
 * A value that ties a keyboard key and an integer id to a network host.
 */
using System.Windows.Forms;
using Domination.Net;

namespace vi
{
	public struct HotKey
	{
		public NetAddress host;
		public Keys key;
		public int id;

		public HotKey(NetAddress host, Keys key, int id)
		{
			this.host = host;
			this.key = key;
			this.id = id;
		}
	}
}

/*
 * Tracks servers reached through a tunnelling gateway. Uplink strings of name=value pairs are
 * parsed into tunnelled descriptions. OnConnect adds a description and OnDisconnect removes one,
 * each then raising its event. Descriptions are equal by NetAddress and Inn only, which is what
 * lets a freshly parsed description find its stored counterpart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Domination.Net;

namespace vi
{
	#region Описание сервера с включенным фильтром туннелирования

	public class ServerDescription
	{
		public NetAddress NetAddress { get; private set; }
		public String Inn { get; private set; }
		public string Caption { get; set; }
		public int? WebPort { get; private set; }

		public ServerDescription(NetAddress netAddress, String inn, string title = null, int? webport = null)
		{
			NetAddress = netAddress;
			Inn = inn;
			Caption = title ?? string.Empty;
			WebPort = webport;
		}

		public override string ToString()
		{
			return "host = " + NetAddress + ", inn = " + Inn + ", Caption = " + Caption;
		}

		protected bool Equals(ServerDescription other)
		{
			// Caption and WebPort play no part in equality or hashing.
			return Equals(NetAddress, other.NetAddress) && string.Equals(Inn, other.Inn);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			return Equals((ServerDescription)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// The 397 multiplier spreads the address hash before it is XOR-ed with the Inn
				// hash. unchecked lets the product wrap instead of throwing.
				return ((NetAddress != null ? NetAddress.GetHashCode() : 0)*397) ^ (Inn != null ? Inn.GetHashCode() : 0);
			}
		}

		public static bool operator ==(ServerDescription left, ServerDescription right)
		{
			// The static object.Equals handles nulls and then calls the override above.
			return Equals(left, right);
		}

		public static bool operator !=(ServerDescription left, ServerDescription right)
		{
			return !Equals(left, right);
		}
	}

	public class TunneledServerDescription : ServerDescription
	{
		/// <summary>
		/// Hides the base property with the gateway type. The base constructor receives the same
		/// gateway, so base equality compares gateways.
		/// </summary>
		public new GatewayInfo NetAddress { get; private set; }

		public NetAddress ConnectedAddress { get; private set; }

		public TunneledServerDescription(GatewayInfo gatewayInfo, NetAddress connectedAddress = null)
			: base(gatewayInfo, gatewayInfo.Inn)
		{
			NetAddress = gatewayInfo;
			// ConnectedAddress is kept for display in ToString only and does not affect equality.
			ConnectedAddress = connectedAddress;
		}

		public override string ToString()
		{
			var s = base.ToString();
			if (ConnectedAddress != null)
			{
				s += ", ConnectedAddress = " + ConnectedAddress;
			}
			return s;
		}
	}

	public class TunnelsCollection : IEnumerable<ServerDescription>
	{
		#region Ивенты

		public event Action<TunneledServerDescription> Added;
		public event Action<TunneledServerDescription> Removed;

		#endregion

		private readonly List<TunneledServerDescription> tunnels = new List<TunneledServerDescription>();
		private readonly NetAddress netAddress;

		public TunnelsCollection(NetAddress netAddress)
		{
			this.netAddress = netAddress;
		}

		public TunneledServerDescription OnConnect(string s)
		{
			return TemplateAction(s, desc => tunnels.Add(desc), Added);
		}

		public TunneledServerDescription OnDisconnect(string s)
		{
            return TemplateAction(s, desc =>
            {
                // List.Remove finds the entry through Equals, that is, by gateway address and Inn.
                tunnels.Remove(desc);
            }, Removed);
		}

        private TunneledServerDescription TemplateAction(string s, Action<TunneledServerDescription> action, 
                Action<TunneledServerDescription> handler)
        {
            // Parsing runs first. If it throws FormatException, the list is untouched and no event
            // fires.
            var tunneledServerDescription = ParseUplinkInfo(s);
            action(tunneledServerDescription);
            if (handler != null)
            {
                handler(tunneledServerDescription);
            }
            return tunneledServerDescription;
        }

		private TunneledServerDescription ParseUplinkInfo(string s)
		{
			// Matches name=value pairs. A value is either in double quotes, matched lazily up to
			// the next quote, or a run of word characters and dots. For example, `inn=A1
			// caption="North gate"` yields inn "A1" and caption "North gate".
			var pattern = new Regex(@"(?<name>\S+)=(?<quoted>"")?(?(quoted)(?<value>.*?)\k<quoted>|(?<value>[\w.]*))");
			var match = pattern.Match(s);

			String host = null, inn = null;
			var port = -1;
			var caption = string.Empty;

			while (match.Success)
			{
				string paramName = match.Groups["name"].Value;
				string paramValue = match.Groups["value"].Value;
				// Unknown names are ignored, and a repeated name keeps its last value.
				switch (paramName)
				{
					case "host":
						host = paramValue;
						break;
					case "inn":
						inn = paramValue;
						break;
					case "port":
						var m = int.TryParse(paramValue, out port);
		                if (!m)
		                    throw new FormatException("Неверный формат записи номера порта в строке \"" + s + "\"");
						break;
					case "caption":
						caption = paramValue;
						break;
				}
				match = match.NextMatch();
			}

			// host, inn and a non-negative port are all required. The port is used only to build
			// the connected address.
			if (host == null || inn == null || port < 0)
			{
				throw new FormatException("Неполная информация о туннелировании в строке \"" + s + "\"");
			}

			IPAddress ipAddress;

            if (!IPAddress.TryCreateFrom(host, port, out ipAddress))
			{
				throw new FormatException("Неверный формат ip-адреса в строке \"" + host + "\"");
			}
			// Every description shares this collection's netAddress as its gateway and differs by
			// inn.
			return new TunneledServerDescription(new GatewayInfo(netAddress, inn), ipAddress) { Caption = caption };
		}

		public void Clear()
		{
			tunnels.Clear();
		}

		public IEnumerator<ServerDescription> GetEnumerator()
		{
			return tunnels.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	#endregion
}

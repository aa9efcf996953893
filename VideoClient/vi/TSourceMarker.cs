/*
 * Identifies a media or I/O source by host, number and type. It converts that identity to and from
 * a "host [n] type" string and XML attributes. The extended subclass adds a device address, which
 * is appended as " device = addr" in text, stored as an extra XML attribute, and packed into the
 * high bits of the number used for equality and hashing. Both classes sort in descending order,
 * and the helpers build the right class from a packed source number or from an XML element named
 * after its runtime type.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using commonUtils;
using Domination.Net;

namespace vi
{
	public class МаркерИсточника : IComparable, IИзвёрткаСАдресом
	{
		/// <summary>
		/// Groups: everything before " [" is the host, the digits in brackets are the number, and
		/// the word that follows is the type. PatternEx also requires a trailing " device = " and
		/// digits.
		/// </summary>
		private const string Pattern = @"(?<host>.+) \[(?<index>\d+)\] (?<type>\w+)";
		private const string PatternEx = @"(?<host>.+) \[(?<index>\d+)\] (?<type>\w+) device = (?<addr>\d+)";

		public Host Host { get; private set; }
		public int Номер { get; private set; }
		public ТипИсточникаEnum Тип { get; private set; }

		public static МаркерИсточника Empty = new МаркерИсточника(Host.Empty, -1, ТипИсточникаEnum.Unkn);

		public МаркерИсточника(Host host, int номер, ТипИсточникаEnum тип)
		{
			Host = host;
			Номер = номер;
			Тип = тип;
		}

		public bool IsEmpty()
		{
			// A marker is empty if any one part is missing: a negative number, an empty host, or
			// an Unkn type.
			return Номер < 0 || Host.IsEmpty || Тип == ТипИсточникаEnum.Unkn;
		}

		public virtual МаркерИсточника Clone(Host newHost)
		{
			return new МаркерИсточника(newHost, Номер, Тип);
		}

		public virtual int CompareTo(object obj)
		{
			var m = obj as МаркерИсточника;
			if (m == null)
				return -1;
			
			// The argument is compared against this, not the other way round, so sorting puts
			// higher types, hosts and numbers first. A non-marker argument gives -1.
			int r = m.Тип.CompareTo(Тип);
			if (r != 0)
				return r;
			
			r = String.CompareOrdinal(m.Host.ToString(), Host.ToString());
			if (r != 0)
				return r;

			return m.Номер.CompareTo(Номер);
		}

		public static bool operator ==(МаркерИсточника маркер1, МаркерИсточника маркер2)
		{
			if (ReferenceEquals(маркер1, маркер2))
				return true;
			if (((object)маркер1 == null) || ((object)маркер2 == null))
				return false;

			// Numbers are compared through IИзвёрткаСАдресом, so an extended marker contributes
			// Адрес << 16 | Номер. For example, Адрес 2 and Номер 5 give 131077. A plain marker
			// with number 131077 on the same host and type is therefore ==.
			return
					(маркер1.Host == маркер2.Host) &&
					(маркер1 as IИзвёрткаСАдресом).Номер == (маркер2 as IИзвёрткаСАдресом).Номер &&
					(маркер1.Тип == маркер2.Тип);
		}

		public static bool operator !=(МаркерИсточника маркер1, МаркерИсточника маркер2)
		{
			return !(маркер1 == маркер2);
		}

		public override bool Equals(object obj)
		{
			return (this == (obj as МаркерИсточника));
		}

		public override int GetHashCode()
		{
			// The hash uses the same packed number as ==, so markers that are equal also hash
			// equally.
			return Host.GetHashCode() ^ (this as IИзвёрткаСАдресом).Номер.GetHashCode() ^ Тип.GetHashCode();
		}

		public virtual string ToShortString()
		{
			return Тип + " " + Номер.ToString();
		} 

		public override string ToString()
		{
			return Host + " [" + Номер + "] " + Тип.Имя();
		}

		public static bool TryParse(string s, out МаркерИсточника marker)
		{
			marker = Empty;
			// Null or empty text counts as a successful parse to Empty. Text with a type that
			// parses to Unkn also returns true with Empty.
			if (string.IsNullOrEmpty(s)) return true;
			// Only text containing "device" is matched against the extended pattern and produces
			// an РасширенныйМаркерИсточника.
			bool isExtended = s.Contains("device");

			var pattern = new Regex(isExtended ? PatternEx : Pattern);
			var match = pattern.Match(s);
			if (!match.Success)
				return false;

			Host host;
			int номер;
			ТипИсточникаEnum тип;
			if (Host.TryParse(match.Groups["host"].Value, out host) &&
				Int32.TryParse(match.Groups["index"].Value, out номер) &&
				Enum.TryParse(match.Groups["type"].Value, out тип))
			{
				if (тип == ТипИсточникаEnum.Unkn)
					return true;

				if (!isExtended)
				{
					marker = new МаркерИсточника(host, номер, тип);
					return true;
				}

				int адрес;
				if (int.TryParse(match.Groups["addr"].Value, out адрес))
				{
					marker = new РасширенныйМаркерИсточника(host, номер, тип, адрес);
					return true;	
				}
			}
			// Returns false if the pattern does not match or any group fails to parse. marker is
			// still Empty in that case.
			return false;
		}

		public void serialize(XmlNode parent_node, XmlDocument doc)
		{
			// The element is named after the runtime type, for example "vi.МаркерИсточника". The
			// Deserialize helpers pick a class from this name.
			XmlNode node = doc.CreateElement(GetType().ToString());
			parent_node.AppendChild(node);
			_serialize(node, doc);
		}

		protected virtual void _serialize(XmlNode node, XmlDocument doc)
		{
			XmlAttribute attr;
			attr = doc.CreateAttribute("Host");
			attr.Value = Host.ToString();
			node.Attributes.Append(attr);
			attr = doc.CreateAttribute("Тип");
			attr.Value = Тип.Имя();
			node.Attributes.Append(attr);
			attr = doc.CreateAttribute("Номер");
			attr.Value = Номер.ToString();
			node.Attributes.Append(attr);
		}

		protected static МаркерИсточника _deserialize(XmlNode node)
		{
			string host = string.Empty;
			ТипИсточникаEnum тип = ТипИсточникаEnum.Unkn;
			// These are the fallbacks for absent or unparsable attributes. Parse errors are
			// swallowed, so a bad Номер becomes -1 and the result is empty.
			int номер = -1;

			XmlAttribute attr = node.Attributes["Host"];
			if (attr != null)
				host = attr.Value;
			attr = node.Attributes["Тип"];
			if (attr != null)
			{
				try
				{
					тип = (ТипИсточникаEnum)Enum.Parse(typeof(ТипИсточникаEnum), attr.Value);
				}
				catch
				{
				}
			}
			attr = node.Attributes["Номер"];
			if (attr != null)
			{
				try
				{
					номер = Int32.Parse(attr.Value);
				}
				catch
				{
				}
			}
			return new МаркерИсточника(Host.TryParse(host) ?? Host.Empty, номер, тип);
		}

		public static bool IsIODevice(ТипИсточникаEnum type)
		{
			return type == ТипИсточникаEnum.Contact
				|| type == ТипИсточникаEnum.Adam
				|| type == ТипИсточникаEnum.AdamInPins
				|| type == ТипИсточникаEnum.AdamOutPins
				|| type == ТипИсточникаEnum.InPin
				|| type == ТипИсточникаEnum.OutPin
				|| type == ТипИсточникаEnum.Vers
				|| type == ТипИсточникаEnum.ShlafesGroup
				|| type == ТипИсточникаEnum.Shlafe
				|| type == ТипИсточникаEnum.ioDevices;
		}
	}

	public class РасширенныйМаркерИсточника : МаркерИсточника, IИзвёрткаСАдресом
	{
		protected int адрес;

		public int Адрес
		{
			get
			{
				return адрес;
			}
		}

		int IИзвёрткаСАдресом.Номер
		{
			get
			{
				// Packs the device address above the low 16 bits of the number. This is the value
				// that == and GetHashCode see.
				return Адрес << 16 | Номер;
			}
		}

		public РасширенныйМаркерИсточника(Host Host, int Номер, ТипИсточникаEnum Тип, int адрес) :
			base(Host, Номер, Тип)
		{
			this.адрес = адрес;
		}

		protected РасширенныйМаркерИсточника(МаркерИсточника маркер, int адрес)
			: this(маркер.Host, маркер.Номер, маркер.Тип, адрес) {
		}

		public override МаркерИсточника Clone(Host newHost)
		{
			return new РасширенныйМаркерИсточника(newHost, Номер, Тип, Адрес);
		}

		protected override void _serialize(XmlNode node, XmlDocument doc)
		{
			base._serialize(node, doc);
			XmlAttribute attr;
			attr = doc.CreateAttribute("Адрес");
			attr.Value = Адрес.ToString();
			node.Attributes.Append(attr);
		}

		public static МаркерИсточника Deserialize(XmlNode node)
		{
			// The base name is checked first, and it cannot match an extended element, because the
			// "vi." prefix must sit directly before "МаркерИсточника". Any other element name
			// gives null.
			if (node.Name.EndsWith(typeof(vi.МаркерИсточника).ToString()))
			{
				return МаркерИсточника._deserialize(node);
			}
			else if (node.Name.EndsWith(typeof(vi.РасширенныйМаркерИсточника).ToString()))
			{
				return _deserialize(node);
			}
			return null;
		}

		public static МаркерИсточника deserialize(XmlNode parent_node)
		{
			// Returns the marker from the first child whose name matches either class, and null if
			// no child matches.
			foreach (XmlNode i in parent_node.ChildNodes)
			{
				if (i.Name.EndsWith(typeof(vi.МаркерИсточника).ToString()))
				{
					return МаркерИсточника._deserialize(i);
				}
				else if (i.Name.EndsWith(typeof(vi.РасширенныйМаркерИсточника).ToString()))
				{
					return _deserialize(i);
				}
			}
			return null;
		}

		/// <summary>
		/// Hides the base static. Calls from this class therefore read the base attributes and then
		/// Адрес, which defaults to -1 when absent or unparsable.
		/// </summary>
		protected static new РасширенныйМаркерИсточника _deserialize(XmlNode node)
		{
			int адрес = -1;

			XmlAttribute attr = node.Attributes["Адрес"];
			if (attr != null)
			{
				try
				{
					адрес = Int32.Parse(attr.Value);
				}
				catch { }
			}
			return new РасширенныйМаркерИсточника(МаркерИсточника._deserialize(node), адрес);
		}

		public override int CompareTo(object obj)
		{
			var m = obj as РасширенныйМаркерИсточника;
			if (m == null)
				return -1;
			// A plain marker argument gives -1. Ties on type, host and number are broken by
			// address, again in descending order.
			int r = base.CompareTo(m);
			if (r != 0)
				return r;
			return m.Адрес.CompareTo(Адрес);
		}

		public override bool Equals(object obj)
		{
			var m = obj as РасширенныйМаркерИсточника;
			if (m == null)
				return false;

			return base.Equals(obj) && (адрес == m.адрес);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ адрес.GetHashCode();
		}

		public override string ToShortString()
		{
			return base.ToShortString() + " device = " + адрес;
		}

		public override string ToString()
		{
			return base.ToString() + " device = " + адрес;
		}

		public static МаркерИсточника CreateFrom(ТипИсточникаEnum category, Host host, int source)
		{
			// The bits above 16 are the address. For source 0x20005, ext_addr is 2, so the result
			// is an extended marker with number 5 and address 2. A source below 0x10000 gives a
			// plain marker.
			int ext_addr = source >> 16;
			if (ext_addr > 0)
				return new РасширенныйМаркерИсточника(host, source & 0x0ff, category, ext_addr);
			else
				return new МаркерИсточника(host, source, category);
		}
	}

    public static class MarkerHelper
    {
        public static bool IsNullOrEmpty(this МаркерИсточника marker)
        {
            // Null-safe: a null reference counts as empty, just as an IsEmpty marker does.
            return marker == null || marker.IsEmpty();
        }
    }

}

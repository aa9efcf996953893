/*
 * Reads and writes two lists as XML elements under two named sections of the client's project
 * storage: analytics servers as Server elements with Host, Port, User and Password attributes, and
 * sources as Source elements with Host and Index. Each save clears its whole section first and
 * rewrites it, so the stored list matches the last list passed in. Reading takes every child
 * element of a section, whatever its name, and parses numbers with the invariant culture, the same
 * culture used to write them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Domination.Net;
using NetVideo.Analytics.SDK;
using vi;

namespace DominationAnalytics.ServerConnection
{
    /// <summary>
    /// Keeps the plug-in's analytics servers (host, port, user) and the client's cameras chosen as analytics sources
    /// in the client's project file (IXmlStorage), each list in its own section.
    /// </summary>
    public class AnalyticsSourcesSerializer
    {
        private const string ServersSection = "AnalyticsServers";
        private const string SourcesSection = "AnalyticsSources";
        private readonly IXmlStorage storage;

        public AnalyticsSourcesSerializer(IXmlStorage storage)
        {
            this.storage = storage;
        }

        public List<IAnalyticsServerConnectionInfo> DeserializeServers()
        {
            // A missing or non-numeric Port makes int.Parse throw, which fails the whole read
            // instead of skipping that one server.
            return Elements(ServersSection)
                .Select(e => (IAnalyticsServerConnectionInfo)new AnalyticsServerConnectionInfo(e.GetAttribute("Host"),
                    int.Parse(e.GetAttribute("Port"), CultureInfo.InvariantCulture),
                    new ServerUser(e.GetAttribute("User"), e.GetAttribute("Password"))))
                .ToList();
        }

        public IEnumerable<DominationSourceType> DeserializeSources()
        {
            // Entries whose Host comes back null from NetAddress.TryParse are dropped, while a bad
            // Index still throws.
            return Elements(SourcesSection)
                .Select(e => new DominationSourceType { Host = NetAddress.TryParse(e.GetAttribute("Host")), Index = int.Parse(e.GetAttribute("Index"), CultureInfo.InvariantCulture) })
                .Where(s => s.Host != null)
                .ToList();
        }

        public void SerializeServers(IEnumerable<IAnalyticsServerConnectionInfo> servers)
        {
            var section = Clear(ServersSection);
            foreach (var server in servers)
            {
                var e = Add(section, "Server");
                e.SetAttribute("Host", server.Host);
                e.SetAttribute("Port", server.Port.ToString(CultureInfo.InvariantCulture));
                // Null credentials are written as empty User and Password attributes.
                e.SetAttribute("User", server.UserCredentials?.UserName ?? "");
                e.SetAttribute("Password", server.UserCredentials?.UserPassword ?? "");
            }
        }

        public void SerializeSources(IEnumerable<DominationSourceType> sources)
        {
            var section = Clear(SourcesSection);
            foreach (var source in sources)
            {
                var e = Add(section, "Source");
                e.SetAttribute("Host", source.Host.ToString());
                e.SetAttribute("Index", source.Index.ToString(CultureInfo.InvariantCulture));
            }
        }

        private IEnumerable<XmlElement> Elements(string section)
        {
            return storage.GetNode(section).ChildNodes.OfType<XmlElement>();
        }

        private XmlNode Clear(string section)
        {
            var node = storage.GetNode(section);
            // RemoveAll drops the section's own attributes too, not only its children.
            node.RemoveAll();
            return node;
        }

        private static XmlElement Add(XmlNode section, string name)
        {
            // The element is created through the section's owner document so that it can be
            // appended to the section.
            return (XmlElement)section.AppendChild(section.OwnerDocument.CreateElement(name));
        }
    }
}

using System;
using System.Xml;
using packetParser;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The configuration export writes the server's event list as "событие" elements beside the
    /// macros, and the import reads them back (SEvent.serialize / SEvent.deserialize).
    /// </summary>
    public class RuntimeEventListTests
    {
        [Fact]
        public void ExportedServerEventComesBackOnImportAndAForeignElementIsRefused()
        {
            var document = new XmlDocument();
            var события = document.CreateElement("события");
            document.AppendChild(события);
            var ev = new SEvent
            {
                et = EEventType.etContact,
                addr = 3,
                event_arg = -2,
                macros_id = 17,
                eb = EEventBehaviour.ebQueue,
                access = 4,
            };

            ev.serialize(события, document);

            Assert.Equal(1, события.ChildNodes.Count);
            Assert.Equal(ev, SEvent.deserialize(события.FirstChild));
            // the import skips such an entry with the message it carries
            var e = Assert.Throws<Exception>(() => SEvent.deserialize(document.CreateElement("макрос")));
            Assert.Contains("событий", e.Message);
        }
    }
}

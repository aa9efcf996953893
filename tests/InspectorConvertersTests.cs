/*
 * Checks the type converters behind the object inspector's rows: the text a converter shows reads
 * back to the same value, and a "not set" text reads back as null or zero. The converters come
 * from EmailSettings properties found through TypeDescriptor, the analytics event type, quota
 * sizes and Garnelio settings, where the rows shown depend on the string last parsed.
 */
using System.ComponentModel;
using System.Linq;
using Xunit;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Convertors;

namespace Tests
{
    /// <summary>
    /// Rows of the object inspector: what a converter shows is what it reads back, and the
    /// "not set" text gives the value the owner leaves out.
    /// </summary>
    public class InspectorConvertersTests
    {
        [Fact]
        public void EmailSettingsRowsReadBackWhatTheyShow()
        {
            // TypeDescriptor returns the converters declared on EmailSettings' properties, the
            // same ones the property grid would use.
            var rows = TypeDescriptor.GetProperties(new EmailSettings());

            var port = rows["Port"].Converter;
            // A port left unset is shown as "по умолчанию", and empty text reads back as null.
            Assert.Equal("по умолчанию", port.ConvertToString(null));
            Assert.Null(port.ConvertFromString(""));
            Assert.Equal(587, port.ConvertFromString("587"));

            var ssl = rows["EnableSSL"].Converter;
            // The converter offers three standard values; false and null each turn into a text and
            // back unchanged.
            Assert.Equal(3, ssl.GetStandardValues().Count);
            Assert.Equal(false, ssl.ConvertFromString(ssl.ConvertToString(false)));
            Assert.Null(ssl.ConvertFromString(ssl.ConvertToString(null)));

            var codePage = rows["BodyCodePage"].Converter;
            // A code page is shown as its number followed by " - ", and reading that text gives
            // back the number.
            Assert.StartsWith("1251 - ", codePage.ConvertToString(1251));
            Assert.Equal(866, codePage.ConvertFromString(codePage.ConvertToString(866)));
        }

        [Fact]
        public void AnyTemperatureChosenForATemperatureEventReadsBackAsItWasShown()
        {
            var converter = new ВидеоКлиент.utils.Convertors.События.AnalyticsEventTypeConvertor();
            // The text "Любая температура" reads as true, and "Высокая температура" as false.
            Assert.Equal(true, converter.ConvertFrom(null, null, "Любая температура"));
            Assert.Equal(false, converter.ConvertFrom(null, null, "Высокая температура"));
        }

        [Fact]
        public void QuotaIsShownInSizesAndNoQuotaIsZero()
        {
            var quota = new КвотаConverter();
            // A quota of zero is shown as "нет". 5UL << 30 is 5,368,709,120 bytes; it shows as a
            // size and reads back exactly. 256UL << 20 is 268,435,456 bytes, shown as "256 Мбайт".
            Assert.Equal("нет", quota.ConvertToString(0UL));
            Assert.Equal(0UL, quota.ConvertFromString("нет"));
            Assert.Equal(5UL << 30, quota.ConvertFromString(quota.ConvertToString(5UL << 30)));
            Assert.Equal("256 Мбайт", new КвотаПамятиConverter().ConvertToString(256UL << 20));
        }

        [Fact]
        public void GarnelioSettingsShowOnlyTheRowTheirCodecUses()
        {
            var settings = new НастройкиGarnelio();
            var converter = TypeDescriptor.GetConverter(settings);
            // The context carries the settings object as its instance and has no property
            // descriptor.
            var context = new ListViewEx.TypeDescriptorContext(settings, (PropertyDescriptor)null, null);

            // When the third field is the plain "10", the Скорость row is shown and GovLength is
            // not; with "H30" it is the other way round.
            settings.Parse("HALF&15&10");
            var rows = converter.GetProperties(context, settings, null).Cast<PropertyDescriptor>().Select(p => p.Name).ToList();
            Assert.Contains(НастройкиGarnelio.Скорость_PropertyName, rows);
            Assert.DoesNotContain(НастройкиGarnelio.GovLength_PropertyName, rows);

            settings.Parse("HALF&15&H30");
            rows = converter.GetProperties(context, settings, null).Cast<PropertyDescriptor>().Select(p => p.Name).ToList();
            Assert.Contains(НастройкиGarnelio.GovLength_PropertyName, rows);
            Assert.DoesNotContain(НастройкиGarnelio.Скорость_PropertyName, rows);
        }

        [Fact]
        public void GarnelioSettingsParsedAgainTakeTheCodecOfTheNewString()
        {
            var settings = new НастройкиGarnelio();
            settings.Parse("HALF&15&H30");
            // Parsing again replaces the earlier "H30" result: the stream becomes MJPEG and
            // Скорость is 10.
            settings.Parse("FULL&11&10");
            Assert.Equal(vi.IPCameraStreamType.MJPEG, settings.StreamType);
            Assert.Equal(10, settings.Скорость);
        }
    }
}

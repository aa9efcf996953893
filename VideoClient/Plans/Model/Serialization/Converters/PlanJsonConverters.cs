/*
 * Newtonsoft.Json converters that save plan properties in a compact form: a BitmapImage as PNG
 * bytes (written as a base64 string), a rotation as its angle in degrees, and a MahApps accent as
 * its name. Each ReadJson rebuilds the WPF or MahApps object from that value. For the image and
 * the rotation, a JSON null reads back as null.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MahApps.Metro;
using Newtonsoft.Json;

namespace Plans.Model.Serialization.Converters
{
    /// <summary>
    /// Stores a plan image as its encoded bytes (base64 in JSON, PNG when the source has none).
    /// </summary>
    public class BitmapImageByteArrayConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BitmapImage);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var image = value as BitmapImage;
            if (image == null)
            {
                writer.WriteNull();
                return;
            }
            // Every image is re-encoded to PNG whatever format it was loaded from, so the stored
            // bytes are always PNG.
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                // Json.NET writes a byte array as a base64 string, which ReadJson decodes again.
                writer.WriteValue(stream.ToArray());
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var bytes = Convert.FromBase64String((string)reader.Value);
            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole stream during EndInit, so the image no longer needs the
            // stream afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(bytes);
            image.EndInit();
            // Freezing makes the image read-only, so threads other than the one that read it can
            // use it.
            image.Freeze();
            return image;
        }
    }

    /// <summary>
    /// Stores an element's rotation as its angle in degrees.
    /// </summary>
    public class RotateTransformConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Transform).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // CanConvert accepts any Transform, but only a RotateTransform keeps a value; any
            // other transform is written as null and reads back as null.
            var rotate = value as RotateTransform;
            if (rotate == null)
                writer.WriteNull();
            else
                writer.WriteValue(rotate.Angle);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            return new RotateTransform(Convert.ToDouble(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Stores an element's colour by its accent name.
    /// </summary>
    public class ElementColorConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Accent);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((value as Accent)?.Name);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var name = reader.Value as string;
            // An unknown or missing name keeps existingValue instead of replacing it with null.
            return ThemeManager.Accents.FirstOrDefault(a => a.Name == name) ?? existingValue;
        }
    }
}

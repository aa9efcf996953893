namespace ВидеоКлиент.Imp.Onvif
{
    /// <summary>
    /// A stream address of one media profile; the settings view lists it by Name.
    /// </summary>
    public class StreamUriDescriptor
    {
        public string Name { get; }

        public string Uri { get; }

        public VideoEncoding VideoEncoding { get; }

        public StreamUriDescriptor(string name, string uri, VideoEncoding videoEncoding)
        {
            Name = name;
            Uri = uri;
            VideoEncoding = videoEncoding;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

/*
 * Contract for ONVIF media data. The Fill and Update methods load profiles, video sources,
 * encoders and analytics configurations, the token getters pick profiles from them, and stream
 * URIs are held in StreamsUris or fetched through TryGetStreamsUrisAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ВидеоКлиент.Imp.Onvif
{
    public interface IOnvifMediaManager
    {
        Task FillProfilesAsync();
        string GetFirstProfileToken();
        string GetPTZProfileToken();
        IEnumerable<StreamUriDescriptor> StreamsUris { get; }
        Task<IEnumerable<StreamUriDescriptor>> TryGetStreamsUrisAsync();
        string VideoSourceToken { get; set; }
        Task FillVideoSourcesAsync();
        Task FillVideoEncodersAsync();
        bool AnalyticsSupported { get; }
        string VideoAnalyticsToken { get; }
        Task FillVideoAnalyticsConfigurations();
        bool Ready { get; set; }
        Task UpdateProfilesAsync();
        Task AutotuneVideoEncoderConfigurations();
    }
}

/*
 * Wraps an ONVIF Media service client for one camera. The Fill methods query the device and cache
 * its profiles, encoder configurations with their options, video sources and analytics
 * configurations on this object; the other members read that cache or push it back to the device.
 * Profiles must be filled before stream URIs, profile updates, the first-profile token or Ready
 * give results, and encoders must be filled before autotuning or
 * SetVideoEncoderConfigurationsAsync send anything. The Fill methods catch every exception and
 * leave the cache as it was, so a failed query shows up only as empty lists or null tokens.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Onvif.OnvifInterfaces;
using Onvif.Services;
using ВидеоКлиент.Imp.Onvif;

namespace Onvif.Imp
{
    public class OnvifMediaManager : IOnvifMediaManager
    {
        private readonly string _xAddr;
        /// <summary>
        /// Built once in the constructor; every device request in this class goes through this
        /// client.
        /// </summary>
        private readonly Media _media;

        /// <summary>
        /// Null until FillVideoSourcesAsync gets a response or VideoSourceToken is assigned.
        /// </summary>
        public VideoSource[] VideoSources { get; private set; }
        public VideoAnalyticsConfiguration[] VideoAnalyticsConfigurations { get; set; }

        #region Profiles

        /// <summary>
        /// Starts empty and only grows: FillProfilesAsync appends, so calling it twice adds the
        /// same profiles again.
        /// </summary>
        public List<Profile> Profiles { get; set; }

        /// <summary>
        /// Sends each cached encoder's configuration with ForcePersistence false, one request at a
        /// time. There is no catch here, so the first failing request ends the loop and its
        /// exception reaches the caller.
        /// </summary>
        public async Task SetVideoEncoderConfigurationsAsync()
        {
            foreach (var videoEncoder in VideoEncoders)
            {
                var setVideoEncoderConfigurationRequest = new SetVideoEncoderConfigurationRequest
                {
                    ForcePersistence = false,
                    Configuration = videoEncoder.VideoEncoderConfiguration
                };
                await _media.SetVideoEncoderConfigurationAsync(setVideoEncoderConfigurationRequest)
                    .ConfigureAwait(false);
            }
        }

        #endregion

        #region VideoEncoders

        /// <summary>
        /// Holds one entry per configuration whose options the device returned, in device order,
        /// kept in step with VideoEncoderConfigurations.
        /// </summary>
        public List<IVideoEncoder> VideoEncoders { get; }
        public List<VideoEncoderConfiguration> VideoEncoderConfigurations { get; }

        #endregion

        /// <summary>
        /// Only the xAddr is kept; the Uri, Account and the two delegates from camInteraction are
        /// handed to the proxy and not stored here.
        /// </summary>
        public OnvifMediaManager(OnvifServerCameraInteractionManager camInteraction, string xAddr)
        {
            _media = Proxy<Media>.Create(
                 camInteraction.Uri, camInteraction.Account, xAddr,
                camInteraction.GetCameraDateTime, camInteraction.PostRequest);
                
            _xAddr = xAddr;
            VideoEncoders = new List<IVideoEncoder>();
            VideoEncoderConfigurations = new List<VideoEncoderConfiguration>();
            Profiles = new List<Profile>();
        }

        public async Task FillProfilesAsync()
        {
            // Stays null if the request throws, which skips the copy below and leaves Profiles
            // unchanged.
            GetProfilesResponse response = null;
            try
            {
                var request = new GetProfilesRequest();
                response = await _media
                    .GetProfilesAsync(request)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {

            }
            if (response != null)
            {
                foreach (var profile in response.Profiles)
                {
                    Profiles.Add(profile);
                }
            }
        }

        /// <summary>
        /// Two stages: list all encoder configurations, then ask for the options of each by its
        /// token. A configuration is kept only when its options came back.
        /// </summary>
        public async Task FillVideoEncodersAsync()
        {
            GetVideoEncoderConfigurationsResponse configs = null;
            try
            {
                var getDeviceInformation = new GetVideoEncoderConfigurationsRequest();
                configs = await _media
                    .GetVideoEncoderConfigurationsAsync(getDeviceInformation)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {

            }
            if (configs != null)
            {
                var configurations = configs.Configurations;
                foreach(var config in configurations)
                {
                    // The options request is per configuration, so N configurations cost N extra
                    // round trips, made one after another.
                    var getConfigRequest = new GetVideoEncoderConfigurationOptionsRequest { ConfigurationToken = config.token };
                    GetVideoEncoderConfigurationOptionsResponse configOptions = null;
                    try
                    {
                        configOptions = await _media
                            .GetVideoEncoderConfigurationOptionsAsync(getConfigRequest)
                            .ConfigureAwait(continueOnCapturedContext: false);
                    }
                    catch (Exception ex)
                    {

                    }
                    // A failed or empty options reply drops just this configuration; the loop goes
                    // on with the next one.
                    if (configOptions?.Options != null)
                    {
                        VideoEncoders.Add(new VideoEncoder
                        {
                            VideoEncoderConfiguration = config,
                            VideoEncoderConfigurationOptions = configOptions.Options
                        });

                        // Added right after the encoder so index i of both lists refers to the
                        // same configuration.
                        VideoEncoderConfigurations.Add(config);
                        configOptions = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null both when Profiles is null and when it is empty; otherwise the token of the
        /// first profile in the order the device listed them.
        /// </summary>
        public string GetFirstProfileToken()
        {
            if (Profiles == null)
            {
                return null;
            }
            var firstP = Profiles.FirstOrDefault();
            if(firstP == null)
            {
                return null;
            }
            return firstP.token;

        }

        /// <summary>
        /// Returns null without a request for a null token, and null when the request throws.
        /// </summary>
        private async Task<string> GetStreamURIAsync(string profileToken)
        {
            if(profileToken == null)
            {
                return null;
            }

            // Asks for an RTSP transport with RTP unicast, so the returned URI is for that kind of
            // session.
            var transport = new Onvif.Services.Transport();
            transport.Protocol = TransportProtocol.RTSP;

            var streamSetup = new StreamSetup()
            {
                Stream = StreamType.RTPUnicast,
                Transport = transport
            };
            var request = new GetStreamUriRequest
            {
                ProfileToken = profileToken,
                StreamSetup = streamSetup
            };

            GetStreamUriResponse response = null;
            try
            {
                response = await _media
                    .GetStreamUriAsync(request)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {
                
            }
            return response?.MediaUri.Uri;
        }

        public async Task<IEnumerable<StreamUriDescriptor>> TryGetStreamsUrisAsync()
        {
            // With no profiles this returns early and leaves StreamsUris as it was.
            var hasProfiles = Profiles.Any();
            if (!hasProfiles)
                return Enumerable.Empty<StreamUriDescriptor>();

            var result = new ConcurrentDictionary<Profile, string>();

            // Profiles without an encoder configuration or resolution are left out, because the
            // ordering below reads Resolution.Width. The query is lazy; the tasks start only when
            // WhenAll enumerates it.
            var tasks = from p in Profiles
                where p.VideoEncoderConfiguration?.Resolution != null
                select Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        // GetStreamURIAsync swallows request errors and returns null, so a failed
                        // profile is still added here with a null URI.
                        string uri = await GetStreamURIAsync(p.token);
                        result.TryAdd(p, uri);
                    }
                    catch (Exception ex)
                    {

                    }
                }).Unwrap();
            
            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {

            }

            // Sorted widest first: profiles with widths 1280 and 1920 come out as the 1920 one,
            // then the 1280 one. The result also replaces the cached StreamsUris.
            StreamsUris = (from item in result
                orderby item.Key.VideoEncoderConfiguration.Resolution.Width descending
                select new StreamUriDescriptor(item.Key.Name, item.Value, item.Key.VideoEncoderConfiguration.Encoding)).ToArray();

            return StreamsUris;
        }

        public async Task FillVideoSourcesAsync()
        {
            GetVideoSourcesResponse response = null;
            try
            {
                var request = new GetVideoSourcesRequest();
                response = await _media
                    .GetVideoSourcesAsync(request)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {

            }
            // On failure the previous VideoSources stay in place.
            if (response != null)
                VideoSources = response.VideoSources;
        }

        /// <summary>
        /// Reads the token of the first cached video source; null when none are cached or the first
        /// element is null.
        /// </summary>
        public string VideoSourceToken
        {
            get
            {
                if (VideoSources == null)
                {
                    return null;
                }
                if (!VideoSources.Any())
                {
                    return null;
                }
                var firstVideoSource = VideoSources.FirstOrDefault();
                if(firstVideoSource == null)
                {
                    return null;
                }
                return firstVideoSource.token;
            }

            set
            {
                // Replaces the whole array with one source carrying only this token, which lets
                // Ready pass without FillVideoSourcesAsync.
                VideoSources = new[] { new VideoSource { token = value } };
            }
        }

        /// <summary>
        /// Empty until TryGetStreamsUrisAsync finds at least one profile.
        /// </summary>
        public IEnumerable<StreamUriDescriptor> StreamsUris { get; private set; } = Enumerable.Empty<StreamUriDescriptor>();

        public async Task FillVideoAnalyticsConfigurations()
        {
            GetVideoAnalyticsConfigurationsResponse response = null;
            try
            {
                var request = new GetVideoAnalyticsConfigurationsRequest();
                response = await _media.GetVideoAnalyticsConfigurationsAsync(request)
                     .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {

            }
            // On failure the previous configurations stay in place.
            if (response != null)
                VideoAnalyticsConfigurations = response.Configurations;
        }

        /// <summary>
        /// Token of the first analytics configuration, or null when none are cached.
        /// </summary>
        public string VideoAnalyticsToken
        {
            get
            {
                if (VideoAnalyticsConfigurations == null)
                {
                    return null;
                }
                if (!VideoAnalyticsConfigurations.Any())
                {
                    return null;
                }
                var firstVideoAnalyticsConfigurations = VideoAnalyticsConfigurations.First();
                return firstVideoAnalyticsConfigurations.token;
            }
        }

        /// <summary>
        /// True only after a successful fill returned at least one analytics configuration.
        /// </summary>
        public bool AnalyticsSupported
        {
            get
            {
                if (VideoAnalyticsConfigurations == null)
                {
                    return false;
                }
                return VideoAnalyticsConfigurations.Any();
            }
        }

        /// <summary>
        /// No catch: errors from the device reach the caller through the returned task.
        /// </summary>
        public Task SetVideoAnalyticsConfigurationAsync(VideoAnalyticsConfiguration videoAnalyticsConfiguration)
        {
            var setVideoAnalyticsConfigurationRequest = new SetVideoAnalyticsConfigurationRequest(videoAnalyticsConfiguration, true);
            return _media.SetVideoAnalyticsConfigurationAsync(setVideoAnalyticsConfigurationRequest);
        }

        public Task SetVideoEncoderConfigurationAsync(VideoEncoderConfiguration videoEncoderConfiguration)
        {
            var setVideoEncoderConfigurationRequest = new SetVideoEncoderConfigurationRequest(videoEncoderConfiguration, true);
            return _media.SetVideoEncoderConfigurationAsync(setVideoEncoderConfigurationRequest);
        }
        /// <summary>
        /// Makes the device's profile bindings match the cached Profile objects: for each of the
        /// encoder, PTZ and analytics slots, a null configuration is removed from the profile and a
        /// present one is added by its token.
        /// </summary>
        public async Task UpdateProfilesAsync()
        {
            foreach (var profile in Profiles)
            {
                // Each slot has its own try block, so a failure binding the encoder does not stop
                // the PTZ and analytics updates for the same profile.
                try
                {
                    if (profile.VideoEncoderConfiguration == null)
                    {
                        var removeConfigRequest = new RemoveVideoEncoderConfigurationRequest(profile.token);
                        await _media.RemoveVideoEncoderConfigurationAsync(removeConfigRequest)
                           .ConfigureAwait(continueOnCapturedContext: false);

                    }
                    else
                    {
                        var addConfigRequest = new AddVideoEncoderConfigurationRequest(profile.token, profile.VideoEncoderConfiguration.token);
                        await _media.AddVideoEncoderConfigurationAsync(addConfigRequest)
                           .ConfigureAwait(continueOnCapturedContext: false);

                    }
                }
                catch (Exception ex)
                {

                }

                try
                {
                    if (profile.PTZConfiguration == null)
                    {
                        await _media.RemovePTZConfigurationAsync(new RemovePTZConfigurationRequest(profile.token))
                            .ConfigureAwait(false);
                    }
                    else
                    {
                        await _media.AddPTZConfigurationAsync(new AddPTZConfigurationRequest(profile.token, profile.PTZConfiguration.token))
                            .ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {

                }
                try
                {
                    if (profile.VideoAnalyticsConfiguration == null)
                    {
                        await _media.RemoveVideoAnalyticsConfigurationAsync(new RemoveVideoAnalyticsConfigurationRequest(profile.token))
                            .ConfigureAwait(false);
                    }
                    else
                    {
                        await _media.AddVideoAnalyticsConfigurationAsync(new AddVideoAnalyticsConfigurationRequest(profile.token, profile.VideoAnalyticsConfiguration.token))
                            .ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {

                }

            }
        }

        /// <summary>
        /// Tunes the widest H.264 encoder, and then the next widest if there is one, and sends each
        /// with ForcePersistence true. The first gets quality 75 and the second 50; with no H.264
        /// encoder nothing is sent.
        /// </summary>
        public async Task AutotuneVideoEncoderConfigurations()
        {
            var firstEncoder = GetFirstH264VideoEncoder();
            if(firstEncoder != null)
            {
                firstEncoder.SetMaxResolution();
                firstEncoder.SetGoodBitrate();
                firstEncoder.SetMaxFrameRate();
                firstEncoder.SetQuality(75);
                firstEncoder.SetGOPTo1Second();

                var setVideoEncoderConfigurationRequest = new SetVideoEncoderConfigurationRequest
                {
                    ForcePersistence = true,
                    Configuration = firstEncoder.VideoEncoderConfiguration
                };
                // An exception here ends the method before the second encoder is touched.
                await _media.SetVideoEncoderConfigurationAsync(setVideoEncoderConfigurationRequest)
                            .ConfigureAwait(false);

                var secondEncoder = GetSecondH264VideoEncoder();
                if (secondEncoder != null)
                {
                    secondEncoder.SetSecondThreadLikeResolution();
                    secondEncoder.SetGoodBitrate();
                    secondEncoder.SetMaxFrameRate();
                    secondEncoder.SetQuality(50);
                    secondEncoder.SetGOPTo1Second();

                    setVideoEncoderConfigurationRequest = new SetVideoEncoderConfigurationRequest
                    {
                        ForcePersistence = true,
                        Configuration = secondEncoder.VideoEncoderConfiguration
                    };

                    await _media.SetVideoEncoderConfigurationAsync(setVideoEncoderConfigurationRequest)
                        .ConfigureAwait(false);
                }

            }
        }

        /// <summary>
        /// Encoders are ranked by the largest width in their H.264 options. With maxima 1920 and
        /// 640 this returns the 1920 one. Each H.264 encoder needs H264 options with at least one
        /// resolution for Max to work.
        /// </summary>
        public IVideoEncoder GetFirstH264VideoEncoder()
        {
            if (!GetH264VideoEncoders().Any())
                return null;
            
            var firstEncoder = GetH264VideoEncoders()
                .OrderByDescending(vec => vec.VideoEncoderConfigurationOptions.H264.ResolutionsAvailable.Max(res => res.Width))
                .FirstOrDefault();
            
            return firstEncoder;
        }

        /// <summary>
        /// Same ranking as GetFirstH264VideoEncoder with the first skipped; with maxima 1920 and
        /// 640 this returns the 640 one, and null when fewer than two H.264 encoders exist.
        /// </summary>
        public IVideoEncoder GetSecondH264VideoEncoder()
        {
            if (GetH264VideoEncoders().Count() < 2)
                return null;
            
            var firstEncoder = GetH264VideoEncoders()
                .OrderByDescending(vec => vec.VideoEncoderConfigurationOptions.H264.ResolutionsAvailable.Max(res => res.Width))
                .Skip(1)
                .FirstOrDefault();
            
            return firstEncoder;
        }

        /// <summary>
        /// Lazy filter over VideoEncoders, re-evaluated on every enumeration, so it reflects the
        /// current list.
        /// </summary>
        public IEnumerable<IVideoEncoder> GetH264VideoEncoders()
        {
            return VideoEncoders.Where(vec => vec.VideoEncoderConfiguration.Encoding == VideoEncoding.H264);
        }

        #region IOnvifMediaManager realization

        /// <summary>
        /// The PTZ token is the first profile's token, null when no profiles are cached.
        /// </summary>
        public string GetPTZProfileToken()
        {
            return GetFirstProfileToken();
        }

        #endregion
        /// <summary>
        /// True only when the service address is non-empty, a video source token is available and
        /// at least one profile is cached.
        /// </summary>
        public bool Ready
        {
            get
            {
                if (string.IsNullOrEmpty(_xAddr))
                {
                    return false;
                }
                if (VideoSourceToken == null)
                {
                    return false;
                }
                if (!Profiles.Any())
                {
                    return false;
                }
                return true;
            }

            set { }
        }

        public VideoEncoderConfigurationOptions VideoEncoderConfigurationOptions { get; set; }
    }
}

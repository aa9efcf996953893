/*
 * Controls pan, tilt, zoom and presets for one ONVIF media profile by building PTZ service
 * requests and sending them through a proxy created in the constructor. FillPTZNodesAsync loads
 * the node capabilities into PTZNodes, and the move methods scale percentage inputs by the range
 * maxima of the first node, so nodes must be loaded before any move. ExecuteAsync turns a
 * PTZCommand into a continuous move or a stop and swallows every failure. Presets are cached by
 * the first GetPresetsAsync call, and the add, override and remove calls then keep that cache in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Domination;
using Domination.PTZ;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;

namespace Onvif.Imp
{
    public class OnvifPTZManager:IOnvifPTZManager
    {
        /// <summary>
        /// Built once in the constructor; every camera call in this class goes through it.
        /// </summary>
        private Onvif.Services.PTZ ptzProxy;
        private readonly string _profileToken;
        private readonly PTZVelocitySettings _ptzVelocitySettings;
        /// <summary>
        /// Stays null until GetPresetsAsync loads it; while null, the ?. calls in the preset
        /// methods leave it null rather than starting a partial list.
        /// </summary>
        private List<OnvifPTZPreset> presetsCache;

        /// <summary>
        /// True only when the first node exposes the continuous zoom and pan/tilt velocity spaces
        /// and the ranges that ContinuousMoveAsync reads; false while PTZNodes is not yet loaded.
        /// </summary>
        public bool ReadyToExecutePTZCommand
        {
            get
            {
                if (Node == null) return false;
                if (Node.SupportedPTZSpaces == null) return false;

                if (Node.SupportedPTZSpaces.ContinuousZoomVelocitySpace == null) return false;
                if (Node.SupportedPTZSpaces.ContinuousZoomVelocitySpace.First() == null) return false;

                if (Node.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace == null) return false;
                if (Node.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.First() == null) return false;
                if (Node.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.First().XRange == null) return false;
                if (Node.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.First().YRange == null) return false;
                if (Node.SupportedPTZSpaces.ContinuousZoomVelocitySpace.First().XRange == null) return false;
                return true;
            }
        }

        public Onvif.Services.PTZNode[] PTZNodes { get; set; }

        /// <summary>
        /// Only the first node is ever used; null when PTZNodes has not been loaded.
        /// </summary>
        private Onvif.Services.PTZNode Node
        {
            get
            {
                if (PTZNodes == null) return null;

                return PTZNodes.FirstOrDefault();
            }
        }
        
        /// <summary>
        /// The proxy takes the camera's URI, account, clock source and request-posting delegate
        /// from camInteraction; xAddr is the PTZ service address.
        /// </summary>
        public OnvifPTZManager(string profileToken, 
                                OnvifServerCameraInteractionManager camInteraction, 
                                string xAddr, 
                                PTZVelocitySettings ptzVelocitySettings, ВидеоКлиент.Imp.IServerOnvifPacketsInteractionManager onvifPacketSender)
        {
            _ptzVelocitySettings = ptzVelocitySettings;
            _profileToken = profileToken;
            ptzProxy = Proxy<Onvif.Services.PTZ>.Create(camInteraction.Uri, camInteraction.Account, xAddr, camInteraction.GetCameraDateTime, camInteraction.PostRequest);
        }

        /// <summary>
        /// Moves one unit step in the direction given by panTiltVector (see GetXYFromVector); an
        /// axis whose relative space the node lacks is sent as a newly constructed vector with
        /// nothing set.
        /// </summary>
        public System.Threading.Tasks.Task RelativeMoveAsync(int panTiltVector, double panTiltVelocity, double zoomVelocityPerCent)
        {

            Onvif.Services.Vector2D panTilt = new Onvif.Services.Vector2D();
            
            if (Node.SupportedPTZSpaces.RelativePanTiltTranslationSpace != null)
            {
                float x, y;
                GetXYFromVector(panTiltVector, out x, out y);
                panTilt.x = x;
                panTilt.y = y;
            }

            Onvif.Services.Vector1D zoom = new Onvif.Services.Vector1D();

            if (Node.SupportedPTZSpaces.RelativeZoomTranslationSpace != null)
            {
                // Relative zoom step is a percentage of the range maximum, as with continuous
                // moves. Node must already be filled or this throws.
                zoom.x = (float)(zoomVelocityPerCent*Node.SupportedPTZSpaces.RelativeZoomTranslationSpace.First().XRange.Max/100);
            }

            var translation = new Onvif.Services.PTZVector
            {
                PanTilt = panTilt,
                Zoom = zoom
            };

            var request = new Onvif.Services.RelativeMoveRequest
            {
                ProfileToken = _profileToken,
                Translation = translation
            };

            // Speed is attached only when the node advertises a pan/tilt speed space; both axes
            // get the same value from its XRange maximum, e.g. panTiltVelocity 50 with a maximum
            // of 1 gives 0.5 for x and y.
            if (Node.SupportedPTZSpaces.PanTiltSpeedSpace != null && Node.SupportedPTZSpaces.PanTiltSpeedSpace.Any())
            {
                var speedMax = Node.SupportedPTZSpaces.PanTiltSpeedSpace.First().XRange.Max;
                request.Speed = new Onvif.Services.PTZSpeed
                {
                    PanTilt = new Onvif.Services.Vector2D { x = (float)(panTiltVelocity * speedMax / 100), y = (float)(panTiltVelocity * speedMax / 100) }
                };
            }

            return ptzProxy.RelativeMoveAsync(request);
        }

        /// <summary>
        /// Works in one of two modes: with only a pan/tilt percentage, the direction code picks the
        /// pan/tilt signs; with a nonzero zoom percentage, x and y stay 0, so any pan/tilt is
        /// dropped, and the code only sets the zoom sign.
        /// </summary>
        private System.Threading.Tasks.Task ContinuousMoveAsync(int vectorPanTilt, double panTiltSpeedPerCent, float zoomSpeedPerCent)
        {
            bool d = false;
            float x = 0, y = 0;
            if (panTiltSpeedPerCent != 0 && zoomSpeedPerCent == 0)
            {
                GetXYFromVector(vectorPanTilt, out x, out y);
            }
            else if (zoomSpeedPerCent != 0)
            {
                // Direction 1 keeps the zoom velocity positive; every other code makes it
                // negative.
                d = vectorPanTilt == 1;
            }
            
            var speed = new Onvif.Services.PTZSpeed();
            
            // If the zoom space or its range is missing, the exception is swallowed and Zoom stays
            // unset, so the request carries pan/tilt only.
            try
            {
                var space = Node.SupportedPTZSpaces.ContinuousZoomVelocitySpace.First();
                // E.g. zoomSpeedPerCent 40 with XRange.Max 1 gives 0.4, then -0.4 unless direction
                // was 1.
                speed.Zoom = new Onvif.Services.Vector1D { x = zoomSpeedPerCent * space.XRange.Max / 100 };
                if (!d) speed.Zoom.x = -1 * speed.Zoom.x;
            }
            catch{}

            try
            {
                var space = Node.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.First();
                // E.g. direction 3 gives x=1, y=-1; with 50 percent and both maxima 1 the velocity
                // is (0.5, -0.5).
                speed.PanTilt = new Onvif.Services.Vector2D { x = (float)(x * panTiltSpeedPerCent * space.XRange.Max / 100), y = (float)(y * panTiltSpeedPerCent * space.YRange.Max / 100) };
            }
            catch{}

            var request = new Onvif.Services.ContinuousMoveRequest
            {
                ProfileToken = _profileToken,
                Velocity = speed
            };

            return ptzProxy.ContinuousMoveAsync(request);
        }

        /// <summary>
        /// Each flag selects whether that axis is stopped, so a pan/tilt stop leaves a running zoom
        /// alone.
        /// </summary>
        public System.Threading.Tasks.Task StopAsync(bool stopPanTilt, bool stopZoom)
        {
            var request = new Onvif.Services.StopRequest1
            {
                PanTilt = stopPanTilt,
                Zoom = stopZoom,
                ProfileToken = _profileToken
            };
            return ptzProxy.StopAsync(request);
        }

        /// <summary>
        /// Failures are swallowed, and PTZNodes then keeps its earlier value (null on first use),
        /// which makes ReadyToExecutePTZCommand false.
        /// </summary>
        public async Task FillPTZNodesAsync()
        {
            try
            {
                var response = await ptzProxy.GetNodesAsync(new Onvif.Services.GetNodesRequest()).ConfigureAwait(false);
                PTZNodes = response.PTZNode;
            }
            catch
            {
            }
        }

        public Task GoToPresetAsync(string presetToken)
        {
            var request = new Onvif.Services.GotoPresetRequest
            {
                ProfileToken = _profileToken,
                PresetToken = presetToken
            };

            return ptzProxy.GotoPresetAsync(request);
        }

        public Task GoToHomePositionAsync()
        {
            var request = new Onvif.Services.GotoHomePositionRequest
            {
                ProfileToken = _profileToken,
            };

            return ptzProxy.GotoHomePositionAsync(request);
        }

        public Task SetHomePositionAsync()
        {
            return ptzProxy.SetHomePositionAsync(new Onvif.Services.SetHomePositionRequest(_profileToken));
        }

        public async Task RemovePresetAsync(string presetToken)
        {
            var request = new Onvif.Services.RemovePresetRequest
            {
                ProfileToken = _profileToken,
                PresetToken = presetToken
            };

            await ptzProxy.RemovePresetAsync(request).ConfigureAwait(false);
            // Runs only after the camera call succeeds, so a failed removal leaves the cache
            // unchanged.
            presetsCache?.RemoveAll(preset => preset.token == presetToken);
        }

        public async Task<string> AddPresetAsync(string name)
        {
            var request = new Onvif.Services.SetPresetRequest
                {
                    ProfileToken = _profileToken,
                    PresetName = name
                };

            var result = await ptzProxy.SetPresetAsync(request).ConfigureAwait(false);
            // The cached entry uses the token the camera returns, not one chosen here.
            presetsCache?.Add(new OnvifPTZPreset(name, result.PresetToken));
            return result.PresetToken;
        }

        public async Task<string> OverridePresetAsync(string presetToken, string name)
        {
            var request = new Onvif.Services.SetPresetRequest
            {
                ProfileToken = _profileToken,
                PresetToken = presetToken,
                PresetName = name
            };

            var result = await ptzProxy.SetPresetAsync(request).ConfigureAwait(false);
            // The old entry is dropped and re-added under the returned token, which may differ
            // from the one passed in.
            presetsCache?.RemoveAll(item => item.token == presetToken);
            presetsCache?.Add(new OnvifPTZPreset(name, result.PresetToken));
            return result.PresetToken;
        }

        public async Task<ICollection<OnvifPTZPreset>> GetPresetsAsync(bool useCache, System.Threading.CancellationToken cancellationToken)
        {
            // Returns the cached list itself, so callers holding it see later add, override and
            // remove changes; useCache false always reloads and replaces it.
            if (useCache && presetsCache != null) return presetsCache;
            var request = new Onvif.Services.GetPresetsRequest1 { ProfileToken = _profileToken };
            var result = (await ptzProxy.GetPresetsAsync(request).ConfigureAwait(false));
            presetsCache = result.Preset.Select(preset => new OnvifPTZPreset(preset.Name, preset.token)).ToList();
            return presetsCache;
        }

        /// <summary>
        /// Only Pantilt and Zoom are acted on; every other command is ignored and every exception
        /// is swallowed.
        /// </summary>
        public async Task ExecuteAsync(PTZCommand cmd)
        {
            try
            {
                switch (cmd.Command)
                {
                    
                    case PTZCommands.Pantilt:
                        // Speed 0 stops pan/tilt only; a negative speed sends nothing.
                        if (cmd.Speed == 0)
                        {
                            await StopAsync(true, false);
                        }
                        else if (cmd.Speed>0)
                        {
                            // The command speed is scaled by the configured percentage, e.g. Speed
                            // 80 with PTZPanTiltVelocity 50 gives 40 percent of the range maximum.
                            await ContinuousMoveAsync((int) cmd.Direction,
                                cmd.Speed*(_ptzVelocitySettings.PTZPanTiltVelocity/100.0), 0);
                        }
                        break;
                    case PTZCommands.Zoom:
                        // Unlike pan/tilt, any nonzero speed, negative included, starts a zoom
                        // move.
                        if (cmd.Speed == 0)
                        {
                            await StopAsync(false, true);
                        }
                        else
                        {
                        await ContinuousMoveAsync((int)cmd.Direction, 0, (float)(cmd.Speed * (_ptzVelocitySettings.PTZZoomVelocity / 100.0)));
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                
            }
        }
        

        /// <summary>
        /// Codes 1-9 form a 3x3 grid: x is -1, 0 or +1 across 1-2-3 (and likewise 4-6 and 7-9), and
        /// y is -1 for 1-3, 0 for 4-6 and +1 for 7-9. Code 5 and any other value leave (0,0), which
        /// means no pan/tilt motion.
        /// </summary>
        private static void GetXYFromVector(int vector, out float x, out float y)
        {
            x = 0;
            y = 0;
            switch (vector)
            {
                case 1:
                    x = -1;
                    y = -1;
                    break;
                case 2:
                    y = -1;
                    break;
                case 3:
                    x = 1;
                    y = -1;
                    break;
                case 4:
                    x = -1;
                    break;
                case 6:
                    x = 1;
                    break;
                case 7:
                    x = -1;
                    y = 1;
                    break;
                case 8:
                    y = 1;
                    break;
                case 9:
                    x = 1;
                    y = 1;
                    break;
            }
        }

        /// <summary>
        /// Unlike FillPTZNodesAsync, failures here reach the caller.
        /// </summary>
        public async Task<Onvif.Services.PTZConfiguration[]> GetPtzConfigurationsAsync()
        {
            var result = await ptzProxy.GetConfigurationsAsync(new Onvif.Services.GetConfigurationsRequest()).ConfigureAwait(false);
            return result.PTZConfiguration;
        }
    }
}

/*
 * Persists a camera's media, PTZ and imaging connection details as string settings, keyed through
 * Transmitter, and rebuilds the manager's sub-managers from them.
 * InitializeOnvifCameraManagerBasedOnSavedData reads the keys, puts each stored XAddr into the
 * device capabilities, creates the matching sub-manager and fills in its tokens, velocity spaces
 * or focus speed range. SaveOnvifManagerToServer first erases all seven keys through
 * ClearOnvifCameraInfo, then writes them back one at a time. The same key names tie the two
 * directions together, so renaming a key on one side requires the same change on the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Onvif.Services;
using vi;

namespace Onvif.Imp
{
    public class OnvifManagerDataCacher : ВидеоКлиент.Imp.Onvif.IOnvifManagerDataCacher
    {
        private OnvifCameraManager _onvifManager;
        private readonly ILogSystem _logSystem;

        public ВидеоКлиент.Imp.Onvif.IOnvifManager OnvifManager
        {
            get { return _onvifManager; }
            // The cast throws for any IOnvifManager that is not an OnvifCameraManager, because the
            // rest of the class reads that type's internal fields directly.
            set { _onvifManager = (OnvifCameraManager)value; }
        }

        public ВидеоКлиент.Imp.ПередатчикКомманды Transmitter { get; set; }

        private readonly NLog.Logger _logger = NLog.LogManager.GetLogger("Onvif");

        /// <summary>
        /// Assigning through the property rather than the field applies the cast at construction
        /// time.
        /// </summary>
        public OnvifManagerDataCacher(ВидеоКлиент.Imp.Onvif.IOnvifManager onvifManager, ВидеоКлиент.Imp.ПередатчикКомманды transmitter, ILogSystem logSystem)
        {
            _logSystem = logSystem;
            OnvifManager = onvifManager;
            Transmitter = transmitter;
        }

        public void InitializeOnvifCameraManagerBasedOnSavedData()
        {
            string onvifVideoSourceToken = Transmitter.получитьНастройку("onvifVideoSourceToken");
            string onvifProfileToken = Transmitter.получитьНастройку("onvifProfileToken", null);
            string onvifPtzxAddr = Transmitter.получитьНастройку("onvifPtzxAddr", null);
            string onvifImagingxAddr = Transmitter.получитьНастройку("onvifImagingxAddr", null);
            string onvifImagingMoveOptionsContSpeed = Transmitter.получитьНастройку("onvifImagingMoveOptionsContSpeed", null);

            // A media manager is rebuilt only when a video source token was stored.
            // Capabilities.Media is set before CreateOnvifMediaManager, and the PTZ and imaging
            // blocks below keep the same order: set the capability first, then create the manager.
            if (onvifVideoSourceToken != null)
            {
                _onvifManager._onvifDeviceManager.Capabilities.Media = new MediaCapabilities() { XAddr = "n/a" };
                _onvifManager.CreateOnvifMediaManager();
                _onvifManager.OnvifMediaManager.VideoSourceToken = onvifVideoSourceToken;

                // The profile is appended to any existing list rather than replacing it. The list
                // is created first if it is null.
                if (onvifProfileToken != null)
                {
                    if (_onvifManager._onvifMediaManager.Profiles == null)
                    {
                        _onvifManager._onvifMediaManager.Profiles = new List<Profile>();
                    }

                    _onvifManager._onvifMediaManager.Profiles.Add(new Profile() { token = onvifProfileToken });
                }
            }

            if (onvifPtzxAddr != null)
            {
                // Both velocity space settings are read inside the try. If either one fails to
                // deserialize, or comes back null so that its foreach throws, the error is logged
                // and the PTZ manager is not created, because creation comes after both reads.
                try
                {
                    var onvifContPanTiltVelSpaceArr = ВидеоКлиент.Imp.Helpers.Deserialize<Space2DDescription[]>(Transmitter.получитьНастройку("onvifContPanTiltVelSpace"));
                    foreach (var item in onvifContPanTiltVelSpaceArr)
                    {
                        // SaveOnvifManagerToServer stores only the ranges, so URI is always
                        // missing after a save and load round trip. It is refilled here with the
                        // generic pan/tilt velocity space.
                        if (item.URI == null)
                        {
                            item.URI = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/VelocityGenericSpace";
                        }
                    }

                    var onvifContZoomVelSpace = ВидеоКлиент.Imp.Helpers.Deserialize<Space1DDescription[]>(Transmitter.получитьНастройку("onvifContZoomVelSpace"));
                    foreach (var item in onvifContZoomVelSpace)
                    {
                        if (item.URI == null)
                        {
                            // The same applies to zoom: entries without a URI get the generic zoom
                            // velocity space.
                            item.URI = "http://www.onvif.org/ver10/tptz/ZoomSpaces/VelocityGenericSpace";
                        }
                    }

                    _onvifManager._onvifDeviceManager.Capabilities.PTZ = new PTZCapabilities() { XAddr = onvifPtzxAddr };
                    _onvifManager.CreateOnvifPTZManager();

                    // A single node is built because saving reads only PTZNodes[0].
                    _onvifManager._onvifPTZManager.PTZNodes = new PTZNode[]
                    {
                        new PTZNode()
                        {
                            SupportedPTZSpaces = new PTZSpaces()
                            {
                                ContinuousPanTiltVelocitySpace = onvifContPanTiltVelSpaceArr,
                                ContinuousZoomVelocitySpace = onvifContZoomVelSpace
                            }
                        }
                    };

                }
                catch (Exception e)
                {
                    _logger.Error(e, "Ошибка получения параметров onvif камеры с сервера!");
                }
            }

            // Imaging is restored only when both the address and the speed range were stored. A
            // speed range without an address, or the reverse, is ignored.
            if (onvifImagingxAddr != null && onvifImagingMoveOptionsContSpeed != null)
            {
                try
                {
                    var onvifImagingContSpeed = ВидеоКлиент.Imp.Helpers.Deserialize<FloatRange>(onvifImagingMoveOptionsContSpeed);
                    _onvifManager._onvifDeviceManager.Capabilities.Imaging = new ImagingCapabilities() { XAddr = onvifImagingxAddr };
                    // This goes through the OnvifManager property, which returns the same
                    // _onvifManager object used elsewhere.
                    OnvifManager.CreateOnvifImagingSettingsManager();

                    _onvifManager._onvifImagingSettingsManager.MoveOptions = new MoveOptions20()
                    {
                        Continuous = new ContinuousFocusOptions() { Speed = onvifImagingContSpeed }
                    };
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Ошибка получения параметров настройки изображений onvif камеры " + OnvifManager.Uri.Host + " с сервера!");
                }
            }
        }

        public void SaveOnvifManagerToServer()
        {
            // Non-PTZ cameras return before anything is cleared, so their previously stored keys
            // stay in place.
            if (!OnvifManager.IsPTZ)
            {
                return;    
            }

            // Everything is erased before writing, so no key from an earlier save survives. If the
            // profile token or the video source token step then fails, the method returns with all
            // keys erased, and the next load skips every block.
            ClearOnvifCameraInfo();
            
            try
            {
                string token = OnvifManager.OnvifMediaManager.GetPTZProfileToken();
                Transmitter.изменитьНастройку("onvifProfileToken", token);
            }
            catch (Exception e)
            {
                _logSystem.log_добавитьСобытие(new Событие("Настройки onvif камеры " + OnvifManager.Uri.Host + " не сохранены на сервере. Ошибка получения токена профиля.", ТипСобытияEnum.ОшибкаВСистеме));
                return;
            }

            try
            {
                string token = OnvifManager.OnvifMediaManager.VideoSourceToken;
                Transmitter.изменитьНастройку("onvifVideoSourceToken", token);
            }
            catch (Exception e)
            {
                _logSystem.log_добавитьСобытие(new Событие("Настройки onvif камеры " + OnvifManager.Uri.Host + " не сохранены на сервере. Ошибка получения токена видео источника.", ТипСобытияEnum.ОшибкаВСистеме));
                return;
            }

            try
            {
                // From here on each key is optional. A failure, such as a null capability, is
                // swallowed and leaves only that key erased. On the next load the matching null
                // check then skips that part.
                string xAddr = _onvifManager._onvifDeviceManager.Capabilities.PTZ.XAddr;
                // The stored address is passed through UriUtils.GetAbsoluteUri, so on load the
                // XAddr comes back in that form.
                Transmitter.изменитьНастройку("onvifPtzxAddr", UriUtils.GetAbsoluteUri(xAddr));
            }
            catch (Exception e)
            {
            }

            try
            {
                string xAddr = _onvifManager._onvifDeviceManager.Capabilities.Imaging.XAddr;
                Transmitter.изменитьНастройку("onvifImagingxAddr", UriUtils.GetAbsoluteUri(xAddr));
            }
            catch (Exception e)
            {
            }


            try
            {
                // The speed range is serialized as JSON. Loading deserializes it back into a
                // FloatRange for ContinuousFocusOptions.Speed.
                string serialized = ВидеоКлиент.Imp.Helpers.SerializeObjectToJSON<FloatRange>(_onvifManager._onvifImagingSettingsManager.MoveOptions.Continuous.Speed);
                Transmitter.изменитьНастройку("onvifImagingMoveOptionsContSpeed", serialized);
            }
            catch (Exception e)
            {
            }

            try
            {
                // Only XRange and YRange are copied into fresh descriptions, so URI is not
                // persisted. A missing node or a null space list throws and is swallowed.
                string serialized = ВидеоКлиент.Imp.Helpers.SerializeObjectToJSON(
                            _onvifManager._onvifPTZManager.PTZNodes[0].SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.Select(item => new Space2DDescription() { XRange = item.XRange, YRange = item.YRange })
                        );
                Transmitter.изменитьНастройку("onvifContPanTiltVelSpace", serialized);
            }
            catch (Exception e)
            {
            }
            
            try
            {
                // Zoom spaces keep only XRange, which mirrors the pan/tilt handling above.
                string serialized = ВидеоКлиент.Imp.Helpers.SerializeObjectToJSON(
                                _onvifManager._onvifPTZManager.PTZNodes[0].SupportedPTZSpaces.ContinuousZoomVelocitySpace.Select(item => new Space1DDescription() { XRange = item.XRange })
                               );
                Transmitter.изменитьНастройку("onvifContZoomVelSpace", serialized);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// This erases exactly the seven keys that saving writes. It can also be called on its own
        /// to forget a camera's stored details.
        /// </summary>
        public void ClearOnvifCameraInfo()
        {
            Transmitter.стеретьНастройку("onvifProfileToken");
            Transmitter.стеретьНастройку("onvifPtzxAddr");
            Transmitter.стеретьНастройку("onvifImagingxAddr");
            Transmitter.стеретьНастройку("onvifImagingMoveOptionsContSpeed");
            Transmitter.стеретьНастройку("onvifContPanTiltVelSpace");
            Transmitter.стеретьНастройку("onvifContZoomVelSpace");
            Transmitter.стеретьНастройку("onvifVideoSourceToken");
        }
    }
}

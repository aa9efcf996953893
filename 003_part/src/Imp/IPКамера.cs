// PENDING (model2): not compiled yet; waits with Видеовход (pending/Imp/Видеовход.cs) for the Imp
// cycle. Core of the IP camera slot over the settings chain ("video.input.[N]." of the slots after
// the board inputs, see ГруппаКамер.Построить). The setting names of the camera's own keys
// (model, mediatype, protocol, ip, port.*, url, url2, ptz.*) are not confirmed by any file of the
// first commit except "username"/"cam_password" (УчётнаяЗаписьНаIPКамере) and "ptz.control.points":
// check them against the server before this enters the build.
// STILL MISSING (callers name them on IPКамера): IIPCamSettings (IPCamSettingsLogic's contract:
// URL_AXIS/URL_IQeye/URL_Garnelio, ResetURLsExcept, updateMediaTypeFor*, Детектор*_HTTP,
// ДетекторRTSP, PortForDetector, UseTcp, UseProxy, ResetAudio*, ResetGPIO, NumIn/OutPins),
// OnvifCameraDispatcher/OnvifCameraManager (onvif's), НастройкиAMC, ПараметрыGarnelio,
// ФильтрКамеры, ResolutionStrategy, ManyDeltaForUI, Connected/ConnectError, the Is* model
// shortcuts beyond IsH264 (IsDahuaNew, IsHik892, IsTVTIntercom ...): most are IPCamModelHelper
// calls on Model.
using System;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// An IP camera slot of the server: a Видеовход whose source is a network camera of a model,
    /// reached over a protocol at an address, with its own account, PTZ and GPIO.
    /// </summary>
    public partial class IPКамера : КамераСоЗвуком, IIPКамера
    {
        private readonly УчётнаяЗаписьНаIPКамере учётнаяЗапись;
        private IPCameraGPIO gpio;

        public IPКамера(Сервер сервер, ПередатчикКомманды передатчик, int порядковыйНомер)
            : base(сервер, передатчик, порядковыйНомер)
        {
            учётнаяЗапись = new УчётнаяЗаписьНаIPКамере(this);
        }

        public override bool IsIP { get { return true; } }
        public override bool IsAdam { get { return MediaType.IsAdam(); } }

        public УчётнаяЗаписьНаIPКамере УчётнаяЗапись
        {
            get { return учётнаяЗапись; }
        }

        public vi.IPCamModelType Model
        {
            get { return (vi.IPCamModelType)получитьНастройкуInt("model"); }
            set { SetModelInternal(value); }
        }

        /// <summary>Writes the model with no other setting touched (the registrators' channels).</summary>
        public void SetModelInternal(vi.IPCamModelType model)
        {
            изменитьНастройку("model", (int)model);
        }

        public vi.IPCamMediaType MediaType
        {
            get { return (vi.IPCamMediaType)получитьНастройкуInt("mediatype"); }
            set { изменитьНастройку("mediatype", (int)value); }
        }

        public IPCamProtocolType Протокол
        {
            get { return (IPCamProtocolType)получитьНастройкуInt("protocol"); }
            set { изменитьНастройку("protocol", (int)value); }
        }

        /// <summary>The description of the model from the server's ipcams list (null if unknown).</summary>
        public IPCamDescription Description
        {
            get
            {
                var список = сервер.СистемныеОбъекты.IPCamDescriptions;
                return список != null ? список[Model] : null;
            }
        }

        public string IP
        {
            get { return получитьНастройку("ip", string.Empty); }
            set { изменитьНастройку("ip", value); }
        }

        /// <summary>Sets the address as given, with no name resolution (registrator channels).</summary>
        public string IPDirectly
        {
            get { return IP; }
            set { изменитьНастройку("ip", value); }
        }

        public int Port
        {
            get { return получитьНастройкуInt("port", 80); }
            set { изменитьНастройку("port", value); }
        }

        public int PortRTSP
        {
            get { return получитьНастройкуInt("port.rtsp", 554); }
            set { изменитьНастройку("port.rtsp", value); }
        }

        public int PortOnvif
        {
            get { return получитьНастройкуInt("port.onvif", 80); }
            set { изменитьНастройку("port.onvif", value); }
        }

        public int PortForAudio
        {
            get { return получитьНастройкуInt("port.audio"); }
            set { изменитьНастройку("port.audio", value); }
        }

        public string URL
        {
            get { return получитьНастройку("url", string.Empty); }
            set { изменитьНастройку("url", value); }
        }

        public string URL2
        {
            get { return получитьНастройку("url2", string.Empty); }
            set { изменитьНастройку("url2", value); }
        }

        public bool PTZ_Enabled
        {
            get { return получитьНастройкуBool("ptz.enabled"); }
            set { изменитьНастройку("ptz.enabled", value); }
        }

        /// <summary>The PTZ channel of the camera (its own media type: Onvif, HTTP ...).</summary>
        public vi.IPCamMediaType Enabled_IPPTZ
        {
            get { return (vi.IPCamMediaType)получитьНастройкуInt("ptz.ip"); }
            set { изменитьНастройку("ptz.ip", (int)value); }
        }

        public override bool IsH264
        {
            get { return MediaType.IsRTSP_H264(Description); }
        }

        public IIPCameraGPIO GPIO
        {
            get { return gpio ?? (gpio = new IPCameraGPIO(this)); }
        }

        /// <summary>Whether the model has sound on this server (its description and version decide).</summary>
        public override bool ПоддерживаемЗвук
        {
            get { return vi.IPCamModelHelper.IsCamWithSound(Model, сервер.Версия, Протокол, Description); }
        }

        public override bool? IsContinuesPTZ
        {
            get { return Enabled_IPPTZ.IsKindOfOnvif() ? (bool?)true : null; }
        }

        public override bool опознатьНастройку(string настройка, string value)
        {
            if (!base.опознатьНастройку(настройка, value))
                return false;
            if (gpio != null)
                gpio.опознатьНастройку(настройка, value);
            return true;
        }
    }
}

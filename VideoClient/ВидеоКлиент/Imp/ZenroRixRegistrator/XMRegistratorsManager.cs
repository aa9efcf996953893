/*
 * Manages video encoders whose cameras appear as one registrator camera followed by channel
 * cameras that share its IP address. A dictionary keyed by the registrator's camera number holds
 * one XMSDKRegistratorManager per group. It is filled by FindRegistrators and updated on connect
 * and disconnect. Connecting shows an editor dialog whose callback grows the camera list off the
 * UI thread, then on the UI context rewrites models, URLs and credentials for the chosen channel
 * range. It then pushes default alarm-server settings through the SDK and, after a delay, turns
 * the channels on. Disconnecting turns a group off and resets every member's model to unknown.
 */
namespace ВидеоКлиент.Imp.ZenroRixRegistrator
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using CommonControls.Dialogs;

    using commonUtils;

    using NLog;


    using ВидеоКлиент.utils;
    using ВидеоКлиент.utils.Dialogs;
    using vi;

    public class XMRegistratorsManager
    {
        private readonly ГруппаКамер _видеоустройства;
        private readonly ILogSystem _logSystem;
        private readonly СистемныеОбъекты _системныеОбъекты;
        private readonly Func<int> _getЧислоIPКамер;
        private readonly Func<int> _getОбщееЧислоВидеоВходов;
        private readonly Action<int> _changeIPCamerasCount;
        private readonly XMSDKLibManager _xmSDKManager;
        /// <summary>
        /// Keyed by the ПорядковыйНомер of the registrator camera, which is the first channel of
        /// its group; GetRegistratorCamNoForGroup produces the same key for any member.
        /// </summary>
        private readonly Dictionary<int, XMSDKRegistratorManager> _registrators = new Dictionary<int, XMSDKRegistratorManager>();

        public XMRegistratorsManager(
            ГруппаКамер видеоустройства,
            СистемныеОбъекты системныеОбъекты,
            Func<int> getЧислоIPКамер,
            Func<int> getОбщееЧислоВидеоВходов,
            Action<int> changeIPCamerasCount)
        {
            _xmSDKManager = системныеОбъекты.XMSDKManager;
            _changeIPCamerasCount = changeIPCamerasCount;
            _getОбщееЧислоВидеоВходов = getОбщееЧислоВидеоВходов;
            _getЧислоIPКамер = getЧислоIPКамер;
            _системныеОбъекты = системныеОбъекты;
            _logSystem = системныеОбъекты.logSystem;
            _видеоустройства = видеоустройства;
        }

        public void FindRegistrators()
        {
            // The map is rebuilt from scratch from the current camera models. Add throws if two
            // registrator cameras report the same ПорядковыйНомер.
            _registrators.Clear();
            foreach (IPКамера cam in _видеоустройства.OfType<IPКамера>())
            {
                if (cam.Model.IsXMReg())
                {
                    _registrators.Add(cam.ПорядковыйНомер, new XMSDKRegistratorManager(_xmSDKManager, cam, _logSystem));
                }
            }
        }

        public XMSDKRegistratorManager GetRegistratorManager(int camNo)
        {
            int registratorCamNo = GetRegistratorCamNoForGroup(camNo);
            // When no entry matches, FirstOrDefault yields a default KeyValuePair, so the result
            // is null. This also happens for -1 from a plain camera.
            return _registrators.FirstOrDefault(r => r.Key == registratorCamNo).Value;
        }

        public void ПереподключитьРегистратор(int cam, string newIP)
        {
            // The reconnect runs on the calling thread, since ПодключитьРегистратор builds and shows
            // a dialog.
            Action reconnect = () =>
                {
                    // Any member of the group may be passed; the registrator's own camera supplies
                    // the stored credentials and description.
                    int registratorCam = GetRegistratorCamNoForGroup(cam);
                    if (registratorCam == -1)
                    {
                        return;
                    }

                    // Save
                    string ip = newIP;
                    // Login, password and description are captured before ОтключитьРегистратор,
                    // because that call resets the group's models and turns the cameras off. Only
                    // the IP is replaced, by newIP.
                    string login = ((IPКамера)_видеоустройства[registratorCam]).УчётнаяЗапись.Имя;
                    string pass = ((УчётнаяЗаписьНаIPКамере)((IPКамера)_видеоустройства[registratorCam]).УчётнаяЗапись).ПолучитьПароль();

                    var desc = ((IPКамера)_видеоустройства[registratorCam])?.Description;

                    ОтключитьРегистратор(cam);
                    ПодключитьРегистратор(registratorCam, desc, ip, login, pass);
                };
            reconnect();
        }

        public void UserChangedCamerasAccount(IPКамера[] cameras, string login, string pass, ref bool handled)
        {
            // Several selected cameras can belong to one encoder, so registrator numbers are
            // collected once each to reconnect every group a single time.
            var couldBeRegistrators = new List<int>();
            foreach (IPКамера cam in cameras)
            {
                int registrator = GetRegistratorCamNoForGroup(cam.ПорядковыйНомер);
                if (registrator == -1 || couldBeRegistrators.Contains(registrator))
                {
                    continue;
                }

                couldBeRegistrators.Add(registrator);
            }

            foreach (int camno in couldBeRegistrators)
            {
                if (camno == -1)
                {
                    continue;
                }

                var cam = (IPКамера)_видеоустройства[camno];
                // The description is read before disconnecting, which resets the model.
                var desc = cam.Description;
                // handled becomes true only when at least one selected camera belongs to a
                // registrator group; otherwise the caller's value is left as it was.
                handled = true;
                ОтключитьРегистратор(camno);
                // The camera's current IP is kept; only login and password come from the user's
                // change.
                ПодключитьРегистратор(camno, desc, cam.IP.ToString(), login, pass);
            }
        }

        public void ModelChanging(IPКамера camera, IPCamModelType model, IPCamModelType oldModel, CancelEventArgs args)
        {
            if (model.IsXMReg())
            {
                // Switching a camera to a registrator model opens the connect dialog, using the
                // description registered for the new model and the camera's current address and
                // account.
                var desc = _системныеОбъекты.IPCamDescriptions[model];
                ПодключитьРегистратор(
                    camera.ПорядковыйНомер, desc, camera.IP.ToString(), camera.УчётнаяЗапись.Имя, camera.УчётнаяЗапись.Пароль);
            }

            try
            {
                // Leaving a registrator or channel model tears down the old group. Any exception
                // from that teardown is swallowed, so the model change itself is not interrupted.
                if (oldModel.IsXMReg() || oldModel.IsXMRegChannel())
                {
                    ОтключитьРегистратор(camera.ПорядковыйНомер);
                }
            }
            catch (Exception)
            {
            }
        }

        public void ПодключитьРегистратор(
            int firstChannelNumber, IPCamDescription desc, string ip, string login, string pass)
        {
            var диалогManager = _системныеОбъекты.диалогManager;
            var channels = new List<string>();
            // Every video input's ToString is passed so the dialog can show all channels, not only
            // IP cameras.
            foreach (IВидеовход video in _видеоустройства)
            {
                channels.Add(video.ToString());
            }

            // dlg is declared first and assigned separately because the callback lambda below
            // refers to dlg, which a variable's own initializer cannot do.
            RegistratorEditorManager dlg = null;
            dlg = new RegistratorEditorManager(
                channels, 
                _getОбщееЧислоВидеоВходов(), 
                firstChannelNumber, 
                ip, 
                login, 
                pass, 
                (camerasCountToAdd, camerasCountToTune, log, p, newip) =>
                    {
                        // The dialog is locked while the server reloads; AddRegistratorZenroRix
                        // re-enables it.
                        dlg.Enabled = false;
                        dlg.OK.Enabled = false;
                        dlg.comboBoxChannelsCount.Enabled = false;
                        dlg.resumeLabel.Text = "Подождите, идет перезагрузка сервера..";

                        // Resizing the camera list runs off the UI thread; the continuation
                        // returns to the dialog's synchronization context, since
                        // AddRegistratorZenroRix touches controls.
                        Task.Factory.StartNew(
                            () => { _changeIPCamerasCount(_getЧислоIPКамер() + camerasCountToAdd); }).ContinueWith(
                                t =>
                                    {
                                        AddRegistratorZenroRix(
                                            dlg, desc, camerasCountToTune, firstChannelNumber, log, p, newip);
                                    }, TaskScheduler.FromCurrentSynchronizationContext());
                    });

            диалогManager.показатьДиалогСбоку(dlg, (s, m) => m.закрытьДиалогСбоку());
        }

        public void ОтключитьРегистратор(int camno)
        {
            List<IPКамера> regCams = GetRegCamerasGroup(camno);
            if (!regCams.Any())
            {
                return;
            }

            // The dictionary entry is removed before the models are reset, since after
            // SetModelInternal(unknown) GetRegistratorCamNoForGroup returns -1 and the key could
            // no longer be found.
            _registrators.Remove(GetRegistratorCamNoForGroup(camno));

            _logSystem.log_добавитьСобытие(new Событие("Видеоэнкодер отключен", ТипСобытияEnum.Информация));

            // All cameras with a registrator or channel model and the registrator's IP are
            // handled, even ones outside the original channel range. Each is switched off if on,
            // then reset to the unknown model.
            foreach (IPКамера regCam in regCams.OrderByDescending(c => c.ПорядковыйНомер))
            {
                if (regCam.Состояние == ВклВыклType.Вкл)
                {
                    regCam.Состояние = ВклВыклType.Выкл;
                }

                regCam.SetModelInternal(IPCamModelType.IPCamModelUnknown);
            }
        }

        private void AddRegistratorZenroRix(
            RegistratorEditorManager dlg,
            IPCamDescription desc,
            int camerasCountToTune,
            int firstChannelNumber,
            string login,
            string pass,
            string ip)
        {
            // The dialog is re-enabled so the status text can be updated, but OK and the
            // channel-count combo stay disabled from the callback.
            dlg.Enabled = true;
            dlg.resumeLabel.Text = "Подождите, идет настройка энкодера..";

            try
            {
                ChangeModels(desc, camerasCountToTune, firstChannelNumber, login, pass, ip);
            }
            catch (Exception)
            {
                // On failure the method stops here, with no entry added to the dictionary and no
                // settings applied. Channels already processed keep whatever ChangeModels set.
                dlg.resumeLabel.Text = "Не удалось настроить каналы для добавления энкодера.";
                return;
            }

            // The manager is built over the first channel's camera, which ChangeModel has just
            // given the registrator model itself.
            var newReg = new XMSDKRegistratorManager(_xmSDKManager, (IPКамера)_видеоустройства[firstChannelNumber], _logSystem);
            _registrators.Add(firstChannelNumber, newReg);

            dlg.resumeLabel.Text = "Подождите, идет применение настроек энкодера..";
            // Task.Run unwraps the async lambda; this continuation runs after
            // SetDefaultSettingsToXMRegistratorAsync finishes, on the UI context.
            Task.Run(
                async () =>
                    {
                        await SetDefaultSettingsToXMRegistratorAsync(newReg);
                    }).ContinueWith(
                        t =>
                            {
                                // The default ContinueWith options mean this runs whether or not
                                // the settings task completed normally. Failures inside
                                // SetDefaultSettingsAsync are already logged and swallowed.
                                dlg.resumeLabel.Text = "Энкодер успешно добавлен! Включение энкодера...";
                                LogCompleteMessage();
                                TurnOnAllRegistratorChannels(dlg, firstChannelNumber, camerasCountToTune);
                            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private async Task SetDefaultSettingsToXMRegistratorAsync(XMSDKRegistratorManager registrator)
        {
            _logSystem.log_добавитьСобытие(new Событие("Настройка сервера тревог энкодера...", ТипСобытияEnum.Информация));

            // The alarm server address is taken from the server of the first video input, so at
            // least one input must exist.
            Сервер server = _видеоустройства[0].Сервер;

            // The SDK is initialized for this one call and disposed afterwards. Because the catch
            // swallows failures, Dispose still runs when applying the settings fails.
            _xmSDKManager.Initialize();

            try
            {
                IPAddress ip = server.IP_reg2.Equals(IPAddress.Any) ? server.IP_reg : server.IP_reg2;
                await registrator.SetDefaultSettingsAsync(ip.ToString());
                _logSystem.log_добавитьСобытие(new Событие("Настройка сервера тревог энкодера успешно выполнена", ТипСобытияEnum.Информация));
            }
            catch (Exception)
            {
                _logSystem.log_добавитьСобытие(new Событие("Настройка сервера тревог энкодера не выполнена", ТипСобытияEnum.Информация));
            }

            _xmSDKManager.Dispose();
        }

        private void LogCompleteMessage()
        {
            var troublefullServerInfo = string.Empty;
            // With no video inputs the message is logged without the server part.
            if (_видеоустройства.Count() > 0)
            {
                troublefullServerInfo = "на сервер " + _видеоустройства[0].Сервер.IP_Host;
            }

            var logString = "Добавлен видеоэнкодер Айтек " + troublefullServerInfo;

            _logSystem.log_добавитьСобытие(new Событие(logString, ТипСобытияEnum.Информация));
        }

        private void TurnOnAllRegistratorChannels(RegistratorEditorManager dlg, int firstChannelNumber, int camerasCountToTune)
        {
            // The channels are turned on after a 3-second delay. The action is given the system's
            // synchronizeInvoke, and it touches dialog controls.
            var delayedAction = new DelayedAction(
                TimeSpan.FromSeconds(3), 
                () =>
                    {
                        // Covers the same index range that ChangeModels configured, for example
                        // firstChannelNumber 4 and camerasCountToTune 4 give inputs 4 to 7.
                        // Channels already on are left as they are.
                        for (int i = firstChannelNumber; i < firstChannelNumber + camerasCountToTune; i++)
                        {
                            var cam = (IPКамера)_видеоустройства[i];
                            if (cam != null)
                            {
                                if (cam.Состояние == ВклВыклType.Выкл)
                                {
                                    cam.Состояние = ВклВыклType.Вкл;
                                }
                            }
                        }

                        dlg.resumeLabel.Text = "Энкодер включен!";
                    }, _системныеОбъекты.synchronizeInvoke);
            delayedAction.DoAction();
        }

        private void ChangeModels(IPCamDescription desc, int camerasCountToTune, int firstChannelNumber, string login, string pass, string ip)
        {
            // urlNumber counts only IP cameras, so a non-IP input inside the range does not use up
            // a URL. For example, with inputs 4 to 7 where 5 is not an IP camera, inputs 4, 6 and
            // 7 get URLs 0, 1 and 2.
            int urlNumber = 0;
            List<IPCamURLDescription> urls = desc.PossibleUrls;
            List<IPCamURLDescription> urls2 = desc.PossibleUrls2;

            for (int i = firstChannelNumber; i < firstChannelNumber + camerasCountToTune; i++)
            {
                Видеовход videoCam = _видеоустройства[i];

                if (videoCam is IPКамера)
                {
                    IPКамера cam = videoCam as IPКамера;

                    // disconnect from what we had before this registrator
                    ОтключитьРегистратор(videoCam.ПорядковыйНомер);

                    ChangeSettings(cam, desc, login, pass, ip);
                    // Only the first index of the range is treated as the registrator; the rest
                    // become channels.
                    ChangeModel(cam, desc, i == firstChannelNumber, urlNumber, camerasCountToTune, login, pass, urls, urls2);

                    // Set sound
                    cam.Аудиовход.Состояние = urls.Count > urlNumber && (urls[urlNumber].Sound ?? false) ? ВклВыклType.Вкл : ВклВыклType.Выкл;

                    urlNumber += 1;
                }
            }
        }

        private void ChangeModel(
            IPКамера cam,
            IPCamDescription desc,
            bool isRegistrator,
            int urlNumber,
            int camerasCountToTune,
            string login,
            string pass,
            List<IPCamURLDescription> urls,
            List<IPCamURLDescription> urls2)
        {
            if (!isRegistrator)
            {
                // Only the two listed registrator models have channel counterparts; for any other
                // description a channel keeps its current model.
                switch ((IPCamModelType)desc.Index)
                {
                    case IPCamModelType.IPCamModelXMH1A02:
                        cam.SetModelInternal(IPCamModelType.IPCamModelXMH1A02Channel);
                        break;
                    case IPCamModelType.IPCamModelXMHA2A02:
                        cam.SetModelInternal(IPCamModelType.IPCamModelXMHA2A02Channel);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                cam.SetModelInternal((IPCamModelType)desc.Index);
            }

            if (isRegistrator)
            {
                // For the registrator the URL is set only when the list has at least one URL per
                // tuned channel. Channels need just an entry at their own index, otherwise their
                // URL is left unchanged.
                if (urls.Count >= camerasCountToTune)
                {
                    cam.URL = UpdateUrlWithLoginPassword(urls[urlNumber].URL, login, pass);
                }
            }
            else if (urls.Count > urlNumber)
            {
                cam.URL = UpdateUrlWithLoginPassword(urls[urlNumber].URL, login, pass);
            }

            // URL2 is always assigned. It is cleared to empty when there is no secondary list or
            // no entry at this index.
            cam.URL2 = urls2 != null && urls2.InRange(urlNumber)
                           ? UpdateUrlWithLoginPassword(urls2[urlNumber].URL, login, pass)
                           : string.Empty;
        }

        private void ChangeSettings(IPКамера ipCam, IPCamDescription camDesc, string login, string pass, string ip)
        {
            // The camera is switched off before its account and address change;
            // TurnOnAllRegistratorChannels turns it back on later.
            if (ipCam.Состояние == ВклВыклType.Вкл)
            {
                ipCam.Состояние = ВклВыклType.Выкл;
            }

            ipCam.УчётнаяЗапись.Имя = login;
            ipCam.УчётнаяЗапись.Пароль = pass;

            IPAddress ipaddr;
            // An unparsable IP string leaves IPDirectly unchanged instead of failing.
            if (IPAddress.TryParse(ip, out ipaddr))
            {
                ipCam.IPDirectly = ipaddr;
            }

            if (camDesc != null)
            {
                // Port 554, the standard RTSP port, is used when the description has no RTSP port.
                ipCam.PortRTSP = camDesc.PortRTSP ?? 554;
            }
        }

        // Если камера регистратор, возвращает список регистратор + каналы. Если камера канал регистратора - возвращает список регистратор + весь набор каналов; если камера обычная IP камера - возвращает пустой список
        private List<IPКамера> GetRegCamerasGroup(int camno)
        {
            int registratorCamNo = GetRegistratorCamNoForGroup(camno);
            if (registratorCamNo == -1)
            {
                return new List<IPКамера>();
            }

            // Group membership is decided by equal IP and a registrator or channel model, not by a
            // number range.
            IPAddress ourIP = ((IPКамера)_видеоустройства[registratorCamNo]).IP;

            return
                _видеоустройства.OfType<IPКамера>()
                    .Where(
                        item =>
                        (item.Model.IsXMReg() || item.Model.IsXMRegChannel()) && Equals(item.IP, ourIP))
                    .ToList();
        }

        // Если камера регистратор, возвращает её же. Если камера канал регистратора - возвращает
        // регистратор; если обычная IP камера - возвращает -1.
        public int GetRegistratorCamNoForGroup(int camno)
        {
            var cam = _видеоустройства[camno] as IPКамера;
            if (cam == null)
            {
                return -1;
            }

            if (!cam.Model.IsXMReg() && !cam.Model.IsXMRegChannel())
            {
                return -1;
            }

            // The registrator is the first IP camera with a registrator model and the same IP. For
            // example, camera 4 registrator and cameras 5 and 6 channels at one IP give 4 for
            // each. A channel with no matching registrator returns its own number.
            IPКамера registratorCam =
                _видеоустройства.OfType<IPКамера>().FirstOrDefault(
                    item =>
                    item.Model.IsXMReg() && Equals(item.IP, cam.IP));

            return registratorCam?.ПорядковыйНомер ?? camno;
        }

        private string UpdateUrlWithLoginPassword(string url, string login, string pass)
        {
            // Only the literal "user=admin" is replaced, so a template with another user name
            // keeps it.
            if (url.IndexOf("user=admin") != -1)
            {
                url = url.Replace("user=admin", "user=" + login);
            }

            if (url.IndexOf("password=") != -1)
            {
                // The password is inserted right after every "password=", for example
                // "user=admin&password=" with login "op" and pass "x" becomes
                // "user=op&password=x".
                url = url.Replace("password=", "password=" + pass);
            }

            return url;
        }

        public int GetChannelNumber(int camNo)
        {
            int firstChannelNumber = GetRegistratorCamNoForGroup(camNo);
            // Channel index relative to the registrator: camera 6 in a group whose registrator is
            // camera 4 gives 2, and the registrator itself gives 0.
            return camNo - firstChannelNumber;
        }

        protected static readonly Logger Nlog = LogManager.GetCurrentClassLogger();
    }
}

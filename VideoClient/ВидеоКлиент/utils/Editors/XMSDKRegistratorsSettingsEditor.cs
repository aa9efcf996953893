/*
 * Opens a side settings dialog for the XM-SDK recorder channel behind an IP camera's alarm
 * detector. The edited value is a wrapper that bundles the detector, the panel and SDK managers,
 * and a setter for the active mask-editing mechanism. EditValue turns these into closures over the
 * camera's recorder manager and hands them to the dialog. The SDK manager is initialised before
 * the dialog is built. The callback given to the dialog manager logs out, disposes the SDK manager
 * and leaves mask editing. An exception during setup is logged as an error event.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Cells;
using CommonControls.Dialogs;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Dialogs;
using vi;

namespace ВидеоКлиент.utils.Editors
{
    internal class XMSDKRegistratorsSettingsEditor : UITypeEditor
    {
        private XMSDKSettingsEditorDialog _dialog;
        private CommonControls.Dialogs.IДиалогManager _диалогManager;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A missing context or provider, or a non-camera instance, gives null. Missing
            // services give back the original value.
            if (context == null)
                return null;
            if (provider == null)
                return null;
            if (!(context.Instance is IPКамера))
                return null;

            _диалогManager = (CommonControls.Dialogs.IДиалогManager)provider.GetService(typeof(CommonControls.Dialogs.IДиалогManager));

            var logSystem = (ILogSystem)provider.GetService(typeof(ILogSystem));
            if (_диалогManager == null || logSystem == null)
                return value;

            // A null wrapper returns null.
            var wrapper = (XMAlarmDetectorWrapper)value;
            if (wrapper == null)
                return null;

            IМеханизмРедактированияДетекторов механизмРедактированияДетекторов = wrapper.МеханизмРедактированияДетекторов;
            var детектор = wrapper.ДетекторРегистратора;
            var videoPanelsManager = wrapper.VideoPanelsManager;
            var xmSDKManager = wrapper.XMSDKManager;
            var панельКоманд = wrapper.ПанельКоманд;
            var setMech = wrapper.SetMech;
            var objectsInspector = wrapper.ObjectsInspector;
            var ipCam = (IPКамера)wrapper.ДетекторРегистратора.дваДетектора.Видеовход;
            // currentRegistrator may be null, and every recorder call in the closures below checks
            // for that.
            var currentRegistrator = ipCam.Сервер.xmRegistratorsManager.GetRegistratorManager(ipCam.ПорядковыйНомер);

            Action fillMotionConfig = () =>
            {
                // The channel number is looked up each time the closure runs, not captured once.
                int channel = ipCam.Сервер.xmRegistratorsManager.GetChannelNumber(ipCam.ПорядковыйНомер);
                if (currentRegistrator != null) currentRegistrator.FillMotionConfig(channel);
            };

            // Order matters here. The mechanism is created only if the wrapper had none, installed
            // through setMech, and given the recorder's grid size. The recorder's current mask is
            // then copied into the detector, and only after that does zone editing start.
            Action startMaskEdit = () =>
            {
                if (механизмРедактированияДетекторов == null)
                    механизмРедактированияДетекторов = new МеханизмРедактированияДетекторов(videoPanelsManager, панельКоманд, objectsInspector, logSystem);
                ((МеханизмРедактированияДетекторов)механизмРедактированияДетекторов).HideButtonsMode = true;
                setMech(механизмРедактированияДетекторов);
                if (currentRegistrator != null)
                {
                    int cols = currentRegistrator.MaskColsCount;
                    int rows = currentRegistrator.MaskRowsCount;
                    ((МеханизмРедактированияДетекторов)механизмРедактированияДетекторов).SetMaskZone(cols, rows);
                }
                SetActualMaskFromRegistratorSDKToAlarmDetector(детектор, videoPanelsManager);
                механизмРедактированияДетекторов.начатьРедактированиеЗонДетекции(детектор);
            };

            Action exitFromCellMaskEdit = () =>
            {
                // Clearing the captured local makes the next startMaskEdit build a fresh
                // mechanism, and setMech is told there is none.
                механизмРедактированияДетекторов = null;
                setMech(механизмРедактированияДетекторов);
            };

            Action saveZones = () =>
            {
                if (currentRegistrator != null) currentRegistrator.СохранитьЗоныДетектораРегистратораАйтек(детектор);
            };

            Action<int, bool> setSensitivity = (sensLevel, enabled) =>
            {
                if (currentRegistrator != null) currentRegistrator.SetSensitivity(ipCam.ПорядковыйНомер, sensLevel, enabled);
            };

            Action<int> login = port =>
            {
                int channel = ipCam.Сервер.xmRegistratorsManager.GetChannelNumber(ipCam.ПорядковыйНомер);
                if (currentRegistrator != null) currentRegistrator.Login(channel, port);
            };

            Action fillAlarmServerConfig = () =>
            {
                if (currentRegistrator != null) currentRegistrator.FillAlarmServerConfig();
            };

            // Passed to the dialog manager as its callback: logs out of the recorder, disposes the
            // SDK manager initialised below, and leaves mask editing.
            Action leaveDialog = () =>
            {
                if (currentRegistrator != null) currentRegistrator.Logout();
                xmSDKManager.Dispose();
                exitFromCellMaskEdit();
            };

            Func<bool> isCameraBoundToCell = () => ipCam.камераПривязанаКЯчейке();

            Action<bool, string, bool> setAlarmServerConfig = (enabled, serverName, alarm) =>
            {
                if (currentRegistrator != null) currentRegistrator.SetAlarmServerConfig(enabled, serverName, alarm, null);
            };

            try
            {
                // An exception from SDK initialisation or from creating or showing the dialog is
                // caught and only logged as an error event.
                xmSDKManager.Initialize();
                _dialog = new XMSDKSettingsEditorDialog(startMaskEdit, saveZones, setSensitivity, login, exitFromCellMaskEdit, currentRegistrator, logSystem, fillMotionConfig, fillAlarmServerConfig, setAlarmServerConfig, isCameraBoundToCell);
                _диалогManager.показатьДиалогСбоку(_dialog, (диалог, manager) =>
                {
                    leaveDialog();
                });
            }
            catch (Exception)
            {
                logSystem.log_добавитьСобытие(new Событие("Библиотека энкодера не может быть инициализирована. Окно настроек не может быть отображено.", ТипСобытияEnum.Ошибка, null, null));
            }
            // Once a wrapper is present, the original value is always returned; changes reach the
            // recorder through the closures.
            return value;
        }

        /// <summary>
        /// Copies the recorder's current motion mask and sensitivity into the detector's alarm and
        /// into the matching video cell, so the on-screen zones start from what the recorder holds.
        /// </summary>
        private void SetActualMaskFromRegistratorSDKToAlarmDetector(Детектор детектор, VideoPanelsManager videoPanelsManager)
        {
            var тревога = детектор.дваДетектора.Тревога;
            var видеовход = детектор.дваДетектора.Видеовход;
            var registrator = видеовход.Сервер.xmRegistratorsManager.GetRegistratorManager(видеовход.ПорядковыйНомер);
            if (registrator == null)
                return;

            int cols = registrator.MaskColsCount;
            int rows = registrator.MaskRowsCount;
            int[] mask = registrator.GetMotionMask();
            // iLevel is converted to the percentage scale used by Чувствительность.
            int sensitivity = ZenroRixRegSensitivityConverter.ConvertPerIntToPerctnt(registrator.MotionMask.iLevel);
            // The alarm is resized to the recorder's grid before the mask array is assigned to it.
            тревога.ChangeMaskSize(cols, rows);

            // The cell is updated only when the camera is shown in a TVideoCell; the alarm is
            // updated either way.
            var cell = Imp.Helpers.найтиСоответствующуюЯчейку(видеовход, videoPanelsManager) as TVideoCell;
            if (cell != null)
            {
                cell.ChangeDetectorZones(cols, rows);
                cell.SetDetectorMask(mask, true);
            }
            тревога.Область = mask;
            тревога.дваДетектора.Тревога.Область = mask;
            тревога.дваДетектора.Тревога.Чувствительность = sensitivity;
        }
    }
}

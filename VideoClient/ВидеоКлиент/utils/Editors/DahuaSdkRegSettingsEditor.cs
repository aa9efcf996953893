/*
 * A modal property-grid editor that opens the settings dialog for a Dahua registrator's alarm
 * detector on an IP camera. EditValue takes the camera from the detector container passed as the
 * value, picks that camera's registrator SDK manager from the server, and shows the dialog beside
 * the grid. When the dialog is left, it logs the SDK out and clears the container's mech. A
 * private helper copies the registrator's motion mask, mask size and sensitivity into the alarm
 * detector and its video cell.
 */
using System;
using System.Drawing.Design;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using ВидеоКлиент.Логика;
using CommonControls.Dialogs;
using vi;
using System.ComponentModel;
using ВидеоКлиент.Imp.DahuaRegistrator.SDK;
using ВидеоКлиент.utils.Convertors;
using Cells;

namespace ВидеоКлиент.utils.Editors
{
    class DahuaSdkRegSettingsEditor : UITypeEditor
    {
        /// <summary>
        /// Dialog instance of the most recent edit; it is replaced on each EditValue call.
        /// </summary>
        private DahuaSDKSettingsEditorDialog _dialog;

        private IДиалогManager _dialogManager;
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null)
                return null;
            if (provider == null)
                return null;

            // The grid's object must be an IPКамера, but the camera actually used is the one
            // reached through the detector container.
            if (!(context.Instance is IPКамера))
                return null;
            _dialogManager = provider.GetService(typeof(IДиалогManager)) as IДиалогManager;
            var logSystemService = provider.GetService(typeof(ILogSystem)) as ILogSystem;

            // Without the dialog manager or the log system no dialog can be shown or failures
            // logged, so the value is returned untouched.
            if (_dialogManager == null || logSystemService == null)
                return value;

            // A direct cast, so a value of another type throws here instead of becoming null.
            var detectorContainer = (DahuaAlarmDetectorContainer)value;

            if (detectorContainer == null)
                return null;

            IPКамера cam = (IPКамера)detectorContainer.ДетекторРегистратора.дваДетектора.Видеовход;

            DahuaSdkManager sdk = null;

            // Models that pass either Domination Dahua check get their manager from the hybrid
            // encoder manager, all others from the plain encoder manager, in both cases keyed by
            // the camera's ordinal number.
            if (cam.Model.IsDominationDahuaChannel() || cam.Model.IsDominationDahuaEncoder())
            {
                sdk = cam.Сервер.DahuaEncoderHybridManager.GetRegistratorManager(cam.ПорядковыйНомер);
            }
            else
            {
                sdk = cam.Сервер.DahuaEncoderManager.GetRegistratorManager(cam.ПорядковыйНомер);
            }
            // Run through the dialog manager's close callback: it ends the SDK session and
            // detaches the mech from the container.
            Action leaveDialog = () =>
            {
                sdk.Logout();
                detectorContainer.SetMech(null);
            };

            try
            {
                _dialog = new DahuaSDKSettingsEditorDialog(detectorContainer, sdk, cam, logSystemService);
                // The dialog is shown non-modally beside the grid. This method therefore returns
                // the existing value at once rather than an edited value.
                _dialogManager.показатьДиалогСбоку(_dialog, (_, __) => leaveDialog());
            }
            catch (Exception)
            {
                // If the encoder library fails while the dialog is being built or shown, an error
                // event is logged and the value is returned unchanged.
                logSystemService.log_добавитьСобытие(new Событие("Библиотека энкодера не может быть инициализирована. Окно настроек не может быть отображено.", ТипСобытияEnum.Ошибка));
            }

            return value;
        }


        /// <summary>
        /// Pulls the current motion mask, its column and row counts and the sensitivity level from
        /// the camera's registrator SDK, always through the non-hybrid encoder manager. If no
        /// manager exists, nothing changes.
        /// </summary>
        private void SetActualMaskFromRegistratorSDKToAlarmDetector(Детектор детектор, VideoPanelsManager videoPanelsManager)
        {
            var alarmDetector = детектор.дваДетектора.Тревога;
            var source = детектор.дваДетектора.Видеовход;
            var sdk = source.Сервер.DahuaEncoderManager.GetRegistratorManager(source.ПорядковыйНомер);
            if (sdk != null)
            {
                int colsCount = sdk.MaskColsCount; // Ширина маски
                int rowsCount = sdk.MaskRowsCount; // Высота маски
                var actualMask = sdk.GetMotionMask();
                // The SDK's integer level is converted to the percentage scale the detector uses.
                var chuvsvitelnost = ZenroRixRegSensitivityConverter.ConvertPerIntToPerctnt(sdk.ILevel);

                // The alarm detector's mask is resized before the new mask is assigned, so that
                // the dimensions match.
                alarmDetector.ChangeMaskSize(colsCount, rowsCount);
                //Изменим зоны детектов тревоги на активной ячейке
                var cell = source.найтиСоответствующуюЯчейку(videoPanelsManager) as TVideoCell;
                // The zones on screen are updated only when a matching TVideoCell is found among
                // the panels.
                if (cell != null)
                {
                    cell.ChangeDetectorZones(colsCount, rowsCount);
                    cell.SetDetectorMask(actualMask, true);
                }

                alarmDetector.Область = actualMask;
                alarmDetector.дваДетектора.Тревога.Область = actualMask;
                alarmDetector.дваДетектора.Тревога.Чувствительность = chuvsvitelnost;
            }
        }
    }
}

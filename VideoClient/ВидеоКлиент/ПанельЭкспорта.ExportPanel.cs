using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonControls.Interfaces;
using Decoders;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент
{
    /// <summary>
    /// The export panel as the client's ExportPanel: the form hands it the player's objects as
    /// services (AddService) and starts it with the shorter Init; the rest is the panel's own.
    /// </summary>
    public partial class ПанельЭкспорта
    {
        private readonly Dictionary<Type, object> сервисы = new Dictionary<Type, object>();
        private Func<AudioCodecType> получитьКодекЗвука;

        public override IКалендарь StartDate => НачалоДата;

        public override IКалендарь EndDate => КонецДата;

        public override bool IsAviRecording => записьAVI != null;

        public override bool IsWavRecording => записьWAV != null;

        public override bool IsH264Recording => записьH264 != null;

        /// <summary>This panel writes no RAW or MKV files (storage, AVI, WAV and H.264 only).</summary>
        public override bool IsRawRecording => false;

        public override bool IsMkvRecording => false;

        /// <summary>The panel has no sound monitoring of its own while it exports.</summary>
        public override bool АудиальныйКонтроль => false;

        public override Action УбратьZoom { get; set; }

        public override Action ОбновитьКнопкиПлеера { get; set; }

        /// <summary>The sound codec of the played streams (kept for the writers that ask it).</summary>
        public override void InitUI(Func<AudioCodecType> getAudioCodecTypeFunc)
        {
            получитьКодекЗвука = getAudioCodecTypeFunc;
        }

        /// <summary>
        /// Init with the player's logic, video panel, dialog manager and decoders taken from the
        /// services the form added.
        /// </summary>
        public override void Init(PlayerEventListener playerListener, DateTime time, ArrayList камеры, ArrayList звуки,
            ArrayList ужеПодключённыеКамеры, ArrayList ужеПодключённыеЗвуки, string путьЭкспортаВида)
        {
            Init(playerListener, Сервис<Логика.ЛогикаПлеера>(), time, камеры, звуки, ужеПодключённыеКамеры,
                ужеПодключённыеЗвуки, Сервис<Cells.TVideoPanel>(), путьЭкспортаВида,
                Сервис<CommonControls.Dialogs.IДиалогManager>(), Сервис<IDecodersManager>());
        }

        public override void добавитьКУжеПодключённымКамерам(object камера)
        {
            добавитьКУжеПодключённымКамерам((Imp.ВидеоВПлеере)камера);
        }

        public override void удалитьИзУжеПодключённыхКамер(object камера)
        {
            удалитьИзУжеПодключённыхКамер((Imp.ВидеоВПлеере)камера);
        }

        public override void добавитьКУжеПодключённымЗвукам(object sndInPlayer)
        {
            добавитьКУжеПодключённымЗвукам((Imp.ЗвукВПлеере)sndInPlayer);
        }

        public override void удалитьИзУжеПодключённыхЗвуков(object звук)
        {
            удалитьИзУжеПодключённыхЗвуков((Imp.ЗвукВПлеере)звук);
        }

        public override void AddService<T>(T service)
        {
            сервисы[typeof(T)] = service;
        }

        public override void RemoveService<T>(T service)
        {
            object текущий;
            if (сервисы.TryGetValue(typeof(T), out текущий) && Equals(текущий, service))
                сервисы.Remove(typeof(T));
        }

        /// <summary>
        /// The users-actions observer (the form's logger, handed in as a service) is told what the export takes:
        /// the cameras and sounds whose filter is on, the period and where it is written.
        /// </summary>
        private void сообщитьОбЭкспорте()
        {
            var пути = new List<Domination.Net.PathString>();
            if (режимЭкспортаВида)
                пути.Add(new Domination.Net.PathString(textBox_ПутьЭкспортаВида.Text));
            else if (режимЭкспортаВХранилище)
                пути.AddRange(playerListener.Players.OfType<IОбъектСПутёмЭкспорта>().Select(плеер => плеер.ПутьЭкспорта));
            else
            {
                var файл = режимЭкспортаВ_AVI ? textBox_Файл_AVI.Text : режимЭкспортаВ_WAV ? textBox_File_WAV.Text : textBox_H264File.Text;
                var расширение = режимЭкспортаВ_AVI ? defaultAVIExtension : режимЭкспортаВ_WAV ? defaultWAVExtension : default264Extension;
                пути.Add(new Domination.Net.PathString(System.IO.Path.HasExtension(файл) ? файл : файл + "." + расширение));
            }
            Сервис<Логика.IUsersActionsLogger>()?.PlayerExport(
                списокКамер.OfType<ВидеоВПлеере>().Where(камера => камера.ФильтрКамеры != utils.ФильтрКамерыEnum.Ничего),
                списокЗвуков.OfType<ЗвукВПлеере>().Where(звук => звук.ФильтрЗвука != utils.ФильтрПростойEnum.Ничего),
                utils.Convertors.ВремяConverter.timeIndex2time(начало), utils.Convertors.ВремяConverter.timeIndex2time(конец), пути);
        }

        private T Сервис<T>()
        {
            object сервис;
            return сервисы.TryGetValue(typeof(T), out сервис) ? (T)сервис : default(T);
        }
    }
}

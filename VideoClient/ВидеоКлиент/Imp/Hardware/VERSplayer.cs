/*
 * Plays back a ВЭРС controller by wrapping an IВэрс and working on the playback objects of its
 * loop groups and loops. Its group array is rebuilt from the wrapped controller on every read, so
 * each enumeration sees the current groups. Recorded loop state goes to every group with one
 * timestamp before the player position moves. Filter changes go down to every loop, and changes on
 * a loop are rolled back up into this controller's filter.
 */
using System.Collections;
using System.Timers;
using vi;
using HWControllers;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using Domination.Net;
using System.Xml.Serialization;

namespace ВидеоКлиент.Imp.Hardware
{
    public class ВэрсВПлеере : КонтроллерВПлеере, IВэрс
    {
        IВэрс вэрс;
        public ВэрсВПлеере(IВэрс вэрс)
            : base(вэрс)
        {
            this.вэрс = вэрс;
        }
        IШлейф IВэрс.this[int index]
        {
            // The wrapped controller may return null for an index it doesn't know; here that null
            // would be dereferenced.
            get { return (IШлейф)вэрс[index].ОбъектВПлеере; }
        }

        public override string ToString()
        {
            return вэрс.ToString();
        }
        protected override void controller_stateChange()
        {
            var group = ГруппаШлейфов;
            // Playback ignores state changes when the controller isn't a TVers.
            var hwVers = controller as TVers;
            if (hwVers == null)
                return;
            // The array is read once and the time is converted once, so all groups get the same
            // time. The player position moves after every group is updated.
            var stateTime = ВремяConverter.timeIndex2time(controller.last_response_time);
            for (int i = 0; i < group.Length; i++)
                group[i].изменитьСостояние(hwVers.VersShlafes, stateTime);
            ((IСерверПлеера)((IИсточникСигнала)this).Сервер).Плеер.сменаПозиции(stateTime);
        }
        protected override void установитьФильтрПодчинённыхОбъектов(ФильтрПростойEnum value)
        {
            // While this flag is set, SlaveChanged returns at once, so the combined filter isn't
            // recomputed for each loop during the bulk change.
            игнорироватьSlaveChanged = true;
            var enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                foreach (ШлейфВПлеере плейф in (ГруппаШлейфовВПлеере)enumerator.Current)
                    плейф.Фильтр = value;
            }
            игнорироватьSlaveChanged = false;
        }

        protected override void настроитьФильтрыПодчинённыхОбъектов(TProject активныйПроект, string view)
        {
            var enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                foreach (ШлейфВПлеере плейф in (ГруппаШлейфовВПлеере)enumerator.Current)
                    плейф.настроитьФильтры(активныйПроект, view);
            }
        }

        public override int Отображение
        {
            get
            {
                return контроллёр.Отображение;
            }
        }

        /// <summary>
        /// A loop counts as visible only when its filter is Всё. For example, with one loop at Всё
        /// and another at any other value, the result is Выбранные.
        /// </summary>
        public override void SlaveChanged(IОбъектСФильтром slave)
        {
            if (игнорироватьSlaveChanged)
                return;
            bool allVisible = true;
            bool allInvisible = true;
            var enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                var v = enumerator.Current;
                foreach (ШлейфВПлеере шлейф in (ГруппаШлейфовВПлеере)v)
                {
                    if (шлейф.Фильтр == ФильтрПростойEnum.Всё)
                        allInvisible = false;
                    else
                        allVisible = false;
                    // This break leaves only the current group. Later groups are still scanned,
                    // but the result can no longer change.
                    if (!allVisible && !allInvisible)
                        break;
                }
            }
            if (!allVisible && !allInvisible)
            {
                Фильтр = ФильтрСложныйEnum.Выбранные;
                return;
            }
            _setФильтр(allVisible ? ФильтрСложныйEnum.Всё : ФильтрСложныйEnum.Ничего);
        }
        public override void сброситьСостояние()
        {
            var enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                foreach (ШлейфВПлеере шлейф in (ГруппаШлейфовВПлеере)enumerator.Current)
                    шлейф.СостояниеНеопределено = true;
            }
        }
        public override void удалитьНовыеУстройстваInternal()
        {
            var enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                ((ГруппаШлейфовВПлеере)enumerator.Current).убратьСебяИзДерева();
            }
        }
        public IEnumerator GetEnumerator()
        {
            return ГруппаШлейфов.GetEnumerator();
        }
        /// <summary>
        /// A new array is built from the wrapped controller's groups on each access. Each element
        /// is that group's ОбъектВПлеере cast to ГруппаШлейфовВПлеере.
        /// </summary>
        public ГруппаШлейфовВПлеере[] ГруппаШлейфов
        {
            get
            {
                var result = new ГруппаШлейфовВПлеере[вэрс.ГруппаШлейфов.Length];
                for (int i = 0; i < вэрс.ГруппаШлейфов.Length; i++)
                    result[i] = (ГруппаШлейфовВПлеере)вэрс.ГруппаШлейфов[i].ОбъектВПлеере;
                return result;
            }
        }
        IГруппаШлейфов[] IВэрс.ГруппаШлейфов
        {
            get { var result = ГруппаШлейфов; return result; }
        }
    }
}

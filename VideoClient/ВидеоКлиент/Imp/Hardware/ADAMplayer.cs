/*
 * Provides the playback view of an ADAM controller and an enumerator over its two pin groups.
 * АдамEnumerator starts in the Он state, then moves to the input group, then to the output group,
 * and then ends and rewinds. АдамВПлеере wraps an IАдам and reaches its pin groups through each
 * group's ОбъектВПлеере. It pushes each recorded state, with its timestamp, into both groups and
 * then moves the player position. It also keeps its own combined filter in step with the filters
 * of the individual pins.
 */
using System;
using System.Collections;
using System.Timers;
using vi;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using Domination.Net;
using HWControllers;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// Yields at most two items, InPins then OutPins, and uses the Он value of ТипИсточникаEnum to
    /// mean "before the first item".
    /// </summary>
    public class АдамEnumerator : IEnumerator
    {
        IАдам адам;
        /// <summary>
        /// Current throws InvalidOperationException while this is Он, which is the state after
        /// construction, after Reset and after the sequence ends.
        /// </summary>
        ТипИсточникаEnum перчисляемыйОбъект = ТипИсточникаEnum.Он;

        public АдамEnumerator(IАдам адам)
        {
            this.адам = адам;
        }
        public void Reset()
        {
            перчисляемыйОбъект = ТипИсточникаEnum.Он;
        }
        public object Current
        {
            get
            {
                switch (перчисляемыйОбъект)
                {
                    case ТипИсточникаEnum.ГруппаВходныхТочек: return адам.InPins;
                    case ТипИсточникаEnum.ГруппаВыходныхТочек: return адам.OutPins;
                    default: throw new InvalidOperationException();
                }
            }
        }
        public bool MoveNext()
        {
            return перейтиКСледующемуПеречислителю();
        }
        /// <summary>
        /// Walks Он → ГруппаВходныхТочек → ГруппаВыходныхТочек. Any other state resets to Он and
        /// returns false, so a third MoveNext ends the sequence and a fourth starts it over.
        /// </summary>
        private bool перейтиКСледующемуПеречислителю()
        {
            switch (перчисляемыйОбъект)
            {
                case ТипИсточникаEnum.Он: перчисляемыйОбъект = ТипИсточникаEnum.ГруппаВходныхТочек; return true;
                case ТипИсточникаEnum.ГруппаВходныхТочек: перчисляемыйОбъект = ТипИсточникаEnum.ГруппаВыходныхТочек; return true;
                default: перчисляемыйОбъект = ТипИсточникаEnum.Он; return false;
            }
        }
    }

    /// <summary>
    /// Plays back an ADAM controller. Its InPins and OutPins, including the IАдам ones, are the
    /// playback objects of the wrapped controller's groups, not the live groups.
    /// </summary>
    public class АдамВПлеере : КонтроллерВПлеере, IАдам
    {
        IАдам адам;
        public InPinsВПлеере InPinsВПлеере
        {
            get { return (InPinsВПлеере)адам.InPins.ОбъектВПлеере; }
        }
        public OutPinsВПлеере OutPinsВПлеере
        {
            get { return (OutPinsВПлеере)адам.OutPins.ОбъектВПлеере; }
        }

        public АдамВПлеере(IАдам адам)
            : base(адам)
        {
            this.адам = адам;
        }
        /// <summary>
        /// Both groups get the same time, converted once from the controller's last response time
        /// index. The player position moves only after both groups are updated.
        /// </summary>
        protected override void controller_stateChange()
        {
            var time = ВремяConverter.timeIndex2time(controller.last_response_time);
            InPinsВПлеере.изменитьСостояние(controller as TAdam, time);
            OutPinsВПлеере.изменитьСостояние(controller as TAdam, time);
            ((IСерверПлеера)((IИсточникСигнала)this).Сервер).Плеер.сменаПозиции(time);
        }

        /// <summary>
        /// The flag makes SlaveChanged return at once while every pin's filter is set. This stops
        /// the combined filter from being recomputed after each pin.
        /// </summary>
        protected override void установитьФильтрПодчинённыхОбъектов(ФильтрПростойEnum value)
        {
            игнорироватьSlaveChanged = true;
            foreach (PinВПлеере pin in InPinsВПлеере)
                pin.Фильтр = value;
            foreach (PinВПлеере pin in OutPinsВПлеере)
                pin.Фильтр = value;
            игнорироватьSlaveChanged = false;
        }

        protected override void настроитьФильтрыПодчинённыхОбъектов(TProject активныйПроект, string view)
        {
            foreach (PinВПлеере pin in InPinsВПлеере)
                pin.настроитьФильтры(активныйПроект, view);
            foreach (PinВПлеере pin in OutPinsВПлеере)
                pin.настроитьФильтры(активныйПроект, view);
        }

        public override int Отображение
        {
            get
            {
                return контроллёр.Отображение;
            }
        }

        /// <summary>
        /// Derives this controller's filter from all pins. If the pins are mixed, the result is
        /// Выбранные. If every pin is visible, it is Всё. If none is visible, it is Ничего.
        /// </summary>
        public override void SlaveChanged(IОбъектСФильтром slave)
        {
            if (игнорироватьSlaveChanged)
                return;
            bool allVisible = true;
            bool allInvisible = true;
            // The input pins are checked first. If they are already mixed, the output pins aren't
            // read.
            IODevicesВПлеере.посмотретьФильтрыКонтактов(InPinsВПлеере, ref allVisible, ref allInvisible);
            if (!allVisible && !allInvisible)
            {
                Фильтр = ФильтрСложныйEnum.Выбранные;
                return;
            }
            // The same two flags carry over from the input pins. So, for example, all inputs
            // visible and all outputs hidden still gives Выбранные.
            IODevicesВПлеере.посмотретьФильтрыКонтактов(OutPinsВПлеере, ref allVisible, ref allInvisible);
            if (!allVisible && !allInvisible)
            {
                Фильтр = ФильтрСложныйEnum.Выбранные;
                return;
            }
            // This is reached only when every pin agreed. allVisible true selects Всё, otherwise
            // Ничего.
            _setФильтр(allVisible ? ФильтрСложныйEnum.Всё : ФильтрСложныйEnum.Ничего);
        }

        public override void сброситьСостояние()
        {
            InPinsВПлеере.сброситьСостояние();
            OutPinsВПлеере.сброситьСостояние();
        }

        public override void удалитьНовыеУстройстваInternal()
        {
            InPinsВПлеере.убратьСебяИзДерева();
            OutPinsВПлеере.убратьСебяИзДерева();
        }

        IPins IАдам.InPins
        {
            get { return InPinsВПлеере; }
        }

        IPins IАдам.OutPins
        {
            get { return OutPinsВПлеере; }
        }
    }
}

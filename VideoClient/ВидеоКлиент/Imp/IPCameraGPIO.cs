using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Clients;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The inputs and relay outputs of an IP camera. Its settings sit under the camera's at
    /// "gpio.": the pin counts ("numinpins", "numoutpins") and each pin's own keys
    /// ("inpins.[k].", "outpins.[k]."). The server reports the contacts with "camIO" signals
    /// ("camera inputsState inputsChangeMask outputsState outputsChangeMask"); a relay is switched
    /// by sending such a signal with the output's bit in the mask.
    /// </summary>
    public class IPCameraGPIO : ПередатчикКомманды, IIPCameraGPIO
    {
        public const string SignalPrefix = "signal camIO=";

        private readonly IPКамера camera;
        private readonly List<IGPIOInPin> inPins = new List<IGPIOInPin>();
        private readonly List<IGPIOOutPin> outPins = new List<IGPIOOutPin>();

        public IPCameraGPIO(IPКамера camera)
            : base(camera, 0)
        {
            this.camera = camera;
            построитьПины();
        }

        protected override string строкаНастройки
        {
            get { return "gpio."; }
        }

        public IPКамера Camera
        {
            get { return camera; }
        }

        IIPКамера IIPCameraGPIO.Camera
        {
            get { return camera; }
        }

        public IList<IGPIOInPin> InPins
        {
            get { return inPins; }
        }

        public IList<IGPIOOutPin> OutPins
        {
            get { return outPins; }
        }

        public int NumInPins
        {
            get { return Math.Max(0, получитьНастройкуInt("numinpins")); }
        }

        public int NumOutPins
        {
            get { return Math.Max(0, получитьНастройкуInt("numoutpins")); }
        }

        public bool InPinsEnabled
        {
            get { return NumInPins > 0; }
        }

        public bool OutPinsEnabled
        {
            get { return NumOutPins > 0; }
        }

        public override ТипИсточникаEnum Категория
        {
            get { return camera.Категория; }
        }

        public override МаркерИсточника Маркер
        {
            get { return camera.Маркер; }
        }

        public event Action<IPCameraGPIO> PinsChanged;

        /// <summary>
        /// One pin object per counted pin. An output with an ONVIF relay token is switched through
        /// the camera's ONVIF link, any other through the server.
        /// </summary>
        private void построитьПины()
        {
            foreach (var pin in inPins.Concat<IGPIOPin>(outPins).ToList())
                pin.убратьСебяИзДерева();
            inPins.Clear();
            outPins.Clear();
            // the factory tells the pins' presenter logic (a contact's state in a cell's titles)
            var фабрика = camera.Сервер?.СистемныеОбъекты?.ObjectsFactory ?? new ObjectsFactory();
            for (int i = 0; i < NumInPins; i++)
                inPins.Add(фабрика.CreateGPIOInPin(this, i));
            for (int i = 0; i < NumOutPins; i++)
                outPins.Add(фабрика.CreateGPIOOutPin(this, i, !string.IsNullOrEmpty(получитьНастройку("outpins.[" + i + "].token", null))));
            if (camera.управлениеОтображением != null)
                foreach (var pin in inPins.Concat<IGPIOPin>(outPins))
                    pin.добавитьСебяВДерево();
            var handler = PinsChanged;
            if (handler != null)
                handler(this);
        }

        /// <summary>
        /// A change of a pin count rebuilds the pins; other keys go to the pin they belong to.
        /// </summary>
        public override bool опознатьНастройку(string настройка, string value)
        {
            if (!настройка.StartsWith(строкаНастройки))
                return false;
            string параметр = настройка.Substring(строкаНастройки.Length);
            if (параметр == "numinpins" || параметр == "numoutpins")
            {
                построитьПины();
                OnParameterChanged(параметр, value);
                return true;
            }
            foreach (ПередатчикКомманды pin in inPins.Concat<IGPIOPin>(outPins).OfType<ПередатчикКомманды>())
            {
                if (pin.опознатьНастройку(параметр, value))
                    return true;
            }
            OnParameterChanged(параметр, value);
            return true;
        }

        /// <summary>
        /// Applies a contacts report of this camera: each pin whose bit is set in the change mask
        /// takes its state from the state mask. A report for another camera is ignored.
        /// </summary>
        public void ProcessEvent(IPCameraGPIOEvent evnt)
        {
            if (evnt.CamIndex != camera.ПорядковыйНомер)
                return;
            for (int i = 0; i < inPins.Count; i++)
            {
                var pin = inPins[i] as GPIOPin;
                if (pin != null && (evnt.InputsChangeMask & (1 << i)) != 0)
                    pin.ProcessStateChanged(evnt.InputsState);
            }
            for (int i = 0; i < outPins.Count; i++)
            {
                var pin = outPins[i] as GPIOPin;
                if (pin != null && (evnt.OutputsChangeMask & (1 << i)) != 0)
                    pin.ProcessStateChanged(evnt.OutputsState);
            }
        }

        /// <summary>
        /// All pins back to the unknown state (the connection is lost).
        /// </summary>
        public void ResetStates()
        {
            foreach (var pin in inPins.Concat<IGPIOPin>(outPins).OfType<GPIOPin>())
                pin.ResetState();
        }

        /// <summary>
        /// Asks the server to close (true) or open (false) the relay.
        /// </summary>
        public void SetState(GPIOOutPin pin, bool state)
        {
            int mask = 1 << pin.ПорядковыйНомер;
            var команда = new IPCameraGPIOEvent
            {
                CamIndex = camera.ПорядковыйНомер,
                OutputsState = state ? mask : 0,
                OutputsChangeMask = mask
            };
            camera.Сервер.послатьКомманду(1, SignalPrefix + команда);
        }

        /// <summary>
        /// Describes a camIO signal (the value after "signal camIO=") of a macro in words, with the
        /// names of the camera and of the contacts it switches.
        /// </summary>
        public static string TranslateAndDispatch(string value, IСервер сервер, bool isPlayer)
        {
            IPCameraGPIOEvent команда;
            try
            {
                команда = IPCameraGPIOEvent.Parse(value);
            }
            catch (Exception)
            {
                return SignalPrefix + value;
            }
            var камера = сервер.Видеоустройства[команда.CamIndex] as IPКамера;
            string имяКамеры = камера != null ? камера.ToString() : "камера " + (команда.CamIndex + 1);
            var части = new List<string>();
            for (int i = 0; i < 32; i++)
            {
                int bit = 1 << i;
                if ((команда.OutputsChangeMask & bit) == 0)
                    continue;
                string имяВыхода = камера != null && i < камера.GPIO.OutPins.Count
                    ? камера.GPIO.OutPins[i].Title
                    : "Выход " + (i + 1).ToString(CultureInfo.InvariantCulture);
                части.Add(((команда.OutputsState & bit) != 0 ? "Замкнуть" : "Разомкнуть") + " \"" + имяВыхода + "\"");
            }
            if (части.Count == 0)
                return "Контакты камеры \"" + имяКамеры + "\" без изменений";
            return string.Join(", ", части) + " на камере \"" + имяКамеры + "\"";
        }

        public override string ToString()
        {
            return camera.ToString();
        }
    }

    /// <summary>
    /// A contact of an IP camera in the archive view: it shows the state that the played records
    /// report, and stands for the live pin in the tree.
    /// </summary>
    public abstract class GPIOPinPlayerView : IОбъектВДереве, IИсточникСигнала
    {
        private readonly IGPIOPin pin;
        private bool? state;

        protected GPIOPinPlayerView(IGPIOPin pin)
        {
            this.pin = pin;
        }

        public IGPIOPin Pin
        {
            get { return pin; }
        }

        public bool? State
        {
            get { return state; }
        }

        /// <summary>
        /// Takes the state from a played contacts mask; -1 means no report.
        /// </summary>
        public void ProcessStateChanged(int stateMask)
        {
            bool? newState = stateMask == -1 ? (bool?)null : (stateMask & (1 << pin.Index)) != 0;
            if (newState == state)
                return;
            state = newState;
            Refresh();
        }

        public int Отображение
        {
            get { return pin.Отображение; }
        }

        public Decorators Декораторы
        {
            get { return Decorators.Empty; }
        }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            return new List<КоммандаКонтекстногоМеню>();
        }

        public УправлениеОтображением управлениеОтображением { get; set; }

        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        public IОбъектВДереве ОбъектВПлеере
        {
            get { return this; }
        }

        public IОбъектВДереве ОбъектВРеале
        {
            get { return pin; }
        }

        public void добавитьСебяВДерево()
        {
            var камера = pin.GPIO.Camera as IОбъектВДереве;
            if (камера != null)
                ОбъектВДеревеHelper.добавитьСебяВДерево(камера.ОбъектВПлеере, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        public int ПорядковыйНомер
        {
            get { return pin.ПорядковыйНомер; }
        }

        public Domination.Net.Host Host
        {
            get { return pin.Host; }
        }

        public ТипИсточникаEnum Категория
        {
            get { return pin.Категория; }
        }

        public IСервер Сервер
        {
            get { return pin.Сервер; }
        }

        public МаркерИсточника Маркер
        {
            get { return pin.Маркер; }
        }

        public int CompareTo(object obj)
        {
            var other = obj as IИсточникСигнала;
            return other == null ? 1 : Маркер.CompareTo(other.Маркер);
        }

        public override string ToString()
        {
            return pin.ToString();
        }
    }

    public class GPIOInPinPlayerView : GPIOPinPlayerView
    {
        public GPIOInPinPlayerView(IGPIOInPin pin)
            : base(pin)
        {
        }
    }

    public class GPIOOutPinPlayerView : GPIOPinPlayerView
    {
        public GPIOOutPinPlayerView(IGPIOOutPin pin)
            : base(pin)
        {
        }
    }

    /// <summary>
    /// A contact that a recorded event names but the camera does not report (any more): it keeps
    /// the event's place with a default title.
    /// </summary>
    public abstract class GPIOPinStub : IGPIOPin
    {
        private readonly IIPКамера camera;
        private readonly int index;
        private readonly GPIOPinPlayerView playerView;

        protected GPIOPinStub(IIPКамера camera, int index)
        {
            this.camera = camera;
            this.index = index;
            playerView = new_GPIOPinPlayerView();
        }

        protected abstract GPIOPinPlayerView new_GPIOPinPlayerView();

        public abstract string Title { get; }

        public abstract ТипИсточникаEnum Категория { get; }

        public int Index
        {
            get { return index; }
        }

        public IIPCameraGPIO GPIO
        {
            get { return camera.GPIO; }
        }

        public bool? State
        {
            get { return null; }
        }

        public int ПорядковыйНомер
        {
            get { return index; }
        }

        public Domination.Net.Host Host
        {
            get { return camera.Host; }
        }

        public IСервер Сервер
        {
            get { return camera.Сервер; }
        }

        public МаркерИсточника Маркер
        {
            get { return new РасширенныйМаркерИсточника(camera.Host, index, Категория, camera.ПорядковыйНомер); }
        }

        public int CompareTo(object obj)
        {
            var other = obj as IИсточникСигнала;
            return other == null ? 1 : Маркер.CompareTo(other.Маркер);
        }

        public int Отображение
        {
            get { return camera.Отображение; }
        }

        public Decorators Декораторы
        {
            get { return Decorators.Empty; }
        }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            return new List<КоммандаКонтекстногоМеню>();
        }

        public УправлениеОтображением управлениеОтображением { get; set; }

        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        public IОбъектВДереве ОбъектВПлеере
        {
            get { return playerView; }
        }

        public IОбъектВДереве ОбъектВРеале
        {
            get { return this; }
        }

        /// <summary>
        /// A stub is never shown in the tree.
        /// </summary>
        public void добавитьСебяВДерево()
        {
        }

        public void убратьСебяИзДерева()
        {
        }

        public override string ToString()
        {
            return Title;
        }
    }
}

/*
 * Models a live ВЭРС controller with three loop groups, which are reached either as an array or by
 * a flat index of eight loops per group. It forwards hardware loop state to every group, builds
 * context-menu commands, and sends COMMAND_VERS_SWITCH packets. A switch packet carries the
 * address and an int mask: one bit per loop, plus the 16777216 bit when the loop is being put on
 * duty. Group creation and removal follow the same pattern of marshalling to the owning thread and
 * locking as the other controllers.
 */
using System;
using System.Collections;
using System.Linq;
using HWControllers;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    public class Вэрс : Контроллёр, IВэрс
	{
        public const int Baudrate = 19200;

		public const int ЧИСЛО_ГРУПП = 3;
        /// <summary>
        /// Starts empty and is replaced in the constructor. удалитьГруппы sets it back to an empty
        /// array, so loops and the indexer then see no groups.
        /// </summary>
        ГруппаШлейфов[] группаШлейфов = new ГруппаШлейфов[0];
        IШлейф IВэрс.this[int index]
        {
            get { return this[index]; }
        }
        /// <summary>
        /// The flat index is split as index / 8 for the group and index % 8 for the position; for
        /// example, 13 gives group 1, position 5. The indexer returns null for a negative index, a
        /// missing group, or a position beyond that group's Count.
        /// </summary>
        public Шлейф this[int index]
        {
            get
            {
                if (index < 0) 
                    return null;
                int GrInd = index / 8;
                if (GrInd >= группаШлейфов.Length)
                    return null;
                ГруппаШлейфов group = группаШлейфов[GrInd];
                int numInGroup = index % 8;
                if (numInGroup >= group.Count)
                    return null;
                return group[numInGroup];
            }
        }
        public ГруппаШлейфов[] ГруппаШлейфов
        {
            get { return группаШлейфов; }
        }

        IГруппаШлейфов[] IВэрс.ГруппаШлейфов
        {
            get { var x = ГруппаШлейфов; return x; }
        }

		public HWControllers.TVers vers
		{
			// This cast assumes the underlying controller is a TVers; any other type throws
			// InvalidCastException.
			get { return (HWControllers.TVers)controller; }
		}

        public const string ИМЯ = "ВЭРС";
        public const int кодТипа = 1;
        private ВэрсВПлеере вэрсВПлеере;

		public Вэрс(ГруппаКонтроллёров группаКонтроллёров, int адрес, IОбъектСПравамиНаАрхив объектСПравамиНаАрхив)
            : base(группаКонтроллёров, адрес, объектСПравамиНаАрхив)
		{
            группаШлейфов = new ГруппаШлейфов[ЧИСЛО_ГРУПП];
            вэрсВПлеере = new ВэрсВПлеере(this);
            for (int i = 0; i < группаШлейфов.Length; i++)
                группаШлейфов[i] = new ГруппаШлейфов(this, i);            
        }
        protected override string defaultName
        {
            get
            {
                return ИМЯ + " " + порядковыйНомер;
            }
        }
        public override ТипИсточникаEnum Категория
        {
            get
            {
                return ТипИсточникаEnum.Вэрс;
            }
        }
        public override int Отображение
        {
            get
            {
                    return 20;
            }
        }
        public override IОбъектВДереве ОбъектВПлеере
        {
            get { return вэрсВПлеере; }
        }

        public override System.Collections.Generic.IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var commands = new System.Collections.Generic.List<КоммандаКонтекстногоМеню>();
            // The duty commands appear only when the controller isn't lost and the user has
            // control rights. They are appended after the base class's commands.
            if (!wasLost && МожемУправлять)
            {
                commands.Add(new КоммандаКонтекстногоМеню(ПОСТАВИТЬ, комманда_Поставить, 0));
                commands.Add(new КоммандаКонтекстногоМеню(СНЯТЬ, комманда_Снять, 1));
            }
            return base.ПолучитьКомандыДляКонтекстногоМеню().Concat(commands);
        }
        private void комманда_Поставить(object sender, EventArgs e)
        {
            // 33554431 is 16777216 | 16777215. It is the mask дежурствоШлейф would send with
            // поставить true and bits 0 to 23 set.
            группаКонтроллёров.Сервер.послатьКомманду(
             packetParser.commandConsts.COMMAND_VERS_SWITCH, Адрес.ToString() + " " + 33554431);
        }
        private void комманда_Снять(object sender, EventArgs e)
        {
            // 16777215 has bits 0 to 23 set and bit 24 clear, which is the form the mask takes
            // when поставить is false.
            группаКонтроллёров.Сервер.послатьКомманду(
             packetParser.commandConsts.COMMAND_VERS_SWITCH, Адрес.ToString() + " " + 16777215);
        }

        protected override void controller_stateChange()
        {
            base.controller_stateChange();
            // Every group gets the same whole loop state from the controller and picks out its own
            // loops.
            if (!wasLost && МожемПодключиться)
            {
                for (int i = 0; i < группаШлейфов.Length; i++)
                    группаШлейфов[i].изменитьСостояние(vers.VersShlafes);
            }
        }

        protected override void создатьГруппы()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                // Old groups are disposed before the array is replaced, so no stale group stays
                // subscribed.
                for (int i = 0; i < группаШлейфов.Length; i++)
                    группаШлейфов[i].Dispose();
                группаШлейфов = new ГруппаШлейфов[ЧИСЛО_ГРУПП];
                for (int i = 0; i < группаШлейфов.Length; i++)
                    группаШлейфов[i] = new ГруппаШлейфов(this, i);
            }
            добавитьГруппыВДерево();
        }
        public override void добавитьГруппыВДерево()
        {
            var invoke = Сервер.СистемныеОбъекты.synchronizeInvoke;
            if (invoke.InvokeRequired)
            {
                invoke.BeginInvoke((Action)добавитьГруппыВДерево, null);
                return;
            }
            using (TimedLock.Lock(SyncRoot))
            {
                for (int i = 0; i < группаШлейфов.Length; i++)
                    группаШлейфов[i].добавитьСебяВДерево();
            }
        }
        public override void убратьГруппыИзДерева()
        {
            var invoke = Сервер.СистемныеОбъекты.synchronizeInvoke;
            if (invoke.InvokeRequired)
            {
                invoke.BeginInvoke((Action)убратьГруппыИзДерева, null);
                return;
            }
            using (TimedLock.Lock(SyncRoot))
            {
                for (int i = 0; i < группаШлейфов.Length; i++)
                    группаШлейфов[i].убратьСебяИзДерева();
            }
        }
        protected override void удалитьГруппы()
        {
            var invoke = Сервер.СистемныеОбъекты.synchronizeInvoke;
            if (invoke.InvokeRequired)
            {
                invoke.BeginInvoke((Action)удалитьГруппы, null);
                return;
            }
            using (TimedLock.Lock(SyncRoot))
            {
                убратьГруппыИзДерева();
                for (int i = 0; i < группаШлейфов.Length; i++)
                    группаШлейфов[i].Dispose();
                группаШлейфов = new ГруппаШлейфов[0];
            }
        }

        /// <summary>
        /// Only keys that start with "[" after the prefix go to the groups, and the first group to
        /// accept one stops the search. As with Адам, every prefixed key counts as handled.
        /// </summary>
        public override bool опознатьНастройку(String настройка, String value)
        {
            if (настройка.StartsWith(строкаНастройки))
            {
                if (base.опознатьНастройку(настройка, value))
                    return true;
                настройка = настройка.Substring(строкаНастройки.Length);
                if (настройка.StartsWith("["))
                {
                    for (int i = 0; i < группаШлейфов.Length; i++)
                    {
                        if (группаШлейфов[i].опознатьНастройку(настройка, value))
                            return true;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Each int in the list is a loop number and sets bit 1 &lt;&lt; number. For example, loops
        /// 0 and 3 with поставить true give 16777216 | 1 | 8 = 16777225, which is sent as
        /// "&lt;address&gt; 16777225".
        /// </summary>
        public void дежурствоШлейф(ArrayList шлейфы, bool поставить)
        {
            if (IsLost || !МожемУправлять)
                return;
            // 16777216 is 1 << 24. With поставить false only the loop bits are sent.
            int mask = поставить ? 16777216 : 0;
            foreach (int actuator in шлейфы)
                mask |= (1 << actuator);

            группаКонтроллёров.Сервер.послатьКомманду(packetParser.commandConsts.COMMAND_VERS_SWITCH, Адрес + " " + mask);
        }
        public void дежурствоШлейф(int шлейф, bool поставить)
        {
            if (IsLost || !МожемУправлять)
                return;
            int mask = поставить ? 16777216 : 0;
            mask |= (1 << шлейф);

            группаКонтроллёров.Сервер.послатьКомманду(packetParser.commandConsts.COMMAND_VERS_SWITCH, Адрес + " " + mask);
        }
        /// <summary>
        /// Each int in the list is an index into группаШлейфов; an index outside it throws
        /// IndexOutOfRangeException. Loop bits come from each loop's ПорядковыйНомер, not from its
        /// position in the group.
        /// </summary>
        public void дежурствоГруппу(ArrayList группыШлейфов, bool поставить)
        {
            if (IsLost || !МожемУправлять)
                return;
            int mask = поставить ? 16777216 : 0;
            foreach (int group in группыШлейфов)
                foreach (Шлейф шлейф in группаШлейфов[group])
                    mask |= (1 << шлейф.ПорядковыйНомер);

            группаКонтроллёров.Сервер.послатьКомманду(packetParser.commandConsts.COMMAND_VERS_SWITCH, Адрес + " " + mask);
        }
        public void дежурствоГруппу(ГруппаШлейфов шлейфы, bool поставить)
        {
            if (IsLost || !МожемУправлять)
                return;
            int mask = поставить ? 16777216 : 0;
            foreach (Шлейф шлейф in шлейфы)
                mask |= (1 << шлейф.ПорядковыйНомер);

            группаКонтроллёров.Сервер.послатьКомманду(packetParser.commandConsts.COMMAND_VERS_SWITCH, Адрес + " " + mask);
        }

        public override IEnumerator GetEnumerator()
        {
            // A lost controller enumerates nothing; otherwise it enumerates the loop groups in
            // array order.
            if (IsLost)
                return new ArrayList().GetEnumerator();
            else
                return ГруппаШлейфов.GetEnumerator();
        }
        public override КонтролёрЗаглушка создатьЗаглушку()
        {
            return new ВэрсЗаглушка((Domination.Net.Host)Host, порядковыйНомер) { Имя = ToString() };
        }

        public const string ПОСТАВИТЬ = "Поставить на дежурство";
        public const string СНЯТЬ = "Снять с дежурства";
    }
}

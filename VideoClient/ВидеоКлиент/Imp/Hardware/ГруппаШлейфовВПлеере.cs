/*
 * Wraps a live ГруппаШлейфов for the archive view. Indexing and enumeration hand out each loop's
 * playback object, while name, numbers, marker and host come from the live group, and rights and
 * server come from the ВэрсВПлеере. изменитьСостояние takes a controller-wide array of loop states
 * and gives each loop its own entry by global number. The tree methods place the group under the
 * вэрс node, and on removal they take its loops out before the group itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HWControllers;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// A group of alarm loops of a ВЭРС controller as the archive view shows it: the live group's
    /// loops, each as its archive object; the states come from the controller's archive records.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
    public class ГруппаШлейфовВПлеере : IГруппаШлейфов, IОбъектВДереве, IОбъектСУровнемДоступа
    {
        private readonly ГруппаШлейфов группа;
        private readonly ВэрсВПлеере вэрс;
        private УправлениеОтображением _управлениеОтображением;

        public ГруппаШлейфовВПлеере(ГруппаШлейфов группа, ВэрсВПлеере вэрс)
        {
            this.группа = группа;
            this.вэрс = вэрс;
        }

        public ВэрсВПлеере ВэрсВПлеере { get { return вэрс; } }

        public string Название { get { return группа.Название; } }

        public IШлейф this[int index]
        {
            get
            {
                var шлейф = группа[index];
                // A missing loop stays null. Otherwise the live loop is cast to IОбъектВДереве to
                // reach its playback object, so every loop of the group must implement that
                // interface.
                return шлейф == null ? null : (IШлейф)((IОбъектВДереве)шлейф).ОбъектВПлеере;
            }
        }

        /// <summary>
        /// The controller's loop states are indexed by the global loop number (group * 8 + loop).
        /// </summary>
        public void изменитьСостояние(SVersShlafe[] shlafes, DateTime time)
        {
            for (int i = 0; i < группа.Count; i++)
            {
                // If ЧИСЛО_ШЛЕЙФОВ is 8, loop 3 of group 2 reads shlafes[2 * 8 + 3] = shlafes[19].
                int номер = ПорядковыйНомер * ГруппаШлейфов.ЧИСЛО_ШЛЕЙФОВ + i;
                var шлейф = this[i] as ШлейфВПлеере;
                // A loop that is not a ШлейфВПлеере, or a number past the end of a short array, is
                // skipped without an exception.
                if (шлейф != null && номер < shlafes.Length)
                    шлейф.изменитьСостояние(shlafes[номер], time);
            }
        }

        #region ICollection

        public int Count { get { return группа.Count; } }
        public bool IsSynchronized { get { return группа.IsSynchronized; } }
        public object SyncRoot { get { return группа.SyncRoot; } }

        public void CopyTo(Array array, int index)
        {
            // Copies whatever GetEnumerator yields, in the same order, starting at index; the
            // array must have room for Count items from there.
            foreach (var шлейф in this)
                array.SetValue(шлейф, index++);
        }

        public IEnumerator GetEnumerator()
        {
            return new PlayersObjectsEnumerator(группа.GetEnumerator());
        }

        #endregion

        #region IИсточникСигнала

        public int ПорядковыйНомер { get { return группа.ПорядковыйНомер; } }
        public int Адрес { get { return группа.Адрес; } }
        public Domination.Net.Host Host { get { return группа.Host; } }
        public ТипИсточникаEnum Категория { get { return группа.Категория; } }
        /// <summary>
        /// The server is read through the вэрс's explicit IИсточникСигнала implementation, not from
        /// the live group.
        /// </summary>
        public IСервер Сервер { get { return ((IИсточникСигнала)вэрс).Сервер; } }
        public МаркерИсточника Маркер { get { return группа.Маркер; } }
        public int CompareTo(object obj) { return группа.CompareTo(obj); }

        #endregion

        #region права

        /// <summary>
        /// Every rights member returns the вэрс's value, so a group never has rights of its own.
        /// </summary>
        public int Уровень_доступа { get { return вэрс.Уровень_доступа; } }
        public IДоступ Права { get { return вэрс.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return вэрс.ПолитикаБезопасности; } }
        public bool МожемПодключиться { get { return вэрс.МожемПодключиться; } }
        public bool МожемНастраивать { get { return вэрс.МожемНастраивать; } }
        public bool МожемВоспроизводить { get { return вэрс.МожемВоспроизводить; } }
        public bool МожемУправлять { get { return вэрс.МожемУправлять; } }

        #endregion

        #region дерево

        public int Отображение { get { return группа.Отображение; } }
        /// <summary>
        /// The group shows no decorators and offers an empty context menu; its icon index is the
        /// live group's.
        /// </summary>
        Decorators IОбъектВДереве.Декораторы { get { return Decorators.Empty; } }
        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню() { return new List<КоммандаКонтекстногоМеню>(); }

        public УправлениеОтображением управлениеОтображением
        {
            get { return _управлениеОтображением; }
            set { _управлениеОтображением = value; }
        }

        public void Refresh()
        {
            // Refresh does nothing while управлениеОтображением is null, as it is after
            // убратьСебяИзДерева.
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        /// <summary>
        /// The playback object is the group itself and the real object is the wrapped
        /// ГруппаШлейфов, so both sides of the pair can be reached from here.
        /// </summary>
        public IОбъектВДереве ОбъектВПлеере { get { return this; } }
        public IОбъектВДереве ОбъектВРеале { get { return группа; } }

        public void добавитьСебяВДерево()
        {
            // The group is placed under the вэрс node.
            ОбъектВДеревеHelper.добавитьСебяВДерево(вэрс, this);
        }

        /// <summary>
        /// Takes the group and its loops out of the tree.
        /// </summary>
        public void убратьСебяИзДерева()
        {
            // Loops leave the tree before the group. The display manager is cleared last, so later
            // Refresh calls do nothing.
            foreach (IОбъектВДереве шлейф in this)
                шлейф.убратьСебяИзДерева();
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
            управлениеОтображением = null;
        }

        #endregion

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return группа.ToString();
        }
    }
}

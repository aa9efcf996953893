/*
 * Archive-view twin of a journal. It forwards identity, rights and tree display to the live
 * journal it wraps and keeps only its own play filter. A filter change is applied only when the
 * value differs and playing is allowed; it then tells the server's player to select the log (any
 * filter except Ничего), reapplies the player's filter, raises СменаФильтра and refreshes the
 * display. The context menu flips between Всё and Ничего, and the tree parent is the player when
 * it is a tree object, otherwise the server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The server's journal as the archive view shows it: its filter says whether the journal
    /// records of the archive are played (the player's log selection); name, rights and marker are
    /// the live journal's.
    /// </summary>
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СложныйОбъектConverter))]
    public class ЖурналВПлеере : IОбъектВДереве, IИсточникСигнала, IОбъектСУровнемДоступа, IОбъектСФильтром, IDisposable
    {
        private readonly IЖурнал журнал;
        /// <summary>
        /// Starts at Ничего, so the archive's journal records are not played until a filter is
        /// chosen.
        /// </summary>
        private ФильтрПростойEnum фильтр = ФильтрПростойEnum.Ничего;
        private Decorators decorators;

        public ЖурналВПлеере(IЖурнал журнал)
        {
            this.журнал = журнал;
        }

        [Description("Воспроизводить ли журнал сервера из архива")]
        [Category("Воспроизведение")]
        [System.ComponentModel.DisplayName("Фильтр")]
        public ФильтрПростойEnum Фильтр
        {
            get { return фильтр; }
            set
            {
                // An unchanged value or a missing play right leaves the filter as it is, with no
                // event and no refresh.
                if (фильтр == value || !МожемВоспроизводить)
                    return;
                фильтр = value;
                var плеер = Сервер.Плеер;
                if (плеер != null)
                {
                    // For example, Всё gives SelectLog(true) and Ничего gives SelectLog(false);
                    // SetFilter then applies the change.
                    плеер.SelectLog(фильтр != ФильтрПростойEnum.Ничего);
                    плеер.SetFilter();
                }
                if (СменаФильтра != null)
                    СменаФильтра(this);
                Refresh();
            }
        }

        /// <summary>
        /// The setter goes through Фильтр, so the same checks and notifications apply.
        /// </summary>
        public ФильтрОбщий ФильтрОбъекта
        {
            get { return фильтр; }
            set { Фильтр = value; }
        }

        public event СменаФильтраHandler СменаФильтра;

        #region живого журнала

        public int ПорядковыйНомер { get { return журнал.ПорядковыйНомер; } }
        public Domination.Net.Host Host { get { return журнал.Host; } }
        public ТипИсточникаEnum Категория { get { return журнал.Категория; } }
        public IСервер Сервер { get { return журнал.Сервер; } }
        public МаркерИсточника Маркер { get { return журнал.Маркер; } }
        public int CompareTo(object obj) { return журнал.CompareTo(obj); }

        public int Уровень_доступа { get { return журнал.Уровень_доступа; } }
        public IДоступ Права { get { return журнал.Права; } }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return журнал.ПолитикаБезопасности; } }
        /// <summary>
        /// In the archive view, being able to connect means being able to play.
        /// </summary>
        public bool МожемПодключиться { get { return МожемВоспроизводить; } }
        public bool МожемНастраивать { get { return журнал.МожемНастраивать; } }
        public bool МожемВоспроизводить { get { return журнал.МожемВоспроизводить; } }
        public bool МожемУправлять { get { return журнал.МожемУправлять; } }

        #endregion

        #region дерево

        public int Отображение { get { return журнал.Отображение; } }

        Decorators IОбъектВДереве.Декораторы
        {
            // Created on first access and kept afterwards.
            get { return decorators ?? (decorators = DecoratorsFactory.createDecorators(this)); }
        }

        public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var команды = new List<КоммандаКонтекстногоМеню>();
            if (!МожемВоспроизводить)
                return команды;
            // Only the opposite command is offered: Всё while the filter is anything else, and
            // Ничего once it is Всё.
            if (фильтр != ФильтрПростойEnum.Всё)
                команды.Add(new КоммандаКонтекстногоМеню("Всё", (s, e) => Фильтр = ФильтрПростойEnum.Всё, 0));
            else
                команды.Add(new КоммандаКонтекстногоМеню("Ничего", (s, e) => Фильтр = ФильтрПростойEnum.Ничего, 1));
            return команды;
        }

        public УправлениеОтображением управлениеОтображением { get; set; }

        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        public IОбъектВДереве ОбъектВПлеере { get { return this; } }
        public IОбъектВДереве ОбъектВРеале { get { return журнал; } }

        public void добавитьСебяВДерево()
        {
            // The server's player is the parent when it is a tree object; otherwise the server is.
            ОбъектВДеревеHelper.добавитьСебяВДерево(Сервер.Плеер as IОбъектВДереве ?? Сервер, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        #endregion

        public void Dispose()
        {
            // Dispose only drops the СменаФильтра handlers.
            СменаФильтра = null;
        }

        public override string ToString()
        {
            return журнал.ToString();
        }
    }
}

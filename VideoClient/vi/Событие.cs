using System;
using System.Collections.Generic;

namespace vi
{
    /// <summary>
    /// An entry of the client's log: when, what kind, the text, where it came from and the actions
    /// the user may take on it.
    /// </summary>
    public class Событие
    {
        /// <summary>
        /// A plain message (Информация).
        /// </summary>
        public Событие(string описание)
            : this(описание, ТипСобытияEnum.Информация, null, null)
        {
        }

        public Событие(string описание, ТипСобытияEnum типСобытия)
            : this(описание, типСобытия, null, null)
        {
        }

        public Событие(string описание, ТипСобытияEnum типСобытия, МаркерИсточника маркерИсточника)
            : this(описание, типСобытия, маркерИсточника, null)
        {
        }

        public Событие(string описание, ТипСобытияEnum типСобытия, МаркерИсточника маркерИсточника, List<NamedAction> действия)
        {
            Дата = DateTime.Now;
            Описание = описание;
            ТипСобытия = типСобытия;
            МаркерИсточника = маркерИсточника;
            Действия = действия ?? new List<NamedAction>();
        }

        public DateTime Дата { get; private set; }
        public string Описание { get; private set; }
        public ТипСобытияEnum ТипСобытия { get; private set; }
        public МаркерИсточника МаркерИсточника { get; private set; }
        public List<NamedAction> Действия { get; private set; }

        public override string ToString()
        {
            return МаркерИсточника == null
                ? ТипСобытия + "\t" + Описание
                : ТипСобытия + "\t" + МаркерИсточника + "\t" + Описание;
        }
    }

    /// <summary>
    /// An action offered with a log entry, under the name the user sees.
    /// </summary>
    public class NamedAction
    {
        public NamedAction(string name, Action action)
        {
            Name = name;
            Action = action;
        }

        public string Name { get; private set; }
        public Action Action { get; private set; }
    }
}

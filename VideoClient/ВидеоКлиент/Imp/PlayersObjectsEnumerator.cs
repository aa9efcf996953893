/*
 * Wraps another enumerator and passes its MoveNext and Reset through unchanged, but Current
 * replaces each IОбъектВДереве with its ОбъектВПлеере and leaves other items as they are.
 */
using System.Collections;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Истинный Enumerator IОбъектВДереве
    /// </summary>
    public class PlayersObjectsEnumerator : IEnumerator
    {
        public PlayersObjectsEnumerator(IEnumerator enumerator)
        {
            this.enumerator = enumerator;
        }

        public void Reset()
        {
            enumerator.Reset();
        }

        public object Current
        {
            get
            {
                // The substitution runs on every read of Current and is not cached.
                object current = enumerator.Current;
                return current is IОбъектВДереве
                        ? ((IОбъектВДереве)current).ОбъектВПлеере
                        : current;
            }
        }

        public bool MoveNext()
        {
            return enumerator.MoveNext();
        }


        private IEnumerator enumerator;
    }
}

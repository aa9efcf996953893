/*
 * Exception for a recognition channel that stopped, carrying the channel number, a text naming the
 * point where it stopped, the underlying exception and a flag for a library failure. The
 * underlying exception is not handed to the base class as InnerException; it appears only in the
 * ToString text.
 */
using System;

namespace Alrelin.Auto.Core.Exeptions
{
    public class RecognizeException:Exception
    {
        int _channel;
        public int Channel
        {
            get { return _channel; }
        }

        string _entry;

        Exception _baseEx;

        bool _megaLibError;

        public bool IsMegaLibError
        {
            get
            {
                return _megaLibError;
            }
        }

        /// <summary>
        /// Defaults the library-error flag to true.
        /// </summary>
        public RecognizeException(int channel, string entry, Exception baseEx)
            :this(channel, entry, baseEx, true)
        {

        }
        
        public RecognizeException(int channel, string entry, Exception baseEx, bool megaLibError)
            :base(string.Format("Поток распознавания {0} прерван в точке {1}", channel, entry))
        {
            _channel = channel;
            _entry = entry; 
            _baseEx = baseEx;
            _megaLibError = megaLibError;
        }

        public override string ToString()
        {
            // Replaces the default text, so the output holds this summary and the inner
            // exception's own text but not this exception's stack trace.
            return string.Format("Поток распознавания {0} прерван в точке {1}. Ошибка библиотеки:{2}\r\nВнутренняя ошибка : {3}", _channel, _entry, _megaLibError, _baseEx);
        }
    }
}

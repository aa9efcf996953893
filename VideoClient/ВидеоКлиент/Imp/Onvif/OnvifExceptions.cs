/*
 * Declares two unrelated exception families for ONVIF work, both deriving directly from
 * System.Exception: one rooted at OnvifException and one rooted at OnvifCameraException. Because
 * neither root derives from the other, a catch for one family never catches a type from the other.
 * Every class only forwards the three usual constructor shapes to its base and adds no state of
 * its own.
 */
using System;

namespace ВидеоКлиент.Imp.Onvif
{
    // согласование возможностей
    public class OnvifException : Exception
    {
        public OnvifException()
            : base()
        {
        }

        public OnvifException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Passing the cause along as InnerException keeps the original error and its stack trace
        /// reachable after wrapping.
        /// </summary>
        public OnvifException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    // недостаточно информации
    public class LackOfOnvifInformation : OnvifException
    {
        /// <summary>
        /// This type sits under OnvifException, so a catch of OnvifException handles it, but a
        /// catch of OnvifCameraException does not.
        /// </summary>
        public LackOfOnvifInformation()
            : base()
        {
        }

        public LackOfOnvifInformation(string message)
            : base(message)
        {
        }

        public LackOfOnvifInformation(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    // Не поддерживается в ОС
    public class OnvifNotSupportedException : OnvifException
    {
        /// <summary>
        /// This type is a different class from OnvifCameraNotSupportedException, which sits under
        /// the camera family, so a catch written for one of them never handles the other.
        /// </summary>
        public OnvifNotSupportedException()
            : base()
        {
        }

        public OnvifNotSupportedException(string message)
            : base(message)
        {
        }

        public OnvifNotSupportedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }


    // базовый класс для ошибки при работе с камерой
    // не указывать в catch - базовый тип
    public class OnvifCameraException : Exception
    {

        /// <summary>
        /// This is the root of the camera family and does not derive from OnvifException, so
        /// handlers for that type miss every class below.
        /// </summary>
        public OnvifCameraException()
            : base()
        {
        }

        public OnvifCameraException(string message)
            : base(message)
        {
        }

        public OnvifCameraException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    // ошибка связи с камерой
    public class OnvifCameraTimeoutException : OnvifCameraException
    {
        public OnvifCameraTimeoutException()
            : base()
        {
        }

        public OnvifCameraTimeoutException(string message)
            : base(message)
        {
        }

        public OnvifCameraTimeoutException(string message, Exception inner)
            : base(message, inner)
        {
        }

    }

    // Ошибка соединения
    public class OnvifCameraProtocolException : OnvifCameraException
    {
        public OnvifCameraProtocolException()
            : base()
        {
        }

        public OnvifCameraProtocolException(string message)
            : base(message)
        {
        }

        public OnvifCameraProtocolException(string message, Exception inner)
            : base(message, inner)
        {
        }

    }

    // Не поддерживается камерой
    public class OnvifCameraNotSupportedException : OnvifCameraException
    {
        public OnvifCameraNotSupportedException()
            : base()
        {
        }

        public OnvifCameraNotSupportedException(string message)
            : base(message)
        {
        }

        public OnvifCameraNotSupportedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    // Ошибка авторизации
    public class OnvifAuthorizeException : OnvifCameraException
    {
        /// <summary>
        /// Like its siblings, this class carries no extra fields, so callers can tell the cases
        /// apart only by type and message.
        /// </summary>
        public OnvifAuthorizeException()
            : base()
        {
        }

        public OnvifAuthorizeException(string message)
            : base(message)
        {
        }

        public OnvifAuthorizeException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

}

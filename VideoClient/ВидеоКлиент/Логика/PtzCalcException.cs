/*
 * Wraps a MinSquareImport.ErrorCodes value and an optional operation description, and builds a
 * Russian error text from both in Message.
 */
using System;
using ErrorCodes = ВидеоКлиент.Логика.MinSquareImport.ErrorCodes;

namespace ВидеоКлиент.Логика
{
    public class PtzCalcException : Exception
    {
        private string operationDescription;
        private ErrorCodes errorCode;

        public PtzCalcException(string operationDescription, ErrorCodes errorCode)
        {
            this.operationDescription = operationDescription;
            this.errorCode = errorCode;
        }

        public PtzCalcException(ErrorCodes errorCode) : this(null, errorCode)
        { }

        /// <summary>
        /// If the description contains "{0}", the error text is formatted into it. For example,
        /// "Расчёт PTZ: {0}" with TOO_LITTLE_POINTS gives "Расчёт PTZ: Недостаточно точек для
        /// расчёта". Without a placeholder, the text is appended and a period is added. With a null
        /// description, only the text is returned.
        /// </summary>
        public override string Message
        {
            get { 
                var errorMessage = getErrorMessage();
                if (operationDescription != null) {
                    if (operationDescription.IndexOf("{0}") >= 0)
                        return string.Format(operationDescription, errorMessage);
                    return operationDescription + errorMessage + ".";
                } 
                return errorMessage;
            }
        }

        /// <summary>
        /// Maps each known code to fixed Russian text. Any code not listed, including new enum
        /// members, falls through to the generic text below.
        /// </summary>
        private string getErrorMessage() {
            switch (errorCode)
            {
                case ErrorCodes.TOO_LITTLE_POINTS:
                    return "Недостаточно точек для расчёта";
                case ErrorCodes.ALGORITM_NO_NOT_FOUND:
                    return "Алгоритм расчёта не найден";
                case ErrorCodes.TRANSFORMATION_NOT_FOUND:
                    return "Преобразование не найдено";
                case ErrorCodes.UNCORRECT_ALGORITM_NO:
                    return "Неверный номер алгоритма расчёта";
                case ErrorCodes.NULL_POINTER:
                    return "Неверный указатель";
                case ErrorCodes.OUT_OF_MEMORY:
                    return "Недостататочно памяти";
            }
            return "Неизвестная ошибка";
        }
    }
}

/*
 * An exception for an HTTP response status, derived from OnvifCameraException. Its message is
 * fixed text for common status codes and the caller's message otherwise, while StatusCode keeps
 * the raw number.
 */
using ВидеоКлиент.Imp.Onvif;

namespace ВидеоКлиент.utils.Dialogs
{
    public class HttpStatusException : OnvifCameraException
    {
        public int StatusCode { get; private set; }

        /// <summary>
        /// For a listed code the caller's message is discarded: HttpStatusException(404, "x")
        /// passes "Неверный URL" to the base constructor and stores 404 in StatusCode.
        /// </summary>
        public HttpStatusException(int status, string message)
            : base(HttpStatusMessage(status, message))
        {
            StatusCode = status;
        }

        /// <summary>
        /// Must be static because it runs inside the base constructor call, before the instance
        /// exists. It covers 200-206, 300-305, 307, 400-415 and 500-505, with some texts in English
        /// and others in Russian.
        /// </summary>
        private static string HttpStatusMessage(int statusCode, string defaultMessage)
        {
            switch (statusCode)
            {
                case 200:
                    return "OK";
                case 201:
                    return "Created";
                case 202:
                    return "Accepted";
                case 203:
                    return "Non-Authoritative Information";
                case 204:
                    return "Нет содержимого";
                case 205:
                    return "Reset Content";
                case 206:
                    return "Partial Content";
                case 300:
                    return "Multiple Choices";
                case 301:
                    return "Moved Permanently";
                case 302:
                    return "Found";
                case 303:
                    return "See Other";
                case 304:
                    return "Not Modified";
                case 305:
                    return "Use Proxy";
                case 307:
                    return "Temporary Redirect";
                case 400:
                    return "Некорректный запрос";
                case 401:
                    return "В доступе отказано. Нет авторизации.";
                case 402:
                    return "Требуется оплата";
                case 403:
                    return "Доступ запрещен";
                case 404:
                    return "Неверный URL";
                case 405:
                    return "Недопустимый метод";
                case 406:
                    return "Неприемлемый запрос";
                case 407:
                    return "Необходима регистрация на Proxy-сервере";
                case 408:
                    return "Время обработки запроса истекло";
                case 409:
                    return "Конфликт";
                case 410:
                    return "Ресурса больше нет";
                case 411:
                    return "Необходимо указать длину";
                case 412:
                    return "Не выполнено предварительное условие";
                case 413:
                    return "Запрашиваемый элемент слишком велик";
                case 414:
                    return "Идентификатор ресурса в запросе слишком длинный";
                case 415:
                    return "Неподдерживаемый тип устройства";
                case 500:
                    return "Внутренняя ошибка сервера";
                case 501:
                    return "Невыполнимо";
                case 502:
                    return "Дефект шлюза";
                case 503:
                    return "Служба недоступна";
                case 504:
                    return "Время прохождения через шлюз истекло";
                case 505:
                    return "Неподдерживаемая версия HTTP";
                // Any other code, such as 306, 418 or a negative number, returns defaultMessage
                // unchanged, even when it is null.
                default:
                    return defaultMessage;
            }
        }
    }
}

namespace ВидеоКлиент
{
    /// <summary>
    /// Message texts of the client model; {0} takes the server, storage or user in question.
    /// Shown through главнаяФорма.res_GetString where the form may give a localized text.
    /// </summary>
    public static class Сообщение
    {
        public const string ВходПользователя = "Вход пользователя {0}";
        public const string ВходНаСерверОтклонён = "Сервер \"{0}\" не принял имя пользователя или пароль.";
        public const string СерверУжеПодключается = "Сервер \"{0}\" уже подключается.";
        public const string СерверУжеПодключён = "Сервер \"{0}\" уже подключён.";
        public const string ХранилищеУжеПодключёно = "Хранилище \"{0}\" уже подключено.";
        public const string НеобходимПерезапуск = "Для применения изменений необходим перезапуск сервера {0}.";
        public const string ОшибкаПриРаботеСоЗвуком = "Ошибка при работе со звуком";
        public const string ПутьДляСнимковНеЗадан = "Путь для сохранения снимков не задан.";
    }
}

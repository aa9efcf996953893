using System;
using HWControllers;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// One record of a server's journal as the server sends it (LogEventArgs: who, from where,
    /// which command with which value, when), described in words by СобытиеЖурнала.
    /// </summary>
    public class СобытиеЖурналаСервера : СобытиеЖурнала
    {
        public СобытиеЖурналаСервера(LogEventArgs args, IСервер сервер, bool isPlayer)
            : base(args.Host, args.Login, Utils.TimeConverter.timeIndex2time(args.Time), ТипСобытияEnum.Информация, сервер)
        {
            Команда = args.Command;
            Описание = построитьОписание(args.Command, args.Value, сервер, isPlayer);
        }

        public byte Команда { get; private set; }
    }
}

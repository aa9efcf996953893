/*
 * Declares a connected server in the tree. It exposes system objects, a log system, security
 * policies, video, audio and I/O device groups, users, a journal and a log callback event. It also
 * reports a time offset, input counts, whether changes are allowed, whether only time sync
 * applies, the overwrite position and a local endpoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using vi;
using ВидеоКлиент.Imp.Hardware;

namespace ВидеоКлиент.Imp
{
    public interface IСервер : IСерверПлеера, IОбъектВДереве, IEnumerable, ITimeService
    {
        СистемныеОбъекты СистемныеОбъекты { get; }
        ILogSystem LogSystem { get; }
        ПолитикиБезопасности ПолитикиБезопасности { get; }
        IГруппаКамер Видеоустройства { get; }
        IГруппаЗвуков Аудиоустройства { get; }
        IIODevices IODevices { get; }
        IEnumerable<IПользователь> Пользователи { get; }
        IЖурнал Журнал { get; }
        event Clients.OnLogCallback OnLogEventCallback;
        int timeOffset { get; }
        bool ИзмененияРазрешены { get; }
        void OnИзменениеНастроекБезопасности();

        /// <summary>
        /// Получить общее число аудиовходов, не учитывая IP-камер
        /// </summary>
        int ОбщееЧислоАудиовходовИсключаяIPКамеры { get; }
        int ОбщееЧислоВидеоВходов { get; }
        int ЧислоIPКамер { get; }
        bool ТолькоПодводкаВремени { get; }
        DateTime ПозицияПерезаписи { get; }
        /// <summary>
        /// The property is spelled LocalEndPoit, and every implementation and caller must use that
        /// exact spelling.
        /// </summary>
        IPEndPoint LocalEndPoit { get; }
    }
}

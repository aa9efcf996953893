/*
 * Declares frame-output and sound-output dispatcher classes that have no members.
 */
using ВидеоКлиент.Imp;
using vi;
using Clients;
using Domination.VideoOutput;
using Domination.Net;

namespace ВидеоКлиент.Логика
{
    public class ДиспетчерВыводаКадров
    {
    }

    public class ДиспетчерВыводаЗвука
    {
    }
}

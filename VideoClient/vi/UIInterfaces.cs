/*
 * A timer contract raising Tick, and an object exposing an integer Номер.
 */
using System;
using Clients;

namespace vi
{
    public interface IТаймер
    {
        event EventHandler Tick;
    }

    public interface IИзвёрткаСАдресом
    {
        int Номер {get;}
    }
}

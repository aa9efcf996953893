/*
 * Builds packet interaction managers of a requested type through reflection and passes the stored
 * server to that type's constructor.
 */
using System;

namespace ВидеоКлиент.Imp
{
    public class PacketsInteractionManagerFactory
    {
        private readonly Сервер _server;

        public PacketsInteractionManagerFactory(Сервер server)
        {
            _server = server;
        }

        public IServerOnvifPacketsInteractionManager GetInteractionManager<T>()
            where T : IServerOnvifPacketsInteractionManager
        {
            // Activator picks the constructor that accepts a single Сервер argument and throws if
            // T has none.
            return (IServerOnvifPacketsInteractionManager)Activator.CreateInstance(typeof(T), _server);
        }
    }
}

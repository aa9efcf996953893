/*
 * COM interfaces for one video server and for the manager that holds the server list. IServer
 * reports host, name, time, connection state and cameras, and raises Connected and Disconnected;
 * IServer2 makes time settable and IServer3 adds Flush. IServer2 and IServer3 change the event
 * delegate type so handlers receive the newer interface, which is why IServer2Handler and
 * IServer3Handler sit beside them. IServersManager adds, removes and lists servers by HOST.
 * IServersManager2 adds addServer2, a connected-server list and a state-change event matching
 * IServersManagerEvents.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Domination
{
    #region IServer

    [GuidAttribute("26BA8057-C062-4278-BC89-691EEF58DFE2"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IServer
    {
        HOST Host { get; }

        /// <summary>
        /// Read-only here; IServer2 and IServer3 redeclare it with a setter.
        /// </summary>
        long time { get; }

        string Name { get; }

        ConnectionState State { get; }

        /// <summary>
        /// The enumerator is untyped; this interface does not fix the type of its items.
        /// </summary>
        IEnumerator Cameras { get; }

        event IServerHandler Connected;

        event IServerHandler Disconnected;
    }

    [GuidAttribute("09091B96-A9B3-4dca-9CAB-8A74F5A81988"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IServer2 : IServer
    {
        new HOST Host { get; }

        new long time { get; set; }

        new string Name { get; }

        new ConnectionState State { get; }

        new IEnumerator Cameras { get; }

        /// <summary>
        /// Same event names as in IServer but with IServer2Handler, so handlers get the server as
        /// IServer2 without a cast.
        /// </summary>
        new event IServer2Handler Connected;

        new event IServer2Handler Disconnected;
    }

    public delegate void IServer2Handler(IServer2 server);

    [GuidAttribute("125931E8-E2A4-478d-A37B-B502C9A7EE70"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IServer3 : IServer2
    {
        new HOST Host { get; }

        new long time { get; set; }

        new string Name { get; }

        new ConnectionState State { get; }

        new IEnumerator Cameras { get; }

        new event IServer3Handler Connected;

        new event IServer3Handler Disconnected;

        ErrorCodes Flush();
    }

    public delegate void IServer3Handler(IServer3 server);

    public delegate void IServerHandler(IServer server);

    #endregion

    #region IServersManager

    /// <summary>
    /// Предоставляет доступ к управлению сервера.
    /// </summary>
    [GuidAttribute("7F4377DC-8354-409a-A7D0-EB9973C766C4"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IServersManager
    {
        /// <summary>
        /// Добавляет сервер для управления по хосту.
        /// </summary>
        /// <param name="host">Адрес сервера.</param>
        /// <returns>Возвращает true, в случае успешного добавления.</returns>
        bool addServer(HOST host);

        /// <summary>
        /// Удаляет сервер управления по хосту.
        /// </summary>
        /// <param name="host">Адрес сервера.</param>
        /// <returns>Возвращает true, в случае успешного удаления.</returns>
        bool removeServer(HOST host);

        /// <summary>
        /// Возвращает перечислитель подключенных серверов.
        /// </summary>
        IEnumerator Servers { get; }

        /// <summary>
        /// Удаляет все подключенные сервера управления из списка.
        /// </summary>
        void removeAllServers();

        /// <summary>
        /// Возвращает/Устанавливает состояние автоматического поиска серверов.
        /// </summary>
        bool AutoSearch { get; set; }

    }


    /// <summary>
    /// Repeats the version-1 members with new, since COM interop omits inherited members. It adds
    /// addServer2, which returns the IServer instead of a bool, and ConnectedServers alongside
    /// Servers.
    /// </summary>
    [GuidAttribute("F01D2601-E4E1-4628-A0A3-EF453665A270"),
    ComVisible(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IServersManager2 : IServersManager
    {
        new bool addServer(HOST host);


        new bool removeServer(HOST host);


        new IEnumerator Servers { get; }


        new void removeAllServers();


        new bool AutoSearch { get; set; }


        IServer addServer2(HOST host);


        IEnumerator ConnectedServers { get; }


        event ServerStateChangedHandler ServerStateChanged;

    }


    [GuidAttribute("5F761506-D084-4763-8E3D-8AD1492FFB0B"),
    ComVisible(true)]
    public interface IServersManagerEvents
    {
        /// <summary>
        /// Paired by name with the ServerStateChanged event; it receives a ServerState and the
        /// ServerAction that occurred.
        /// </summary>
        void ServerStateChanged(ServerState server, ServerAction action);
    }


    #endregion
}

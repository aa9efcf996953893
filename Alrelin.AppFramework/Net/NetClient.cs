using System.Collections;
using System.Net;
using System.Net.Sockets;
using Alrelin.AppFramework.Core.Lock;

namespace Alrelin.AppFramework.Net
{
  ///<summary>
  /// Общий класс для сетевого клиента
  ///</summary>
  public abstract class NetClient
  {
    ///<summary>
    /// Список целевых клиентов
    ///</summary>
    private readonly ArrayList _sockList;

    /// <summary>
    ///   Контенер для учета SyncRoot объекта
    /// </summary>
    private readonly NamedObject _syncList;

    ///<summary>
    /// Создает новый обьект <see cref="NetSocket"/> для подключения
    ///</summary>
    ///<param name="sock">Сокет нового клиента</param>
    ///<returns>Обьект или null, если запретить подключение</returns>
    public abstract NetSocket CreateSocket(Socket sock);

    ///<summary>
    /// Контруктор
    ///</summary>
    public NetClient()
    {
      _sockList = new ArrayList();
      _syncList = new NamedObject("Синхронизация сетевого клиента");
    }

    ///<summary>
    /// Обработчик отключения клиента
    ///</summary>
    public virtual void OnConnectionLost(NetSocket sock, System.Exception ex)
    {
    }

    ///<summary>
    /// Подключиться к серверу
    ///</summary>
    public void Connect(IPEndPoint point)
    {
      Socket sock = new Socket(point.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

      try
      {
        sock.Connect(point);
      }
      catch
      {
        // The socket is closed before the exception is rethrown, so a failed connect leaves no
        // open handle behind.
        sock.Close();
        throw; //Переказываем исключение выше
      }

      NetSocket netSocket = CreateSocket(sock);

      if (netSocket == null)
      {
        // A null result from CreateSocket means the connection is refused, so the socket is closed
        // and nothing is added to the list.
        sock.Close();
        return;
      }

      // The handlers are attached and the socket is added under the same lock that the
      // broken-connection handler takes, so a break can't act on a half-registered socket.
      using (TimedLock.Lock(_syncList))
      {
        //Подцепляем обработчики
        netSocket.NetSocketConnectBroken += netSock_NetSocketConnectBroken;
        netSocket.PacketParsed += OnPacketReceived;

        _sockList.Add(netSocket);
      }
    }

    ///<summary>
    /// Обработчик событий обрыва соединения у клиента
    ///</summary>
    private void netSock_NetSocketConnectBroken(NetSocket sender, System.Exception ex)
    {
      using (TimedLock.Lock(_syncList))
      {
        sender.NetSocketConnectBroken -= netSock_NetSocketConnectBroken;
        sender.PacketParsed -= OnPacketReceived;

        _sockList.Remove(sender);
        // OnConnectionLost runs while the lock is held, so overrides must not block or call back
        // into this client from another thread.
        OnConnectionLost(sender, ex);
      }
    }

    /// <summary>
    /// Остановить клиента
    /// </summary>
    public virtual void Stop()
    {
      using (TimedLock.Lock(_syncList))
      {
        // The handlers are detached before Stop is called on each socket, so stopping a socket
        // cannot call back in and remove items from _sockList while it is being enumerated.
        foreach (NetSocket sock in _sockList)
        {
          sock.NetSocketConnectBroken -= netSock_NetSocketConnectBroken;
          sock.PacketParsed -= OnPacketReceived;

          sock.Stop();
        }

        _sockList.Clear();
      }
    }

  	/// <summary>
		/// Вызывается при получении пакета
		/// </summary>
		protected virtual void OnPacketReceived(NetSocket socket, NetPacketBase packet)
		{
		}

		/// <summary>
		/// Пулл сокетов
		/// </summary>
		protected ArrayList Sockets
		{
			get
			{
				// The list itself is returned, not a copy, so callers must take the same lock
				// before they enumerate or change it.
				return _sockList;
			}
		}
  }
}

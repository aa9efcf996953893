using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using Alrelin.AppFramework.Core;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.Extentions.Loging;

namespace Alrelin.AppFramework.Net
{
  /// <summary>
  /// Базовый класс для сервера
  /// </summary>
  public abstract class NetServer : ThreadingClass
  {
    /// <summary>
    /// Максимальное колическтво соединений, ожидающих подключение
    /// </summary>
    private const int _maxListenQueue = 25;
    /// <summary>
    /// Время ожидания при получение пакеты
    /// </summary>
    private const int _sleepTime = 20;

    private readonly Socket _listeningSocket;

    /// <summary>
    /// Время ожидания в методе Poll
    /// </summary>
    private const int _listeningPoolTime = 100;

    /// <summary>
    /// Список целевых клиентов
    /// </summary>
    private ArrayList _sockListRT;

		/// <summary>
		///   Список целевых клиентов
		/// </summary>
    protected ArrayList SockList
    {
      get
      {
        return _sockListRT;
      }
    }

    /// <summary>
    ///   Контенер для учета SyncRoot объекта
    /// </summary>
    private NamedObject syncRoot = new NamedObject("синхронизация потока \"Realtime Server Base\"");

    ///<summary>
    /// Создает новый обьект <see cref="NetSocket"/> для сервера
    ///</summary>
    ///<param name="sock">Сокет нового клиента</param>
    ///<returns>Обьект или null, если запретить подключение</returns>
		protected abstract NetSocket CreateSocket(Socket sock);

    /// <summary>
    /// Создается сервер который висит на определенном порту 
    /// </summary>
    public NetServer(IPEndPoint inicObject)
    {
      //Нужно сделать первыми
      _sockListRT = new ArrayList();

      //Создаем сокет
      IPEndPoint ipe = inicObject;

      if (ipe == null)
        throw new Exception("Не задана конечная точка прослушивания");

      _listeningSocket = new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

      try
      {
        // Any bind failure, whatever its cause, is replaced by a single exception with a generic
        // message.
        _listeningSocket.Bind(ipe);
      }
      catch (System.Exception)
      {
        //Такой адрес используется
        throw new Exception("Не удалось привязать сокет к указанному адресу. Возможные причины: порт занят другим приложением, либо указан не правильный IP адрес.");
      }

      try
      {
        _listeningSocket.Listen(_maxListenQueue);
      }
      catch (System.Exception e)
      {
        Log.AddLog(e, "Неожидаемое исключение при вызове Listen");
        throw new Exception("Не удалось создать слушающий сокет. Дополнительная информация в файле _trace.");
      }

      //Интсталируем поток обработки соединений
			Initialization("Realtime Server Base Thread", System.Threading.ThreadPriority.BelowNormal, _sleepTime);
      // The accept thread starts only once the socket is listening, so ThatThreadMustDo never
      // polls a socket that isn't listening.
      StartThread();
    }

		/// <summary>
		/// Each pass waits up to 100 microseconds for a pending connection and accepts at most one,
		/// while holding syncRoot, so Stop and SendToAll wait until the pass ends.
		/// </summary>
		protected override void ThatThreadMustDo()
    {
      using (TimedLock.Lock(syncRoot))
      {
        //Проверяем на активность слушающий сокет
        if (_listeningSocket.Poll(_listeningPoolTime, SelectMode.SelectRead))
        {
          //Создаем новое подключение
          Socket workSock = _listeningSocket.Accept();

          try
          {
            //Создаем обьект сокета
            NetSocket netSock = CreateSocket(workSock);

            // A null result from CreateSocket refuses the host, and its socket is closed at once.
            if (netSock == null) //запрещаем хосту подключаьтся
            {
              workSock.Close();
            }
            else
            {
              //Устанавливаем обработчики для события отключения клиента
              netSock.NetSocketConnectBroken += netSock_NetSocketConnectBroken;
              //Цепляем обработчик приема пакетов
              netSock.PacketParsed += OnPacketReceived;

              _sockListRT.Add(netSock);//добавляем клиента в список
            }
          }
          catch (SocketException)
          {
            workSock.Close();
          }
          catch (Exception)
          {
            // Debugger.Break only does something when a debugger is attached or can be launched;
            // in both cases the accepted socket is closed.
            System.Diagnostics.Debugger.Break();
            workSock.Close();
          }
        }
      }
    }

    /// <summary>
    /// Вернуть порт
    /// </summary>
    public int GetPort()
    {
      if (_listeningSocket == null)
        return 0;

      return ((IPEndPoint) _listeningSocket.LocalEndPoint).Port;
    }

		///<summary>
		/// Вызывается главным циклом, для его остановки
		///</summary>
		public override void Stop()
    {
      using (TimedLock.Lock(syncRoot))
      {
				// The thread is stopped first, then the listener is closed, and only then are the
				// clients torn down, all under syncRoot, so no new client can be added while the
				// list is being cleared.
				base.Stop();

        _listeningSocket.Close();

        foreach (NetSocket sock in _sockListRT)
        {
          //Отключаем обработчики для события "разрыв соединения"
          sock.NetSocketConnectBroken -= netSock_NetSocketConnectBroken;
          sock.PacketParsed -= OnPacketReceived;

          sock.Stop();
        }

        _sockListRT.Clear();
      }
    }

    private void netSock_NetSocketConnectBroken(NetSocket sender, System.Exception ex)
    {
      using (TimedLock.Lock(syncRoot))
      {
        //отключаем обработчики для события отключения клиента
        sender.NetSocketConnectBroken -= netSock_NetSocketConnectBroken;
        sender.PacketParsed -= OnPacketReceived;

        _sockListRT.Remove(sender);
				// OnConnectionBroken runs while syncRoot is held, just as its doc says, so
				// overrides must not wait on the server thread.
				OnConnectionBroken(sender);
      }
    }

		/// <summary>
    /// Вызывается при разрыве с клиентом в синхронизированной секции
    /// </summary>
    protected virtual void OnConnectionBroken(NetSocket sock)
    {
    }

    protected virtual void OnPacketReceived(NetSocket socket, NetPacketBase packet)
    {
    }
  
    /// <summary>
    /// Отправить данные всем клиентам
    /// </summary>
    public virtual void SendToAll(NetPacketDisposable packet)
    {
      using (TimedLock.Lock(syncRoot))
      {
        // Each socket gets the same packet instance; any reference counting for each receiver
        // depends on what AddMessage does.
        foreach (NetSocket sock in _sockListRT)
        {
          sock.AddMessage(packet);
        }
      }
    }
  }

}

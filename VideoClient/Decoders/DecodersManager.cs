/*
 * Routes each packet from a stream client to a decoder and passes decoded output on as events.
 * Process drops a packet and releases its buffer when clients are ignored, when the CPU is
 * overloaded for a video client, when the frame fails the stream speed check or when sleep mode is
 * on. Otherwise ChoiseDecoder picks a decoder by packet type and by whether the client is a player
 * or a live video client, and AddClient queues the packet. Video decoders live in per-server or
 * per-player CamerasDecoders created on demand, while JPEG, audio and user message decoders are
 * shared from the factory. The factory's frame, sound and log events are re-raised with the
 * client's OutDecodedBuffer.
 */
namespace Decoders
{
  using System;
  using System.Windows;

  using vi.Annotations;

  using Clients;

  using Domination;

  using NLog;

  using packetParser;

  using vi;

  using Buffers;

  using Connections;

  public class DecodersManager : IDecodersManager
  {
    private readonly static Logger log = LogManager.GetCurrentClassLogger();

    #region fields

    private DecodersFactory decodersFactory;

    private ILogSystem logSystem;

    /// <summary>
    /// Called once for each packet that comes from a video client.
    /// </summary>
    private Func<bool> IsCPUOverload;

    public event Action<IDecoder, IStreamClient, TDecodedBuffer> ImageDecoded;

    public event Action<IDecoder, IStreamClient, TDecodedBuffer> SoundDecoded;

    public event Action<IDecoder, IStreamClient, TDecodedBuffer> LogEventDecoded;

    #endregion fields

    #region properties

    public bool UseTestDecoder { get; set; }

    private bool sleepMode;

    public bool SleepMode { get { return sleepMode; } set { sleepMode = value; } }

    public bool TestIgnoreClients { get; set; }

    public bool IgnoreClientsAX { get; set; }

    private volatile bool ignoreClients;

    public bool IgnoreClients { get { return ignoreClients; } set { ignoreClients = value; } }

    private bool useOneMPEGDecoder;

    public bool UseOneMPEGDecoder { get { return useOneMPEGDecoder; } set { useOneMPEGDecoder = value; } }

    public bool UseMultuplieMPEGDecoder { set { } }

    /// <summary>
    /// Read only by the player strategy. Player video uses the zoom decoders when it is 2 or less,
    /// player audio is decoded only when it is 0 or 1, and the destroy path treats 1 or less as
    /// zoom mode.
    /// </summary>
    private int скоростьПросмотраВПлеере;

    public int СкоростьПросмотраВПлеере
    {
        set { скоростьПросмотраВПлеере = value; }
    }

    #endregion properties

    #region constructor

    public DecodersManager(DecodersFactory decodersFactory, ILogSystem logSystem,
      Func<bool> IsCPUOverload)
    {
      this.decodersFactory = decodersFactory;
      // Subscribed for the life of the manager. Each handler re-raises the decoder and client that
      // the factory reports.
      decodersFactory.кадрВывести += DecodersFactoryOnКадрВывести;
      decodersFactory.звукВывести += DecodersFactoryOnЗвукВывести;
      decodersFactory.logEventProcess += DecodersFactoryOnLogEventProcess;
      this.logSystem = logSystem;
      this.IsCPUOverload = IsCPUOverload;
    }

    private void DecodersFactoryOnLogEventProcess(IDecoder decoder, IStreamClient streamClient, DecodeArgs args)
    {
        // Unlike the sound and frame handlers, this one never marks the args processed.
        if (LogEventDecoded != null)
        {
            LogEventDecoded(decoder, streamClient, streamClient.OutDecodedBuffer);
        }
    }

    private void DecodersFactoryOnЗвукВывести(IDecoder decoder, IStreamClient streamClient, DecodeArgs args)
    {
      var soundDecoded = SoundDecoded;
      if (soundDecoded != null)
      {
        soundDecoded(decoder, streamClient, streamClient.OutDecodedBuffer);
        // The args are marked processed only when a subscriber exists; with no listener they stay
        // unprocessed.
        args.SetProcessed();
      }
    }

    private void DecodersFactoryOnКадрВывести(IDecoder decoder, IStreamClient streamClient, DecodeArgs args)
    {
      var imageDecoded = ImageDecoded;
      if (imageDecoded != null)
      {
        imageDecoded(decoder, streamClient, streamClient.OutDecodedBuffer);
        args.SetProcessed();
      }
    }

    #endregion constructor

    #region public

    public void Dispose()
    {
        try
        {
            // Any exception from tearing down the factory is swallowed, so Dispose does not throw.
            decodersFactory.Dispose();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Every exit either releases OutBuffer with a reason string or leaves it with a decoder whose
    /// AddClient returned true.
    /// </summary>
    public void Process(IStreamClient client)
    {
      // IgnoreClients (set by the players' list while it stops and flushes) discards the players'
      // packets only; either of the other two flags discards any packet. No statistics are touched.
      bool _ignoreClients = ignoreClients && client is IPlayer || TestIgnoreClients || IgnoreClientsAX;
      if (_ignoreClients)
      {
        client.OutBuffer.Release("DecodersManager.Process((" + client + ") : ignoreClients = true");
        return;
      }

      // The source index from the packet header picks the statistics bucket and, for players, the
      // camera whose decoder is used.
      byte источникИзБуфера = client.OutBuffer.ImageHeader.source;
      var videoClient = client as IVideoClient;
      var player = client as IPlayer;

      //слишком нагруженная отдельно взятая машинка с плеером
      if (videoClient != null && IsCPUOverload())
      {
        // Of all the drop paths, only the CPU overload drop is counted in the decode statistics.
        client.GetDecodeStatistic(источникИзБуфера).OnDropFrame();
        client.OutBuffer.Release("DecodersManager.Process((" + client + ") : CPUOverload = true");
        return;
      }

      // checkFrame receives null for clients that are not TVideoClient, and those always pass.
      if (checkStreamSpeed
        && !checkFrame(client as TVideoClient))
      {
        client.OutBuffer.Release("DecodersManager.Process((" + client + ") : checkStreamSpeed");
        return;
      }

      if (sleepMode)
      {
        client.OutBuffer.Release("DecodersManager.Process((" + client + ") : sleepMode");
        return;
      }

      EPacketType packetType = client.OutBuffer.PacketType;
      IDecoder decoder = ChoiseDecoder(videoClient, player, packetType, источникИзБуфера);
      if (decoder == null)
      {
        client.OutBuffer.Release("DecodersManager.Process((" + client + ") : decoder == null");
        return;
      }

      if (player != null)
      {
        // Set on every player packet, whatever decoder is chosen.
        decoder.EnableEndlessWaiting = true;
      }

      try
      {
        if (!decoder.AddClient(client))
        {
            client.OutBuffer.Release("DecodersManager.Process((" + client + ") : !decoder.AddClient(client)");
        }
      }
      catch (Exception e)
      {
        client.OutBuffer.Release("DecodersManager.Process((" + client + ") : decoder.AddClient() Exception");
        МаркерИсточника marker = new МаркерИсточника(
            client.Host,
            источникИзБуфера,
            packetParser.PacketTypeHelper.IsVideo(client.OutBuffer.PacketType) ? ТипИсточникаEnum.video : ТипИсточникаEnum.audio);
        logSystem.log_добавитьСобытие(
            new Событие(
              e.Message,
              ТипСобытияEnum.ОшибкаВСистеме,
              marker));
        logSystem.logException(e, "Постановка кадра в очередь на декодирование");
        // Only a ProPlay4LibException tears the decoder down, so the next packet for that source
        // builds a new one. Any other exception leaves the decoder in place.
        if (e is ProPlay4LibException)
        {
          if (player != null)
          {
            this.playerStrategy_destroyDecoder(player, источникИзБуфера);
          }
          else if (videoClient != null)
          {
            this.realtimeStrategy_destroyDecoder(videoClient);
          }
        }
      }

    }

    /// <summary>
    /// Returns null when the packet should not be decoded, and Process then releases the buffer.
    /// UseTestDecoder overrides every other choice.
    /// </summary>
    [CanBeNull]
    public IDecoder ChoiseDecoder(
      [CanBeNull] IVideoClient videoClient,
      [CanBeNull] IPlayer player,
      EPacketType packetType,
      int индексИсточника)
    {
      if (UseTestDecoder)
      {
        return decodersFactory.TestDecodeList;
      }

      // The four video families go to per-camera decoders. A client that is neither a player nor a
      // video client gets null.
      if (PacketTypeHelper.IsH265(packetType)
        || PacketTypeHelper.IsVideoGarnelio(packetType)
        || PacketTypeHelper.IsVideoPRO(packetType)
        || PacketTypeHelper.IsVideoDahua(packetType))
      {
        if (player != null)
        {
          return this.playerStrategy_getDecoder(player, индексИсточника, packetType);
        }
        else if (videoClient != null)
        {
          return this.realtimeStrategy_getDecoder(videoClient, packetType);
        }

        return null;
      }

      switch (packetType)
      {
        case EPacketType.ptJpeg:
        case EPacketType.ptMSJpeg:
          JpegDecodeList jpegDecodeList = decodersFactory.JpegDecodeList;
          // The JPEG list is shared, and Syncronize is rewritten on every call: true for live
          // clients, false for players.
          jpegDecodeList.Syncronize = player == null;
          return jpegDecodeList;
        case EPacketType.ptMotionGraph:
          // The client is handed to a decoder for motion graph grabbing, and then the switch falls
          // through to return null, so Process releases the packet.
          this.GrabMotionGraph(videoClient as TVideoClient);
          break;
            case EPacketType.ptPROAudioFrame:
                if (player != null)
                {
                    return playerStrategy_getPROAudioDecoder();
                }
                else
                {
                    return decodersFactory.MP4AudioDecoder;
                }
            case EPacketType.ptDahuaAudioFrame:
                if (player != null)
                {
                    return playerStrategy_getDahuaAudioDecoder();
                }
                else
                {
                    return decodersFactory.DahuaAudioDecoder;
                }

            case EPacketType.ptGSM:
            case EPacketType.ptAxisAudio:
                if (player != null)
                {
                    return playerStrategy_getGSMAudioDecoder();
                }
                else
                {
                    return decodersFactory.GSMDecodeList;
                }
            case EPacketType.ptUserMsg:
                return decodersFactory.UserMessageParser;
      }
      return null;
    }

    #endregion public

    #region Проверка кадра

    public bool CheckStreamSpeed
    { 
        get { return checkStreamSpeed; }
        set { checkStreamSpeed = value; } 
    }
    private bool checkStreamSpeed;

    /// <summary>
    /// Thins a TVideoClient's stream to one key frame per ShowTimeGap milliseconds. Example: with
    /// ShowTimeGap 200 and the last passed frame received at 1000 ms, a key frame received at 1150
    /// is dropped (gap 150), while one at 1250 passes (gap 250) and moves PrevFrameTime to 1250. A
    /// gap of 40 or less, or ПолучаемКадрыПоЗапросу being true, lets every frame through.
    /// </summary>
    bool checkFrame(TVideoClient client)
    {
      if (client == null)
      {
        return true;
      }

      //Интервал просмотра - 25 кадров в секунду
      //waitMicrosec = 1000000 / 25 = 40000

      if (client.ShowTimeGap <= 40 ||
          client.ПолучаемКадрыПоЗапросу == true)
      {
        return true;
      }

      // Delta frames are dropped outright while thinning is active; only key frames are timed.
      if (PacketTypeHelper.IsDelta(client.OutBuffer.PacketType))
      {
        return false;
      }

      if ((client.OutBuffer.RecieveTime - client.PrevFrameTime).TotalMilliseconds > client.ShowTimeGap)
      {
        client.PrevFrameTime = client.OutBuffer.RecieveTime;
        return true;
      }

      return false;
    }

    #endregion Проверка кадра

    #region GrabMotionGraph

    private void GrabMotionGraph(TVideoClient client)
    {
      if (client == null || !client.MotionGraphRecieve)
      {
        return;
      }

      // PRO25 and HLorD7 clients grab motion graph through their camera slot decoder; every other
      // client uses the shared JPEG list.
      IDecoder decoder = client.IsPRO25 || client.IsHLorD7 ? realtimeStrategy_getDecoder(client, EPacketType.ptMotionGraph) : decodersFactory.JpegDecodeList;
      if (decoder != null)
      {
        decoder.GrabMotionGraph(client);
      }
    }

    public void ClearMotionGraph(TVideoClient client)
    {
      // Only PRO25 and HLorD7 clients grab motion graph through a slot decoder, so for any other
      // client there is nothing to reset.
      if (client == null || !client.IsPRO25 && !client.IsHLorD7)
      {
        return;
      }

      IDecoder decoder = this.realtimeStrategy_getDecoder(client, EPacketType.ptMotionGraph);
      if (decoder != null)
      {
        decoder.GrabMotionGraph(null);
      }
    }

    #endregion GrabMotionGraph

    #region Event handlers

    public void OnDisconnectedPlayer(IPlayer player)
    {
        if (player.Decoders != null)
        {
            player.Decoders.OnDisconnectedPlayer();
        }
    }

    /// <summary>
    /// An audio client clears the factory's audio decoder. A video client's slot is destroyed only
    /// once the client is disabled. A player tears down all of its decoders.
    /// </summary>
    public void OnDisconnectedClient(TStreamClient client)
    {
        if (client is TAudioClient)
        {
            this.decodersFactory.AudioDecoder_Clear();
            return;
        }

        if (client is TVideoClient)
        {
            if (!client.Enabled)
            {
                if (client.Server.Decoders != null)
                {
                    client.Server.Decoders.OnDisconnected(client.SourceNo);
                }
            }
        }
        else if (client is IPlayer)
        {
            this.OnDisconnectedPlayer((IPlayer)client);
        }
    }

    /// <summary>
    /// Destroys every slot and player decoder for the server, then drops the server's reference.
    /// </summary>
    public void OnDisconnected(Clients.IServer server)
    {
        CamerasDecoders decoders = server.Decoders;
        if (decoders != null)
        {
            decoders.OnDisconnected();
            server.Decoders = null;
        }
    }

    #endregion Event handlers

    #region Strategy

    #region playerStrategy

    /// <summary>
    /// Uses one of two modes. Delta mode applies when скоростьПросмотраВПлеере is 2 or less, the
    /// source is the player's КамераСДельтаКадрами and skipsec is 0; the source is then decoded
    /// with its delta frames. Key-frame mode covers every other case, and there delta packets
    /// return null.
    /// </summary>
    IDecoder playerStrategy_getDecoder(IPlayer player, int индексКамерыВКадре, EPacketType packetType)
    {
      TClient client = (TClient)player;
      if (player.Decoders == null)
      {
        player.Decoders = new CamerasDecoders(decodersFactory);
      }

      if (скоростьПросмотраВПлеере <= 2
        && индексКамерыВКадре == player.КамераСДельтаКадрами
        && player.filter.skipsec == 0)
      {
        // Example: ZoomedCam is -1 and source 3 is the delta camera. Delta packets for 3 return
        // null until a key frame arrives; that frame sets ZoomedCam to 3 and resets the key-frame
        // decoders before being decoded.
        if (player.Decoders.PlayerDecoders.ZoomedCam != индексКамерыВКадре && !PacketTypeHelper.IsIFrame(client.OutBuffer.PacketType))
        {
          return null;
        }
        if (player.Decoders.PlayerDecoders.ZoomedCam != индексКамерыВКадре)
        {
          player.Decoders.PlayerDecoders.ZoomedCam = индексКамерыВКадре;
          player.Decoders.PlayerDecoders.ClearIFrameDecoderDahua();
          player.Decoders.PlayerDecoders.ClearIFrameDecoderDahuaNew();
          player.Decoders.PlayerDecoders.ClearIFrameDecoderHik();
        }
        if (PacketTypeHelper.IsVideoPRO(packetType))
        {
          return player.Decoders.PlayerDecoders.MP4ZoomPlayerDecoder;
        }
        else if (PacketTypeHelper.IsVideoGarnelio(packetType) || PacketTypeHelper.IsH265(packetType))
        {
          return player.Decoders.PlayerDecoders[индексКамерыВКадре, packetType];
        }
        else if (PacketTypeHelper.IsVideoDahua(packetType))
        {
          return player.Decoders.PlayerDecoders.getDahuaZoomPlayerDecoder(packetType);
        }
        return null;
      }
      else
      {
        if (PacketTypeHelper.IsDelta(packetType))
        {
          return null;
        }

        // Leaving delta playback, because there is no delta camera or the speed is above 1, frees
        // the zoom decoders. ClearZoomDecoder does nothing while ZoomedCam is already -1.
        if (player.КамераСДельтаКадрами < 0 || player.PlaySpeed > 1)
        {
          player.Decoders.PlayerDecoders.ClearZoomDecoder();//здесь мы чистим зумдекодеры когда перешли на декодер -2 (нет дельта кадров)
        }

        if (PacketTypeHelper.IsVideoPRO(packetType))
        {
          return player.Decoders.PlayerDecoders.IFrameDecoderHik;
        }
        else if (PacketTypeHelper.IsVideoGarnelio(packetType) || PacketTypeHelper.IsH265(packetType))
        {
          // Garnelio and H265 go to the per-camera slot in both modes, so their decoder state
          // follows the camera rather than the mode.
          return player.Decoders.PlayerDecoders[индексКамерыВКадре, packetType];
        }
        else if (PacketTypeHelper.IsVideoDahua(packetType))//здесь играет индексКамерыВКадре
        {
          return player.Decoders.PlayerDecoders[индексКамерыВКадре, packetType];
        }
        return null;
      }
    }

    IDecoder playerStrategy_getPROAudioDecoder()
    {
        if (скоростьПросмотраВПлеере == 1 || скоростьПросмотраВПлеере == 0)//вперед 1 скорость, назад 0 скорость
        {
            return decodersFactory.MP4AudioDecoder;
        }
        return null;
    }

    IDecoder playerStrategy_getDahuaAudioDecoder()
    {
        if (скоростьПросмотраВПлеере == 1 || скоростьПросмотраВПлеере == 0)//вперед 1 скорость, назад 0 скорость
        {
            return decodersFactory.DahuaAudioDecoder;
        }
        return null;
    }

    IDecoder playerStrategy_getGSMAudioDecoder()
    {
        if (скоростьПросмотраВПлеере == 1 || скоростьПросмотраВПлеере == 0)//вперед 1 скорость, назад 0 скорость
        {
            return decodersFactory.GSMDecodeList;
        }
        return null;
    }
    #endregion playerStrategy

    #region realtimeStrategy

    /// <summary>
    /// Builds the client's CamerasDecoders on demand and indexes it by SourceNo; a SourceNo outside
    /// 0..127 yields null.
    /// </summary>
    IDecoder realtimeStrategy_getDecoder(IVideoClient client, EPacketType packetType)
    {
      if (client.ServerDecoders == null)
      {
        client.ServerDecoders = new CamerasDecoders(decodersFactory);
      }

      return client.ServerDecoders[client.SourceNo, packetType];
    }

    #endregion realtimeStrategy

    #region private

    /// <summary>
    /// Treats the source as zoomed when скоростьПросмотраВПлеере is 1 or less and the source is the
    /// delta camera, and then frees only the zoom decoders. Otherwise it resets the key-frame
    /// decoders and destroys the source's slot.
    /// </summary>
    void playerStrategy_destroyDecoder(IPlayer player, byte индексКамерыВКадре)
    {
      if (player.Decoders == null)
      {
        return;
      }

      if (скоростьПросмотраВПлеере <= 1
        && индексКамерыВКадре == player.КамераСДельтаКадрами)
      {
        player.Decoders.PlayerDecoders.ClearZoomDecoder();
      }
      else
      {
        player.Decoders.PlayerDecoders.ClearIFrameDecoderHik();
        player.Decoders.PlayerDecoders.ClearIFrameDecoderDahua();
        player.Decoders.PlayerDecoders.ClearIFrameDecoderDahuaNew();
        player.Decoders.PlayerDecoders.OnDisconnected(индексКамерыВКадре);
      }
    }

    void realtimeStrategy_destroyDecoder(IVideoClient client)
    {
      if (client.ServerDecoders == null)
      {
        return;
      }

      client.ServerDecoders.OnDisconnected(client.SourceNo);
    }
    #endregion private

    #endregion Strategy
  }
}

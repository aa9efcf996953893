/*
 * Lets COM callers decode frames: callers push encoded data per host and camera, and decoded
 * images come back through the ImageDecoded and ImageDecoded2 events. Decode creates one
 * CamerasDecoders per host and one ClientStub per host and camera index on first use. Each of the
 * two dictionaries has its own reader/writer lock. Decode copies the data into the stub's input
 * buffer and hands the stub to the decoders manager. The factory's callbacks then raise the events
 * and give the buffers back. DestroyDecoders and DestroyDecoder tear down per-host or per-camera
 * state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using packetParser;
using System.Runtime.InteropServices;
using NLog;
using Clients;
using Connections;

using Decoders;

using System.Timers;
using vi;
using Domination.Net;
using Codecs;

namespace Domination
{
   [ComVisible(true),
   Guid("BB7E6F0E-FD2D-4436-993D-5536056ACB6A"),
   ProgId("Domination.Decoder"),
   ClassInterface(ClassInterfaceType.None),
   ComSourceInterfaces(typeof(IDecoderEvents), typeof(IDecoder2Events))]
   public class Decoder : IDecoder, IDecoder2, IDecoder3, IDisposable
   {
      #region ФАБРИКИ ДЕКОДЕРОВ

      /// <summary>
      /// Both are created once in the constructor. The factory raises the decode callbacks, and
      /// Decode passes every filled stub to the manager's Process.
      /// </summary>
      DecodersFactory decodersFactory;
      DecodersManager decodersManager;

      private vi.ILogSystem logSystem;
      private MemoryWatcher memoryWatcher;
      private Таймер секундныйТаймер;

      #endregion

      /// <summary>
      /// Decode and both destroy methods release this lock before taking the stubs lock, so no
      /// method holds both locks at once.
      /// </summary>
      private readonly NamedReaderWriterLock decoders_SyncRoot = new NamedReaderWriterLock("Decoder.decoders_SyncRoot", false);
      private Dictionary<Host, CamerasDecoders> decoders = new Dictionary<Host, CamerasDecoders>();

      private readonly NamedReaderWriterLock clientStubs_SyncRoot = new NamedReaderWriterLock("Decoder.clientStubs_SyncRoot", false);
      /// <summary>
      /// Keyed by host, then by camera index. A stub and its buffers are reused by every Decode
      /// call for that camera until a destroy method removes it.
      /// </summary>
      private Dictionary<Host, Dictionary<int, ClientStub>> clientStubs;

      #region IDecoder implementation
      public event ImageRecievedHandler ImageDecoded;
      public event ImageRecievedHandler2 ImageDecoded2;

      /// <summary>
      /// Log events go to a stub that drops them, and the manager's callback always returns false.
      /// The timer ticks every second from construction on.
      /// </summary>
      public Decoder()
      {
         clientStubs = new Dictionary<Host, Dictionary<int, ClientStub>>();
         logSystem = new LogSystemStub();
         memoryWatcher = new MemoryWatcher();
         секундныйТаймер = new Таймер();
         секундныйТаймер.Interval = 1000;
         секундныйТаймер.Start();

         decodersFactory = new DecodersFactory(logSystem, memoryWatcher, секундныйТаймер, 0);
         decodersFactory.кадрВывести += кадрДекодирован;
         decodersFactory.звукВывести += звукДекодирован;
         decodersFactory.logEventProcess += звукДекодирован;
         decodersManager = new Decoders.DecodersManager(decodersFactory, logSystem, () => false);
      }

      /// <summary>
      /// Exceptions are swallowed because an unhandled exception on the finalizer thread would end
      /// the process.
      /// </summary>
      ~Decoder()
      {
         try
         {
            Dispose();
         }
         catch
         {
         }
      }

      private bool disposed = false;
      /// <summary>
      /// Only the factory and the timer are released. The flag also makes every later Decode call
      /// return at once.
      /// </summary>
      public void Dispose()
      {
         if (disposed)
            return;

         disposed = true;

         decodersFactory.Dispose();
         decodersFactory = null;

         секундныйТаймер.Dispose();
         секундныйТаймер = null;
      }

      /// <summary>
      /// Frame callback. The image header is copied before the input buffer is released, because a
      /// released buffer can be captured and refilled by the next Decode call. When the decoder is
      /// not synchronized, the buffer is not released here.
      /// </summary>
      private void кадрДекодирован(Decoders.IDecoder decoder, Connections.IStreamClient client, Decoders.DecodeArgs args)
      {
         packetParser.EPacketType type = client.OutBuffer_PacketType;
         packetParser.SImageHeader imageHeader = client.OutBuffer_ImageHeaderCopy;
         if (decoder.IsSynchronized)
            client.OutBuffer_Release("Decoder.кадрДекодирован(" + client + ")");

         // The header time plus the client's offset gives a time index. For example, header time
         // 1000 with offset 5 gives 1005, which is then converted to UTC file time.
         int timeIndex = (int) imageHeader.time + client.TimeOffset;

         // Both structures point at the decoded bitmap buffer's data. That buffer is marked read
         // only after the handlers return.
         if (ImageDecoded != null || ImageDecoded2 != null)
         {
            HOST host = new HOST(client.Host.ToString());
            Buffers.TBitmapBuffer bitmapBuffer = client.OutDecodedBuffer.BmpBuf;
            ImageInfo imageInfo = new ImageInfo();
            ImageInfo2 imageInfo2 = new ImageInfo2();
            imageInfo2.camHost = imageInfo.camHost = host;
            imageInfo2.camIndex = imageInfo.camIndex = imageHeader.source;
            imageInfo2.data = imageInfo.data = bitmapBuffer.data;
            imageInfo2.width = imageInfo.width = bitmapBuffer.Width;
            imageInfo2.height = imageInfo.height = bitmapBuffer.Height;
            // Only ImageInfo2 carries the pitch and the receive time.
            imageInfo2.pitch = bitmapBuffer.Pitch;
            imageInfo2.colorModel = imageInfo.colorModel = MiscUtils.ColorSpace2ColorModel(bitmapBuffer.ColorSpace);
            imageInfo2.time = imageInfo.time = MiscUtils.toFileTimeUtc(ВидеоКлиент.utils.Convertors.ВремяConverter.timeIndex2time(timeIndex));
            imageInfo2.decoderTime = imageInfo.decoderTime = client.OutDecodedBuffer.DecoderTimeStamp;
            imageInfo2.recieveTime = MiscUtils.toFileTimeUtc(client.RecieveTime);

            if (ImageDecoded != null)
               ImageDecoded(ref imageInfo);

            if (ImageDecoded2 != null)
               ImageDecoded2(ref imageInfo2);
         }

         // This runs whether or not any handler is attached.
         client.OutDecodedBuffer.setReaded("Decoder.кадрДекодирован");
         args.SetProcessed();
      }

      /// <summary>
      /// Sound callback: it gives back the same buffers as the frame callback but raises no event.
      /// The constructor also attaches it to the factory's logEventProcess event.
      /// </summary>
      private void звукДекодирован(Decoders.IDecoder decoder, Connections.IStreamClient client, Decoders.DecodeArgs args)
      {
         if(decoder.IsSynchronized)
            client.OutBuffer_Release("Decoder.звукДекодирован(" + client + ")");

         client.OutDecodedBuffer.setReaded("Decoder.звукДекодирован");
         args.SetProcessed();
      }

      /// <summary>
      /// Returns silently after Dispose or when the host does not convert. Invalid data is checked
      /// only after the decoders and the stub exist, so even a rejected call registers the camera.
      /// </summary>
      public void Decode(VideoDataInfo videoDataInfo)
      {
         if (disposed)
            return;

         Host host = DominationControlInternal.ToHost(videoDataInfo.camHost);
         if (host == null)
            return;

         CamerasDecoders camerasDecoders = null;
         // The upgradeable lock lets the lookup run alongside other readers. It takes the write
         // lock only when a new host entry must be added.
         using (UpgradeableReadLock readLock = UpgradeableReadLock.Lock(decoders_SyncRoot))
         {
            decoders.TryGetValue(host, out camerasDecoders);
            if (camerasDecoders == null)
            {
               camerasDecoders = new CamerasDecoders(decodersFactory);
               using (WriteLock writeLock = readLock.UpgradeToWrite())
                  decoders[host] = camerasDecoders;
            }
         }

         ClientStub clientStub = null;
         using (UpgradeableReadLock readLock = UpgradeableReadLock.Lock(clientStubs_SyncRoot))
         {
            // A new host gets its dictionary and first stub in one write. A known host only adds
            // the missing camera.
            if (!clientStubs.TryGetValue(host, out var clientStubsPerHost))
            {
               clientStubsPerHost = new Dictionary<int, ClientStub>();
               clientStub = new ClientStub(host, videoDataInfo.camIndex, camerasDecoders, logSystem);
               using (WriteLock writeLock = readLock.UpgradeToWrite())
               {
                  clientStubsPerHost[videoDataInfo.camIndex] = clientStub;
                  clientStubs[host] = clientStubsPerHost;
               }
            }
            else if (!clientStubsPerHost.TryGetValue(videoDataInfo.camIndex, out clientStub))
            {
               clientStub = new ClientStub(host, videoDataInfo.camIndex, camerasDecoders, logSystem);
               using (WriteLock writeLock = readLock.UpgradeToWrite())
                  clientStubsPerHost[videoDataInfo.camIndex] = clientStub;
            }
         }

         // Data is accepted only when it is non-null and 0 <= dataSize <= data.Length. For
         // example, a 100-byte array with dataSize 120 is dropped.
         if (videoDataInfo.data == null || videoDataInfo.dataSize < 0 || videoDataInfo.dataSize > videoDataInfo.data.Length)
            return;

         // Waits, 100 ms at a time and with no timeout, until a decode callback releases the
         // previous packet of this stub.
         while (!clientStub.OutBuffer.IsFree)
            clientStub.OutBuffer.waitReleased(100);

         clientStub.OutBuffer.Capture("ActiveX.Decoder");
         clientStub.OutBuffer.DataSize = videoDataInfo.dataSize;
         // When the stub buffer is missing or too small, the buffer just captured is released
         // again, so the next call does not wait on it forever.
         if (clientStub.OutBuffer.buffer == null || videoDataInfo.dataSize > clientStub.OutBuffer.buffer.Length)
         {
            ((Connections.IStreamClient) clientStub).OutBuffer_Release("ActiveX.Decoder");
            return;
         }
         unsafe
         {
            // Both arrays are pinned for the native copy of exactly dataSize bytes.
            fixed (byte* dest = clientStub.OutBuffer.buffer)
            fixed (byte* src = videoDataInfo.data)
            {
               TJpeg.j_copy(dest, src, videoDataInfo.dataSize);
            }
         }
         // The caller's type code is cast directly to the packet type.
         clientStub.OutBuffer.PacketType = (packetParser.EPacketType)videoDataInfo.dataTypeCode;

         // Decoding continues in the manager. The input buffer goes back in the factory callbacks
         // above.
         decodersManager.Process(clientStub);
      }

      public void DestroyDecoders(string host)
      {
         // A null host disposes the whole decoder, factory included, but leaves the dictionaries untouched.
         if (host == null)
         {
            Dispose();
            return;
         }

         Host h = Host.TryParse(host);
         if (h == null)
            return;

         // Disconnects all camera decoders of the host before removing its entry. The stubs' input
         // buffers are freed afterwards, under the other lock.
         using (WriteLock writeLock = WriteLock.Lock(decoders_SyncRoot))
         {
            decoders.TryGetValue(h, out CamerasDecoders camerasDecoders);
            if(camerasDecoders != null)
               camerasDecoders.OnDisconnected();
            decoders.Remove(h);
         }

         using (WriteLock writeLock = WriteLock.Lock(clientStubs_SyncRoot))
         {
            if (clientStubs.TryGetValue(h, out var clientStubsPerHost))
            {
               foreach (var client in clientStubsPerHost)
                  client.Value.OutBuffer.Free("DestroyDecoders");
               clientStubs.Remove(h);
            }
         }
      }

      public void DestroyDecoder(string host, int camIndex)
      {
         Host h = Host.TryParse(host);
         if (h == null)
            return;

         // A read lock is enough here because the host entry stays and only one camera is
         // disconnected.
         using (ReadLock readLock = ReadLock.Lock(decoders_SyncRoot))
         {
            decoders.TryGetValue(h, out CamerasDecoders camerasDecoders);
            if (camerasDecoders != null)
               camerasDecoders.OnDisconnected(camIndex);
         }

         using (WriteLock writeLock = WriteLock.Lock(clientStubs_SyncRoot))
         {
            if (clientStubs.TryGetValue(h, out var clientStubsPerHost))
            {
               if (clientStubsPerHost.TryGetValue(camIndex, out var clientStub))
               {
                  clientStub.OutBuffer.Free("DestroyDecoder");
                  clientStubsPerHost.Remove(camIndex);
               }

               // The host entry is dropped with its last camera, so a later Decode for that host
               // builds a new dictionary.
               if (clientStubsPerHost.Count == 0)
                  clientStubs.Remove(h);
            }
         }
      }

      /// <summary>
      /// The HOST overloads forward its string form to the string overloads, where a value that
      /// does not parse is ignored.
      /// </summary>
      public void DestroyDecoders(HOST host)
      {
         DestroyDecoders(host.ToString());
      }

      public void DestroyDecoder(HOST host, int camIndex)
      {
         DestroyDecoder(host.ToString(), camIndex);
      }

      #endregion IDecoder implementation
   }
}

/*
 * Creates and hands out the decoders the video client uses: lazily built shared lists for JPEG,
 * FFmpeg MJPEG, test frames and GSM audio, shared MP4 and Dahua audio decoders, pooled MP4 and
 * Dahua video decoders, and FFmpeg H.26x decoders. Each lazy member is built under its own
 * TimedLock and subscribed then to the factory's кадрВывести or звукВывести event, so handlers
 * must be attached to the factory before first use. MP4 and Dahua decoders hold a numbered port
 * from a static table; createDecoder claims it and destroyDecoderInternal releases it. Most
 * failures are logged and give NullDecoder.Instance or null.
 */
using System;
using System.Windows.Forms;
using commonUtils;
using NLog;
using packetParser;
using vi;

// ReSharper disable InconsistentNaming

namespace Decoders
{
	public class DecodersFactory
	{
		/// <summary>
		/// The current handlers are copied into each list or decoder when it is built; handlers
		/// added or removed later do not reach objects already built.
		/// </summary>
		public event OnDecodeCallback кадрВывести;
		public event OnDecodeCallback звукВывести;
		public event OnDecodeCallback logEventProcess;

		/// <summary>
		/// Built once on first read; Dispose resets the field to null, so a later read builds a new
		/// list.
		/// </summary>
		public JpegDecodeList JpegDecodeList
		{
			get
			{
				using(TimedLock.Lock(jpegDecodeList_SyncRoot))
				{
					if(_jpegDecodeList == null)
					{
						_jpegDecodeList = new JpegDecodeList(logSystem, memoryWatcher, numberOfProcessors);
						_jpegDecodeList.OnPacketDecodeCallback += кадрВывести;
					}
					return _jpegDecodeList;
				}
			}
		}

		private JpegDecodeList _jpegDecodeList = null;
		private NamedObject jpegDecodeList_SyncRoot = new NamedObject("jpegDecodeList_SyncRoot");

		/// <summary>
		/// Returns null while the FFmpeg library cannot be loaded or linked, caching nothing, so
		/// each read tries again. Locks ffmjpegDecodeList_SyncRoot before FFMPEG_Dll_SyncRoot;
		/// other code taking both must keep that order.
		/// </summary>
		public MJPEGDecodeList FFMJpegDecodeList
		{
			get
			{
				using(TimedLock.Lock(ffmjpegDecodeList_SyncRoot))
				{
					if(_ffmjpegDecodeList == null)
					{
						using(TimedLock.Lock(FFMPEG_Dll_SyncRoot))
						{
							var ffmpegDll = FfmpegDll;
							if(ffmpegDll == null)
								return null;

							_ffmjpegDecodeList = new MJPEGDecodeList(logSystem, memoryWatcher, ffmpegDll, numberOfProcessors);
						}
						_ffmjpegDecodeList.OnPacketDecodeCallback += кадрВывести;
					}
					return _ffmjpegDecodeList;
				}
			}
		}

		private MJPEGDecodeList _ffmjpegDecodeList = null;
		private NamedObject ffmjpegDecodeList_SyncRoot = new NamedObject("ffmjpegDecodeList_SyncRoot");

		public TestDecodeList TestDecodeList
		{
			get
			{
				using(TimedLock.Lock(testDecodeList_SyncRoot))
				{
					if(_testDecodeList == null)
					{
						_testDecodeList = new TestDecodeList(logSystem, memoryWatcher);
						_testDecodeList.OnPacketDecodeCallback += кадрВывести;
					}
					return _testDecodeList;
				}
			}
		}

		private TestDecodeList _testDecodeList = null;
		private NamedObject testDecodeList_SyncRoot = new NamedObject("testDecodeList_SyncRoot");

		public GSMDecodeList GSMDecodeList
		{
			get
			{
				using(TimedLock.Lock(gsmDecodeList_SyncRoot))
				{
					if(_gsmDecodeList == null)
					{
						_gsmDecodeList = new GSMDecodeList(logSystem, memoryWatcher);
						_gsmDecodeList.OnPacketDecodeCallback += звукВывести;
					}
					return _gsmDecodeList;
				}
			}
		}

		private GSMDecodeList _gsmDecodeList = null;
		private NamedObject gsmDecodeList_SyncRoot = new NamedObject("gsmDecodeList_SyncRoot");

		private readonly Lazy<UserMessageDecoder> userMessageParser;
		/// <summary>
		/// The lambda reads logEventProcess only at the first Value read, so handlers added after
		/// that are not attached.
		/// </summary>
		public IDecoder UserMessageParser => userMessageParser.Value;

		/// <summary>
		/// Index 99 in both port tables is kept for the audio decoders; both port searches skip it,
		/// and both constants share this value.
		/// </summary>
		public const uint MPEG4AudioDecoderPort = 99;

		public const uint DahuaAudioDecoderPort = 99;

		private ILogSystem logSystem;
		private MemoryWatcher memoryWatcher;

		/// <summary>
		/// maxSkipIFrames is copied into every FFmpeg H.26x decoder this factory builds. Both Dahua
		/// pools build the same adaptive decoder and differ only in which packet types
		/// createDahuaAdaptiveVideoDecoder sends to them.
		/// </summary>
		public DecodersFactory(ILogSystem logSystem, MemoryWatcher memoryWatcher, IТаймер секундныйТаймер, int maxSkipIFrames = 0)
		{
			this.logSystem = logSystem;
			this.memoryWatcher = memoryWatcher;
			this.maxSkipIFrames = maxSkipIFrames;
			stopedDecodersController = new StopedDecodersControllerStub();
			numberOfProcessors = Environment.ProcessorCount;

			decodersPool_HikVision = new DecodersPool(
				createMP4VideoDecoderInternal, destroyDecoderInternal,
				logSystem, memoryWatcher, секундныйТаймер);

			decodersPool_HikVision_ForZoom = new DecodersPool(
				createMP4AdaptiveVideoDecoderInternal, destroyDecoderInternal,
				logSystem, memoryWatcher, секундныйТаймер);

			decodersPool_Dahua = new DecodersPool(
				createDahuaAdaptiveVideoDecoderInternal, destroyDecoderInternal,
				logSystem, memoryWatcher, секундныйТаймер);
			decodersPool_DahuaNew = new DecodersPool(
				createDahuaAdaptiveVideoDecoderInternal, destroyDecoderInternal,
				logSystem, memoryWatcher, секундныйТаймер);

			userMessageParser = new Lazy<UserMessageDecoder>(() =>
			{
				var result = new UserMessageDecoder(logSystem, memoryWatcher);
				result.OnPacketDecodeCallback += logEventProcess;
				return result;
			});
		}

		/// <summary>
		/// Calls, including evaluation of their argument, exist only in builds that define
		/// MPEG4LOG.
		/// </summary>
		[System.Diagnostics.Conditional("MPEG4LOG")]
		internal static void log_Debug(string msg)
		{
			log.Debug(msg);
		}
		protected static readonly Logger log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Calls Clear on each shared list already built, holding one lock at a time, then on the
		/// audio decoders; the fields keep their objects for reuse.
		/// </summary>
		public void ClearSharedDecoders()
		{
			using(TimedLock.Lock(testDecodeList_SyncRoot))
			{
				if(_testDecodeList != null)
					_testDecodeList.Clear();
			}
			using(TimedLock.Lock(jpegDecodeList_SyncRoot))
			{
				if(_jpegDecodeList != null)
					_jpegDecodeList.Clear();
			}
			using(TimedLock.Lock(ffmjpegDecodeList_SyncRoot))
			{
				if(_ffmjpegDecodeList != null)
					_ffmjpegDecodeList.Clear();
			}
			using(TimedLock.Lock(gsmDecodeList_SyncRoot))
			{
				if(_gsmDecodeList != null)
					_gsmDecodeList.Clear();
			}
			AudioDecoder_Clear();
		}

		/// <summary>
		/// The audio decoders are static, so this clears them for every factory instance.
		/// </summary>
		public void AudioDecoder_Clear()
		{
			using(TimedLock.Lock(sharedResources.MP4AudioDecoder_SyncRoot))
			{
				if(sharedResources._MP4AudioDecoder != null)
					sharedResources._MP4AudioDecoder.Clear();
			}

			using(TimedLock.Lock(sharedResources.DahuaAudioDecoder_SyncRoot))
			{
				if(sharedResources._DahuaAudioDecoder != null)
					sharedResources._DahuaAudioDecoder.Clear();
			}
		}

		/// <summary>
		/// Pools are emptied first and the FFmpeg library is released only after the MJPEG list
		/// built on it. sharedResources is static, so the last call disposes audio decoders other
		/// factory instances may still use. FFMPEG_Dll_suppressCreation is not reset, so after a
		/// link failure FfmpegDll keeps returning null.
		/// </summary>
		public void Dispose()
		{
			decodersPool_HikVision.Clear();
			decodersPool_HikVision_ForZoom.Clear();
			decodersPool_Dahua.Clear();
			decodersPool_DahuaNew.Clear();

			stopedDecodersController.Dispose();

			using(TimedLock.Lock(jpegDecodeList_SyncRoot))
			{
				if(_jpegDecodeList != null)
				{
					_jpegDecodeList.Dispose();
					_jpegDecodeList = null;
				}
			}

			using(TimedLock.Lock(ffmjpegDecodeList_SyncRoot))
			{
				if(_ffmjpegDecodeList != null)
				{
					_ffmjpegDecodeList.Dispose();
					_ffmjpegDecodeList = null;
				}
			}

			using(TimedLock.Lock(testDecodeList_SyncRoot))
			{
				if(_testDecodeList != null)
				{
					_testDecodeList.Dispose();
					_testDecodeList = null;
				}
			}

			using(TimedLock.Lock(gsmDecodeList_SyncRoot))
			{
				if(_gsmDecodeList != null)
				{
					_gsmDecodeList.Dispose();
					_gsmDecodeList = null;
				}
			}

			using(TimedLock.Lock(FFMPEG_Dll_SyncRoot))
			{
				if(FFMPEG_Dll != null)
				{
					FFMPEG_Dll.Dispose();
					FFMPEG_Dll = null;
				}
			}

			sharedResources.Dispose();
		}

		/// <summary>
		/// Static state shared by all factories: the two audio decoders and the Hik and Dahua port
		/// tables, each under its own lock. A table entry is true while a decoder holds that port;
		/// indexes run 0 to 99.
		/// </summary>
		public class SharedResources
		{
			public IDecoder _MP4AudioDecoder;

			public NamedObject MP4AudioDecoder_SyncRoot = new NamedObject("MP4AudioDecoder_SyncRoot");
			public NamedObject занятыеПортыHik_SyncRoot = new NamedObject("занятыеПортыHik_SyncRoot");
			public bool[] занятыеПортыHik = new bool[100];
			public IDecoder _DahuaAudioDecoder;

			public NamedObject DahuaAudioDecoder_SyncRoot = new NamedObject("DahuaAudioDecoderr_SyncRoot");
			public NamedObject занятыеПортыDahua_SyncRoot = new NamedObject("занятыеПортыDahua_SyncRoot");
			public bool[] занятыеПортыDahua = new bool[100];

			public void Dispose()
			{
				using(TimedLock.Lock(MP4AudioDecoder_SyncRoot))
				{
					if(_MP4AudioDecoder != null)
					{
						_MP4AudioDecoder.Dispose();
						_MP4AudioDecoder = null;
					}
				}

				using(TimedLock.Lock(DahuaAudioDecoder_SyncRoot))
				{
					if(_DahuaAudioDecoder != null)
					{
						_DahuaAudioDecoder.Dispose();
						_DahuaAudioDecoder = null;
					}
				}
			}
		}

		private static readonly SharedResources sharedResources = new SharedResources();

		/// <summary>
		/// Only ProPlay4LibException is caught; then NullDecoder.Instance is returned and nothing
		/// is cached, so the next read retries. Port 99 is marked busy only after creation
		/// succeeds, and the attached звукВывести handlers are those of the factory that built it
		/// first.
		/// </summary>
		public IDecoder MP4AudioDecoder
		{
			get
			{
				using(TimedLock.Lock(sharedResources.MP4AudioDecoder_SyncRoot))
				{
					if(sharedResources._MP4AudioDecoder == null)
					{
						try
						{
							sharedResources._MP4AudioDecoder = new MPEG4AsyncAudioDecoder(
								MPEG4AudioDecoderPort, stopedDecodersController, logSystem, memoryWatcher);

							sharedResources._MP4AudioDecoder.OnPacketDecodeCallback += звукВывести;
						}
						catch(ProPlay4LibException ex)
						{
							logSystem.log_добавитьСобытие(new Событие(
								ex.Message, ТипСобытияEnum.ОшибкаВСистеме));
							return NullDecoder.Instance;
						}
						sharedResources.занятыеПортыHik[MPEG4AudioDecoderPort] = true;
					}
					return sharedResources._MP4AudioDecoder;
				}
			}
		}

		public IDecoder DahuaAudioDecoder
		{
			get
			{
				using(TimedLock.Lock(sharedResources.DahuaAudioDecoder_SyncRoot))
				{
					if(sharedResources._DahuaAudioDecoder == null)
					{
						try
						{
							sharedResources._DahuaAudioDecoder = new DahuaAsyncAudioDecoder(
								DahuaAudioDecoderPort, stopedDecodersController, logSystem, memoryWatcher);

							sharedResources._DahuaAudioDecoder.OnPacketDecodeCallback += звукВывести;
						}
						catch(ProPlay4LibException ex)
						{
							logSystem.log_добавитьСобытие(new Событие(
								ex.Message, ТипСобытияEnum.ОшибкаВСистеме));
							return NullDecoder.Instance;
						}
						sharedResources.занятыеПортыDahua[DahuaAudioDecoderPort] = true;
					}
					return sharedResources._DahuaAudioDecoder;
				}
			}
		}

		/// <summary>
		/// Player I-frame decoders skip the pools: each call claims a new Hik port and builds a
		/// fresh decoder.
		/// </summary>
		public IDecoder createPlayerMP4IFrameDecoder()
		{
			return createDecoder(найтиСвободныйПортHik, освободилсяПортHik,
				(port, stopedDecodersController, logSystem, кадрВывести) =>
				{
					var decoder = new MPEG4AsyncIFramePlayerDecoder(
						port, stopedDecodersController, logSystem, memoryWatcher);

					decoder.OnPacketDecodeCallback += кадрВывести;
					return decoder;
				});
		}

		public IDecoder createPlayerDahuaIFrameDecoder()
		{
			return createDecoder(найтиСвободныйПортDahua, освободилсяПортDahua,
				(port, stopedDecodersController, logSystem, кадрВывести) =>
				{
					var decoder = new DahuaAsyncIFramePlayerDecoder(
						port, stopedDecodersController, logSystem, memoryWatcher);

					decoder.OnPacketDecodeCallback += кадрВывести;
					return decoder;
				});
		}

		private IDecoder createMP4AdaptiveVideoDecoderInternal()
		{
			return createDecoder(найтиСвободныйПортHik, освободилсяПортHik,
				(port, stopedDecodersController, logSystem, кадрВывести) =>
				{
					var decoder = new MPEG4AdaptiveVideoDecoder(
						port, stopedDecodersController, logSystem, memoryWatcher);

					decoder.OnPacketDecodeCallback += кадрВывести;
					return decoder;
				});
		}

		private IDecoder createDahuaAdaptiveVideoDecoderInternal()
		{
			return createDecoder(найтиСвободныйПортDahua, освободилсяПортDahua,
				(port, stopedDecodersController, logSystem, кадрВывести) =>
				{
					var decoder = new DahuaAdaptiveVideoDecoder(
						port, stopedDecodersController, logSystem, memoryWatcher);

					decoder.OnPacketDecodeCallback += кадрВывести;
					return decoder;
				});
		}

		private IDecoder createMP4VideoDecoderInternal()
		{
			return createDecoder(найтиСвободныйПортHik, освободилсяПортHik,
				(port, stopedDecodersController, logSystem, кадрВывести) =>
				{
					var decoder = new MPEG4AsyncVideoDecoder(
						port, stopedDecodersController, logSystem, memoryWatcher);

					decoder.OnPacketDecodeCallback += кадрВывести;
					return decoder;
				});
		}

		public IDecoder createDahuaAdaptiveVideoDecoder(EPacketType packetType)
		{
			return (PacketTypeHelper.IsDahuaNew(packetType) ? decodersPool_DahuaNew : decodersPool_Dahua).Get();
		}

		public IDecoder createMP4ZoomVideoDecoder()
		{
			return decodersPool_HikVision_ForZoom.Get();
		}

		public IDecoder createMP4VideoDecoder()
		{
			return decodersPool_HikVision.Get();
		}

		/// <summary>
		/// Claims a port, then builds the decoder with the current кадрВывести handlers. If either
		/// step throws, the message is logged and NullDecoder.Instance returned; portFinded ensures
		/// a port is released only if it was claimed, so a full table never frees port 0, which
		/// another decoder may hold.
		/// </summary>
		private IDecoder createDecoder(
			Func<uint> найтиСвободныйПорт,
			Action<uint> освободилсяПорт,
			Func<uint, IStopedDecodersController, ILogSystem, OnDecodeCallback, IDecoder> new_Decoder)
		{
			uint newPort = 0;
			bool portFinded = false;
			try
			{
				newPort = найтиСвободныйПорт();
				portFinded = true;

				return new_Decoder(newPort, stopedDecodersController, logSystem, кадрВывести);
			}
			catch(Exception ex)
			{
				logSystem.log_добавитьСобытие(new Событие(
					ex.Message, ТипСобытияEnum.ОшибкаВСистеме));

				if(portFinded)
					освободилсяПорт(newPort);

				return NullDecoder.Instance;
			}
		}

		/// <summary>
		/// Scans from 26 and skips 99, so Hik decoders get ports 26 to 98, 73 at most. Claiming
		/// under the scan's lock keeps two callers off one port; the exception for a full table is
		/// caught by createDecoder.
		/// </summary>
		private uint найтиСвободныйПортHik()
		{
			using(TimedLock.Lock(sharedResources.занятыеПортыHik_SyncRoot))
			{
				for(uint i = 26; i < sharedResources.занятыеПортыHik.Length; i++)
				{
					if(i == MPEG4AudioDecoderPort)
						continue;

					if(sharedResources.занятыеПортыHik[i])
						continue;

					sharedResources.занятыеПортыHik[i] = true;
					return i;
				}
			}
			throw new Exception("Достигнут предел числа MPEG4 декодеров");
		}

		/// <summary>
		/// Dahua ports start at 0, giving 0 to 98, 99 in all.
		/// </summary>
		private uint найтиСвободныйПортDahua()
		{
			using(TimedLock.Lock(sharedResources.занятыеПортыDahua_SyncRoot))
			{
				for(uint i = 0; i < sharedResources.занятыеПортыDahua.Length; i++)
				{
					if(i == MPEG4AudioDecoderPort)
						continue;

					if(sharedResources.занятыеПортыDahua[i])
						continue;

					sharedResources.занятыеПортыDahua[i] = true;
					return i;
				}
			}
			throw new Exception("Достигнут предел числа MPEG4 декодеров");
		}

		/// <summary>
		/// A port above 99 throws IndexOutOfRangeException.
		/// </summary>
		private void освободилсяПортHik(uint port)
		{
			using(TimedLock.Lock(sharedResources.занятыеПортыHik_SyncRoot))
			{
				sharedResources.занятыеПортыHik[port] = false;
			}
		}

		private void освободилсяПортDahua(uint port)
		{
			using(TimedLock.Lock(sharedResources.занятыеПортыDahua_SyncRoot))
			{
				sharedResources.занятыеПортыDahua[port] = false;
			}
		}

		/// <summary>
		/// Tries the matching pool first; only when Add returns false, or the type is not pooled,
		/// is the decoder disposed and its port freed. The adaptive type is tested first, so an
		/// object of both MPEG4 types goes to the zoom pool.
		/// </summary>
		public void destroyDecoder(IDecoder decoder)
		{
			if(decoder is MPEG4AdaptiveVideoDecoder)
			{
				if(decodersPool_HikVision_ForZoom.Add(decoder))
					return;
			}
			else if(decoder is MPEG4AsyncVideoDecoder)
			{
				if(decodersPool_HikVision.Add(decoder))
					return;
			}
			else if(decoder is DahuaAsyncVideoDecoder dahuaDecoder)
			{
				// A set IsNew picks the pool; when null, the smaller pool wins, ties going to
				// decodersPool_Dahua. For example, counts of 2 new and 3 old pick
				// decodersPool_DahuaNew; 3 and 3 pick decodersPool_Dahua.
				var pool = (dahuaDecoder.IsNew ?? decodersPool_DahuaNew.Count < decodersPool_Dahua.Count) ? decodersPool_DahuaNew : decodersPool_Dahua;
				if(pool.Add(decoder))
					return;
			}

			destroyDecoderInternal(decoder);

			// A disposed shared audio decoder is dropped here, so the next property read builds a
			// new one.
			using(TimedLock.Lock(sharedResources.MP4AudioDecoder_SyncRoot))
			{
				if(decoder == sharedResources._MP4AudioDecoder)
					sharedResources._MP4AudioDecoder = null;
			}
			using(TimedLock.Lock(sharedResources.DahuaAudioDecoder_SyncRoot))
			{
				if(decoder == sharedResources._DahuaAudioDecoder)
					sharedResources._DahuaAudioDecoder = null;
			}
		}

		/// <summary>
		/// Disposes first, then frees the port; a DecoderType other than HikVision or Dahua frees
		/// nothing.
		/// </summary>
		private void destroyDecoderInternal(IDecoder decoder)
		{
			decoder.Dispose();
			if(decoder is IDecoderWithPort decoderWithPort)
			{
				switch(decoderWithPort.DecoderType)
				{
					case DecoderType.HikVision:
						освободилсяПортHik(decoderWithPort.Port);
						break;
					case DecoderType.Dahua:
						освободилсяПортDahua(decoderWithPort.Port);
						break;
				}
			}
		}

		/// <summary>
		/// Returns null when the library is unavailable or ctor throws. Construction runs under
		/// FFMPEG_Dll_SyncRoot, so it cannot overlap Dispose releasing the library; errors are
		/// logged only when ffmpegDecoderCtorExceptionsFilter.Check accepts the message.
		/// </summary>
		public T createFFMPEG_H26XDecoder<T>(Func<ILogSystem, MemoryWatcher, Domination.CodecDll, OnDecodeCallback, T> ctor) where T : FFMPEG_H26XDecoder
		{
			using(TimedLock.Lock(FFMPEG_Dll_SyncRoot))
			{
				if(FfmpegDll == null)
					return default(T);

				T result;
				try
				{
					result = ctor(logSystem, memoryWatcher, FfmpegDll, кадрВывести);
					result.MaxSkipIFrames = maxSkipIFrames;
				}
				catch(Exception ex)
				{
					var message = ex.Message;
					if(ffmpegDecoderCtorExceptionsFilter.Check(message))
						logSystem.log_добавитьСобытие(new Событие("Ошибка создания декодера: " + message, ТипСобытияEnum.ОшибкаВСистеме));
					return default(T);
				}
				return result;
			}
		}

		private readonly TimeFilter<string> ffmpegDecoderCtorExceptionsFilter = new TimeFilter<string>(10000);

		/// <summary>
		/// Takes no lock itself; both callers hold FFMPEG_Dll_SyncRoot. A load failure is logged
		/// once and retried on later reads; a link failure disposes the library, logs once and sets
		/// FFMPEG_Dll_suppressCreation so no later read tries again.
		/// </summary>
		private Domination.CodecDll FfmpegDll
		{
			get
			{
				if(FFMPEG_Dll != null)
					return FFMPEG_Dll;

				if(FFMPEG_Dll_suppressCreation)
					return null;

				try
				{
					FFMPEG_Dll = new Domination.CodecDll();
				}
				catch(Exception ex)
				{
					if(!выдавалиСообщениеОбОшибкеЗагрузкиFFMPEG_Dll)
					{
						выдавалиСообщениеОбОшибкеЗагрузкиFFMPEG_Dll = true;
						var message = ex.Message + ". Проверьте наличие файла в папке установки (\"" + Application.StartupPath + "\"). При необходимости обратитесь в службу техподдержки.";
						logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
					}

					return null;
				}

				try
				{
					FFMPEG_Dll.Link();
				}
				catch(Exception ex)
				{
					FFMPEG_Dll.Dispose();
					FFMPEG_Dll = null;
					FFMPEG_Dll_suppressCreation = true;
					if(!выдавалиСообщениеОбОшибкеЛинковкиFFMPEG_Dll)
					{
						выдавалиСообщениеОбОшибкеЛинковкиFFMPEG_Dll = true;
						var message = ex.Message + ". Обратитесь в службу техподдержки";
						logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
					}
					return null;
				}

				return FFMPEG_Dll;
			}
		}

		private NamedObject FFMPEG_Dll_SyncRoot = new NamedObject("FFMPEG_Dll_SyncRoot");
		private Domination.CodecDll FFMPEG_Dll;
		private bool выдавалиСообщениеОбОшибкеЗагрузкиFFMPEG_Dll;
		private bool выдавалиСообщениеОбОшибкеЛинковкиFFMPEG_Dll;
		private bool FFMPEG_Dll_suppressCreation;
		private readonly int maxSkipIFrames;

		private IStopedDecodersController stopedDecodersController;
		private int numberOfProcessors;
		private DecodersPool decodersPool_HikVision;
		private DecodersPool decodersPool_HikVision_ForZoom;
		private DecodersPool decodersPool_Dahua;
		private DecodersPool decodersPool_DahuaNew;
	}
}

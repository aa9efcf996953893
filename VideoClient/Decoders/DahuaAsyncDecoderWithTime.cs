using System;
using Connections;
using packetParser;
using vi;
using Codecs;
namespace Decoders
{
	/// <summary>
	/// Асинхронный декодер (Dahua-пакетов) c "автоматическим" расчетом временных меток
	/// (кадры могут быть пропущены для обеспечения отсутствия задержек при кодировании "вживую").
	/// </summary>
	public abstract class DahuaAsyncDecoderWithTime : DahuaAsyncDecoder
	{
		protected override ClientDataMemento new_ClientDataMemento()
		{
			return new AsyncClientDataMemento();
		}

		protected NamedObject decoderTime_SyncRoot = new NamedObject("DahuaAsyncVideoDecoder.decoderTime_SyncRoot");

		public DahuaAsyncDecoderWithTime(uint playPort, IStopedDecodersController stopedDecodersController,
										 ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(playPort, stopedDecodersController, logSystem, memoryWatcher)
		{ }

		public DahuaAsyncDecoderWithTime(uint playPort, int SourceBufferSize, IStopedDecodersController stopedDecodersController,
										 ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(playPort, SourceBufferSize, stopedDecodersController, logSystem, memoryWatcher)
		{ }

		protected override void processClientDecode(IStreamClient client)
		{
			// корректируем смещение реального времени и времени декодера - и декодируем
			calcTimeOffset(client.LastFrameTime);
			Decode(client.OutBuffer.buffer, client.OutBuffer.DataSize);
		}

		/// <summary>
		/// Расчет поправки для реального времени клиента (для более точного определения
		/// временной позиции кадра в видеопотоке). В методе реализуется "автоматический" механизм расчета временных меток.
		/// </summary>
		/// <param name="lastFrameTime">Временная позиция последнего кадра в видеопотоке.</param>
		private void calcTimeOffset(long lastFrameTime)
		{
			using (TimedLock.Lock(decoderTime_SyncRoot))
			{
				// The offset is computed once per segment: the first frame's client time minus the
				// decoder time at that moment.
				if (timeOffsetCalculated)
					return;

				timeOffset = lastFrameTime - currDecoderTime;
				timeOffsetCalculated = true;
			}
		}


		public override void Clear()
		{
			base.Clear();
			using (TimedLock.Lock(decoderTime_SyncRoot))
			{
				timeOffset = 0;
				timeOffsetCalculated = false;
				currDecoderTime = 0;
			}
		}


		private volatile bool timeOffsetCalculated;
		/// <summary>
		/// Временное смещение, необходимое для расчета реального прогресса кадра в видеопотоке.
		/// </summary>
		protected long timeOffset;
		/// <summary>
		/// Текущая временная позиция кадра в видеопотоке в соответствии с данными декодера.
		/// </summary>
		protected int currDecoderTime;

		protected override void OnDataDecoded(ClientDataMemento clientState, IntPtr pBuf, int nSize, ref DahuaLib.FRAME_INFO pFrameInfo)
		{
			using (TimedLock.Lock(decoderTime_SyncRoot))
			{
				// Увеличение времени декодера с начала видеопотока (миллисекунд).
				int tmpDecoderTime = pFrameInfo.nStamp;
				long posInStream = 0;
				// Example: an offset of 100000 with nStamp 2040 gives 102040.
				posInStream = timeOffset + tmpDecoderTime;
				
				// при скачках во времени видеопотока заново рассчитываем "автоматическую" временую метку 
				if (timeOffsetCalculated && Math.Abs(tmpDecoderTime - currDecoderTime) > 1500)
					timeOffsetCalculated = false;

				// Zero is replaced by 1, so a computed stamp is never 0.
				if (posInStream == 0)
					posInStream = 1;

				clientState.LastFrameTime = posInStream;
				currDecoderTime = tmpDecoderTime;
			}
		}
	}
}

using Alrelin.AppFramework;
using Alrelin.BL.BD;
using Mirivio.Extentions.Configuration;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Alrelin.BL.Net.SDK
{

	#region base

	public abstract class SDKNetDataBase : ISDKDataContainer
	{
		#region functs
		/// <summary>
		/// Читает строку с указанного потока. код взят из BinaryReader т.к. там
		/// не удобно формируется строчка и распознается номер с символом '\0'
		/// </summary>
		/// <param name="br"></param>
		/// <returns></returns>
		protected string ReadString(BinaryReader br)
		{

			// The string is sent as an Int32 byte count followed by UTF-8 bytes.
			int len = br.ReadInt32();
			// A zero length reads back as null. Because WriteString also writes 0 for null, both
			// null and "" arrive as null.
			if (len == 0)
			{
				return null;
			}
			byte[] str = ReadBlock(br, len);
			string strResult = _encoding.GetString(str);
			return strResult;
		}
		/// <summary>
		/// Читает из потока не более count байт. Буфер растет по мере
		/// поступления данных, а не выделяется заранее по заявленной длине
		/// </summary>
		/// <param name="br">Входной поток</param>
		/// <param name="count">Заявленная длина в байтах</param>
		/// <returns></returns>
		private static byte[] ReadBlock(BinaryReader br, int count)
		{
			// A negative length cannot come from WriteString, so it is treated as corrupt data.
			if (count < 0)
				throw new InvalidDataException("Negative block length");
			Stream s = br.BaseStream;
			if (s.CanSeek)
			{
				// On a seekable stream the declared length is capped at the bytes that remain. A
				// large bogus length therefore never allocates more than the stream holds.
				long remaining = Math.Max(0L, s.Length - s.Position);
				if (count > remaining)
					count = (int)remaining;
				return br.ReadBytes(count);
			}
			using (MemoryStream ms = new MemoryStream())
			{
				while (count > 0)
				{
					// On a non-seekable stream the data is read in chunks of at most 81920 bytes.
					// For example, 200000 bytes arrive as 81920, 81920 and 36160. The buffer grows
					// only as data actually arrives.
					byte[] chunk = br.ReadBytes(Math.Min(count, 81920));
					// An empty chunk means the stream has ended. The result can then be shorter
					// than count.
					if (chunk.Length == 0)
						break;
					ms.Write(chunk, 0, chunk.Length);
					count -= chunk.Length;
				}
				return ms.ToArray();
			}
		}
		/// <summary>
		/// Записывает строку в указанный поток
		/// </summary>
		/// <param name="bw"></param>
		/// <param name="str"></param>
		protected void WriteString(BinaryWriter bw, string str)
		{
			if (str == null)
			{
				int len1 = 0;
				bw.Write(len1);
				return;
			}
			byte[] strBytes = _encoding.GetBytes(str);
			int len = strBytes.Length;
			bw.Write(len);
			bw.Write(strBytes);
		}
		/// <summary>
		/// Чиатет поток в MemoryStream. Закуска из потока должна содержать
		/// только картинку
		/// </summary>
		/// <param name="br">Входной поток</param>
		/// <param name="lenght">Длина в байтах, которую нужно считать</param>
		/// <param name="memStrm">MemoryStream, куда будет производиться запись</param>
		protected void ReadBytesToStream(BinaryReader br, int lenght, ref System.IO.MemoryStream memStrm)
		{
			// With zero or a negative length the stream stays as it was, which is null for a fresh
			// event.
			if (lenght <= 0)
				return;
			byte[] buffer = ReadBlock(br, lenght);
			// The stream wraps a new buffer that starts at position 0, ready for
			// Bitmap.FromStream.
			memStrm = new MemoryStream(buffer);

		}
		/// <summary>
		/// Создает Bitmap Картинку из MemoryStream
		/// </summary>
		/// <param name="stream">MemoryStream, из которого будет идти чтение</param>
		/// <returns></returns>
		protected System.Drawing.Bitmap CreateBitmapFromStream(System.IO.MemoryStream stream)
		{
			using (Bitmap bmp = (Bitmap)Bitmap.FromStream(stream))
			{
				// The bitmap is cloned so the returned image no longer depends on the decoded one,
				// which is disposed here.
				return (Bitmap)bmp.Clone();
			}
		}
		/// <summary>
		/// Записывает картинку в stream
		/// </summary>
		/// <param name="bm"></param>
		/// <param name="stream"></param>
		protected void WriteImage(Bitmap bm, MemoryStream stream)
		{
			if (bm == null)
			{
				return;
			}
			try
			{
				// The image is copied before saving, so the caller's bitmap is never the one
				// written out as JPEG.
				using (Bitmap m = new Bitmap(bm))
				{
					m.Save(stream, ImageFormat.Jpeg);
				}
			}
			catch (Exception)
			{
				if (Debugger.IsAttached)
					Debugger.Break();
				// On a failed save the position is reset to 0. The caller reads the position as
				// the byte count, so the image is recorded as 0 bytes.
				stream.Position = 0;
			}
		}
		//позволяет установить флаг достоверности записи распознавания
		public static void SetFlag(ref int value, ushort bitIndex)
		{
			// The bit index must be 0..31. For example, bitIndex 2 gives mask 4, and 5 | 4 = 5.
			int mask = 1 << bitIndex;
			value |= mask;
		}
		//устанавливает флаг о том, что запись распознавания - не
		//достоверна
		public static void ClearFlag(ref int value, ushort bitIndex)
		{
			int mask = 1 << bitIndex;
			// For example, clearing bit 0 of 5 gives 5 & ~1 = 4.
			value &= ~mask;
		}
		//узнает, соответствует ли значение параметра бита
		public static bool IsFlagRaised(int value, ushort bitIndex)
		{
			int mask = 1 << bitIndex;
			int	result = value & mask;
			// This is true only when the bit is set. For example, value 6 with bit 1 gives 6 & 2 =
			// 2, so the result is true.
			return result == mask ? true : false;
		}
		#endregion

		#region Interface implimentation
		/// <summary>
		/// Читает данные из переданного потока
		/// </summary>
		/// <param name="br">stream, из которого происходит чтение</param>
		public abstract void ReadData(BinaryReader br);
		/// <summary>
		/// Записывает данные в переданный поток
		/// </summary>
		/// <param name="bw">stream, в который происходит запись</param>
		public abstract void WriteData(BinaryWriter bw, int options);
		#endregion

		/// <summary>
		/// общие свойства и обращения перед конструированием
		/// любого экземпляра
		/// </summary>
		protected virtual void Init()
		{
			// Strings are encoded as UTF-8 on both sides.
			_encoding = new UTF8Encoding();
		}
		public SDKNetDataBase()
		{
			Init();
		}
		/// <summary>
		/// Конструктор считывает дату из потока. Конструктор необходим
		/// для считывания из потока, кода он содержит в себе
		/// вызов виртуальных методов
		/// </summary>
		/// <param name="br">Поток для считывания данных</param>
		public SDKNetDataBase(BinaryReader br)
		{
			// ReadData is virtual and runs inside the base constructor, before the derived
			// constructor bodies and field initialisers run. A ReadData override must not depend
			// on state set in those.
			Init();
			ReadData(br);
		}
		private System.Text.Encoding _encoding;
	}

	#endregion

	#region ConnectRequest
	/// <summary>
	/// The field order in ReadData and WriteData is the wire format. The two methods must stay in
	/// the same order.
	/// </summary>
	public class SDKNetDataConnectionRequest : SDKNetDataBase
	{
		#region helpers
		/// <summary>
		/// Индекс бита, позволяющий включить/выключить канал
		/// </summary>
		public const ushort BitIndexOnOffChannel = 0;
		/// <summary>
		/// Индекс бита, указывающего на необходимость передачи картинки машины
		/// </summary>
		public const ushort BitIndexCarImage = 1;
		/// <summary>
		/// индекс бита, указывающего на необходимость передачи картинки номера
		/// </summary>
		public const ushort BitIndexCarNoImage = 2;
		/// <summary>
		/// индекс бита, указывающий на необходимость присылать только финальные резутьаты
		/// распознавания
		/// </summary>
		public const ushort BitIndexFinalResultOnly = 3;
		/// <summary>
		/// индекс бита, указывающий на необходимость присылать на подключение после того, как клиент
		/// подключился последние зарегистрированные события через тот же канал
		/// </summary>
		public const ushort BitIndexLastEventNeeded = 4;
		/// <summary>
		/// индекс бита, указывающий на необходимость присылать информацию о переименовании
		/// каналов и их параметрах
		/// </summary>
		public const ushort BitIndexGlobalNeedRenameInformation = 0;
		#endregion

		#region Data
		/// <summary>
		/// Опции подключения для канала 1
		/// </summary>
		private int _connectOptionsChannel1;
		/// <summary>
		/// Опции подключения для канала 2
		/// </summary>
		private int _connectOptionsChannel2;
		/// <summary>
		/// Опции подключения для канала 3
		/// </summary>
		private int _connectOptionsChannel3;
		/// <summary>
		/// Опции подключения для канала 4
		/// </summary>
		private int _connectOptionsChannel4;
		/// <summary>
		/// Глобальные опции подключения
		/// </summary>
		private int _globalConnectionOptions;
		/// <summary>
		/// Пароль подключения, которым обладает клиент
		/// </summary>
		private string _connectPsw = null;
		/// <summary>
		/// Версия протокола клиента
		/// </summary>
		private int _clientProtocol = 0;
		#endregion

		#region Properties
		public string Psw { get { return _connectPsw; } set { _connectPsw = value; } }
		/// <summary>
		/// Свойства
		/// </summary>
		public int Protocol
		{
			get { return _clientProtocol; }
			set { _clientProtocol = value; }
		}
		/// <summary>
		/// Глобальные опции подключения
		/// </summary>
		public int GlobalConnectionOptions
		{
			get { return _globalConnectionOptions; }
			set { _globalConnectionOptions = value; }
		}
		/// <summary>
		/// Опции подключения для канала 1
		/// </summary>
		public int Options1Flags
		{
			get { return _connectOptionsChannel1; }
			set { _connectOptionsChannel1 = value; }
		}
		/// <summary>
		/// Опции подключения для канала 2
		/// </summary>
		public int Options2Flags
		{
			get { return _connectOptionsChannel2; }
			set { _connectOptionsChannel2 = value; }
		}
		/// <summary>
		/// Опции подключения для канала 3
		/// </summary>
		public int Options3Flags
		{
			get { return _connectOptionsChannel3; }
			set { _connectOptionsChannel3 = value; }
		}
		/// <summary>
		/// Опции подключения для канала 4
		/// </summary>
		public int Options4Flags
		{
			get { return _connectOptionsChannel4; }
			set { _connectOptionsChannel4 = value; }
		}
		#endregion

		public SDKNetDataConnectionRequest() { }

		public SDKNetDataConnectionRequest(BinaryReader br) : base(br) { }

		#region implimentation

		public override void ReadData(BinaryReader br)
		{
			_connectOptionsChannel1 = br.ReadInt32();
			_connectOptionsChannel2 = br.ReadInt32();
			_connectOptionsChannel3 = br.ReadInt32();
			_connectOptionsChannel4 = br.ReadInt32();
			_globalConnectionOptions = br.ReadInt32();
			// Because the password is read through ReadString, an empty password arrives as null.
			_connectPsw = ReadString(br);
			_clientProtocol = br.ReadInt32();
		}

		public override void WriteData(BinaryWriter bw, int options)
		{
			bw.Write(_connectOptionsChannel1);
			bw.Write(_connectOptionsChannel2);
			bw.Write(_connectOptionsChannel3);
			bw.Write(_connectOptionsChannel4);
			bw.Write(_globalConnectionOptions);
			WriteString(bw, _connectPsw);
			bw.Write(_clientProtocol);
		}
		#endregion
	}

	#endregion

	#region connectAck

	/// <summary>
	///Ответ серверу на запрос подключения
	/// </summary>
	public class SDKNetDataConnectionAck : SDKNetDataBase
	{
		#region Data
		/// <summary>
		/// Код ошибки подключения
		/// </summary>
		public int ConnectionErrorCode;
		/// <summary>
		/// Версия протокола передачи данных
		/// </summary>
		public int ServerProtocol;

		#endregion
		#region constructors
		public SDKNetDataConnectionAck() { }

		public SDKNetDataConnectionAck(BinaryReader br) : base(br) { }
		#endregion

		#region overrides
		public override void ReadData(BinaryReader br)
		{
			// The error code is read before the protocol, in the same order WriteData uses.
			ConnectionErrorCode = br.ReadInt32();
			ServerProtocol = br.ReadInt32();
		}

		public override void WriteData(BinaryWriter bw, int options)
		{
			bw.Write(ConnectionErrorCode);
			bw.Write(ServerProtocol);
		}
		#endregion
	}

	#endregion
 	#region EventData
	public class SDKNetDataEvent : SDKNetDataBase
	{
		#region constructor
		public SDKNetDataEvent()
		{
			// Config is taken from the current ConfigManager. For a received event this happens
			// only after ReadData has already run in the base constructor.
			_config = Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance.Current;
		}

		public SDKNetDataEvent(BinaryReader br)	: base(br)
		{
			_config = Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance.Current;
		}
		#endregion

		#region const

		#endregion
		#region driver properties
		private string _hostIp;
		private ushort _hostPort;
		private int _camIndex;
		#endregion
		#region data members
		private int _channelIndex;
		private string _carNo;
		private int _direction;
		private int _flags;
		private Int64 _time;
		private UInt64 _dbId;
		#endregion
		#region image stuff
		private int _carImageSize;
		private int _carNoImageSize;
		private MemoryStream _memStreamCarImage;
		private MemoryStream _memStreamCarNoImage;
		private IServerConfig _config;
		#endregion
		#region properties
		public string CarNo { get { return _carNo; } }
		public int ChannelIndex { get { return _channelIndex; } }
		#endregion
		#region destructor
		/// <summary>
		/// Освобождает потоки с картинками
		/// </summary>
		public void Dispose()
		{
			if(_memStreamCarImage != null) { _memStreamCarImage.Close(); _memStreamCarImage = null;}
			if(_memStreamCarNoImage != null) { _memStreamCarNoImage.Close(); _memStreamCarNoImage = null; }
		}
		#endregion
		#region Interface implimentation
		/// <summary>
		/// Читает события машины из BinaryReader
		/// </summary>
		/// <param name="br">Объект, из которого будет производиться чтение</param>
		public override void ReadData(BinaryReader br)
		{
			_hostIp = ReadString(br);
			_hostPort = br.ReadUInt16();
			_camIndex = br.ReadInt32();
			_channelIndex = br.ReadInt32();
			_carNo = ReadString(br);
			_direction = br.ReadInt32();
			_flags = br.ReadInt32();
			_time = br.ReadInt64();
			_dbId = br.ReadUInt64();
			// The images must come last. Their sizes and bytes follow all the fixed fields.
			ReadImages(br);
		}
		/// <summary>
		/// Записывает события машины в BinaryWriter
		/// </summary>
		/// <param name="bw">Объект, в который будет производиться запись</param>
		public override void WriteData(BinaryWriter bw, int options)
		{
			WriteString(bw, _hostIp);
			bw.Write(_hostPort);
			bw.Write(_camIndex);
			bw.Write(_channelIndex);
			WriteString(bw, _carNo);
			bw.Write(_direction);
			bw.Write(_flags);
			bw.Write(_time);
			bw.Write(_dbId);
			WriteImages (bw, options);
		}
		#endregion
		#region image stuff


		/// <summary>
		/// Читает картинки с BinaryReader. Сначала считывает размер картиок,
		/// затем - сами картинки, как последовательность байт
		/// </summary>
		/// <param name="br">Объект, с которого будет производиться чтение</param>
		private void ReadImages(BinaryReader br)
		{
			// Both sizes come before any image bytes. The car image bytes precede the plate image
			// bytes.
			_carImageSize = br.ReadInt32();
			_carNoImageSize = br.ReadInt32();
			if(_carImageSize != 0)
				ReadBytesToStream(br, _carImageSize, ref _memStreamCarImage);
			if(_carNoImageSize != 0)
				ReadBytesToStream(br, _carNoImageSize, ref _memStreamCarNoImage);
		}
		/// <summary>
		/// создает картинку машины из буфера потока, хранимого в объекте данных
		/// </summary>
		/// <returns>картинка</returns>
		public Bitmap CreateCarImage()
		{
			if (_memStreamCarImage == null || _carImageSize == 0)
				return null;
			return CreateBitmapFromStream(_memStreamCarImage);
		}
		/// <summary>
		/// создает картинку номера из буфера потока, хранимого в объекте данных
		/// </summary>
		/// <returns></returns>
		public Bitmap CreateCarNoImage()
		{
			if(_memStreamCarNoImage == null || _carNoImageSize == 0)
				return null;
			return CreateBitmapFromStream(_memStreamCarNoImage);
		}
		/// <summary>
		/// Записывает картинки в поток. Сначала записывает размеры картинок, затем - сами картинки.
		/// При записи картинок, идет сохранение их размеров, а тип каждой - INT32
		/// </summary>
		/// <param name="bw">BinaryWriter, в который будет осуществляться запись</param>
		private void WriteImages(BinaryWriter bw, int options)
		{
			int carImageSize, 
				carNoImageSize;
			// The sender's options choose which images go out. An image that was not requested is
			// sent with size 0 and no bytes.
			if (SDKNetDataBase.IsFlagRaised(options, SDKNetDataConnectionRequest.BitIndexCarImage))
				carImageSize = _carImageSize;
			else
				carImageSize = 0;
			if (SDKNetDataBase.IsFlagRaised(options, SDKNetDataConnectionRequest.BitIndexCarNoImage))
				carNoImageSize = _carNoImageSize;
			else
				carNoImageSize = 0;

			bw.Write(carImageSize);
			bw.Write(carNoImageSize);
			if (carImageSize != 0)
				bw.Write(_memStreamCarImage.GetBuffer(), 0, carImageSize);
			if (carNoImageSize != 0)
				bw.Write(_memStreamCarNoImage.GetBuffer(), 0, carNoImageSize);
		}
		#endregion
		#region Public methods

		/// <summary>
		/// Устанавливает машину
		/// </summary>
		/// <param name="dsc">Описание машины</param>
		public void SetCar(CarDescription dsc, bool finalDetection)
		{
			//channel name stuf
			var channels = BL.BD.Requests.ChannelsRequester.GetChannels(_config.ApplicationKey);
			// An unknown or out-of-range channel leaves the host empty and sets the camera index
			// to -1. The event is still sent.
			if(channels == null || dsc.channelIndex < 0 || dsc.channelIndex >= channels.Length)
			{
				_hostIp = null;
				_hostPort = 0;
				_camIndex = -1;
			}
			else
			{
				var ch = channels[dsc.channelIndex];
				_hostIp = ch.ip;
				_hostPort = ch.port;
				_camIndex = ch.camIndex;
			}

			_channelIndex = dsc.channelIndex;
			_carNo = dsc.carNo;
			_direction = dsc.carDirection;
			// Flag 1 marks a final detection. IsCarWasAddedToDatabase reads the same value.
			if(finalDetection)
				_flags = 1;
			else
				_flags = 0;
			// The time is sent as a UTC Windows file time, in 100 ns ticks since 1601.
			_time = dsc.time.ToFileTimeUtc();
			_dbId = dsc.carId;
			SaveImagesToMemory(dsc);
		}
		
		public void SetCar(EventArgIfaceSDK ev)
		{
			ChannelDescription[] channels;
			// Without database access the channel list is not queried, and the fallback below uses
			// the values in the event.
			if(ev.MayDBConnect)
			{
				channels = BL.BD.Requests.ChannelsRequester.GetChannels(_config.ApplicationKey);
			}
			else
			{
				channels = null;
			}
			if(channels == null || ev.ChannelIndex < 0 || ev.ChannelIndex >= channels.Length)
			{
				_hostIp = ev.Ip;
				// Without a channel description the port is fixed at 7000.
				_hostPort = 7000;
				_camIndex = ev.CamIndex;
			}
			else
			{
				var ch = channels[ev.ChannelIndex];
				_hostIp = ev.Ip;
				_hostPort = ch.port;
				_camIndex = ch.camIndex;
			}

			_channelIndex = ev.ChannelIndex;
			_carNo = ev.CarNo;
			_direction = ev.Direction;
			// Events built this way are always marked as final, and the database id is 0.
			_flags = 1;
			_time = System.DateTime.Now.ToFileTimeUtc();
			_dbId = 0;
			
			/*
			 *Загрузка картинок 
			 */
			CarDescription dsc = new CarDescription();
			try
			{
				// A missing or unreadable image file is skipped silently. The event is then sent
				// without that image.
				if(ev.CarImage != null && ev.CarImage != string.Empty)
					dsc.carImage = (System.Drawing.Bitmap)Bitmap.FromFile(ev.CarImage);
			}
			catch
			{}
			try
			{
				if(ev.CarNoImage != null && ev.CarNoImage != string.Empty)
					dsc.carNoImage = (System.Drawing.Bitmap)Bitmap.FromFile(ev.CarNoImage);
			}
			catch
			{}
			try
			{
				SaveImagesToMemory(dsc);
			}
			finally
			{
				// The bitmaps loaded from file are released once they have been encoded into
				// memory, even if encoding throws.
				dsc.ReleaseOrigin();
			}
		}
		/// <summary>
		/// Ф-я возвращает true, если событие проихошло в базе данных (по умолчанию все так
		/// и есть), или false - если в базу не было добавлено
		/// </summary>
		/// <returns>If Was in DB and sended - true; if was in DB, but not sended - false</returns>
		public bool IsCarWasAddedToDatabase()
		{
			return _flags == 1;
		}
		/// <summary>
		/// Save current images from CarDescription object to local memory
		/// </summary>
		/// <param name="car">CarDescription object with loaded images</param>
		private void SaveImagesToMemory(CarDescription car)
		{
			SaveImagesToMemory(car.carImage, car.carNoImage);
		}

		/// <summary>
		/// Сохраняет текущее значение картинок в себя
		/// </summary>
		/// <param name="carImage">Картинка машины</param>
		/// <param name="carNoImage">Картинка номера</param>
		private void SaveImagesToMemory(Bitmap carImage, Bitmap carNoImage)
		{
			if (carImage != null)
			{
				_memStreamCarImage = new MemoryStream();
				WriteImage (carImage, _memStreamCarImage);
				// The image size is the number of bytes written, taken before the position is
				// rewound for reading.
				_carImageSize = (int)_memStreamCarImage.Position;
				_memStreamCarImage.Position = 0;
			}
			else
				_carImageSize = 0;
			if (carNoImage != null)
			{
				_memStreamCarNoImage = new MemoryStream();
				WriteImage(carNoImage, _memStreamCarNoImage);
				_carNoImageSize = (int)_memStreamCarNoImage.Position;
				_memStreamCarNoImage.Position = 0;
			}
			else
				_carNoImageSize = 0;
		}


		#endregion
	}
		#endregion
	#region сorrection
	public class SDKNetDataCorrection : SDKNetDataBase
	{
		#region Data members
		/// <summary>
		/// Id записи распознавания, которая была изменена
		/// </summary>
		public UInt64 Id;
		/// <summary>
		/// новое направление машины, если имело место быть
		/// переименование
		/// </summary>
		public int Direction;
		/// <summary>
		/// Новый номер машины, если имело место быть переименование
		/// </summary>
		public string CarNo;
		#endregion

		public SDKNetDataCorrection()
		{

		}
		public SDKNetDataCorrection(BinaryReader br) : base (br)
		{

		}
		#region overrides
		public override void ReadData(BinaryReader br)
		{
			Id = br.ReadUInt64();
			Direction = br.ReadInt32();
			CarNo = ReadString(br);
		}
		public override void WriteData(BinaryWriter bw, int options)
		{
			bw.Write(Id);
			bw.Write(Direction);
			WriteString(bw, CarNo);
		}
		#endregion
	}
	#endregion
	#region ChannelOne
	/// <summary>
	/// One channel entry consists of Ip, Port, CamIndex and Options, in that order.
	/// </summary>
	public class SDKNetDataChannelOne : SDKNetDataBase
	{
		#region constructor

		public SDKNetDataChannelOne()
		{
			
		}

		public SDKNetDataChannelOne(BinaryReader br) : base(br)
		{
		}
		#endregion
		#region flags
		public const int BitIndexOnOffChannel = 0;
		#endregion
		#region data members
		public string Ip;
		public UInt16 Port;
		public Int32 CamIndex;
		public int Options;
	#endregion
		#region interface impliment
		public override void ReadData (BinaryReader br)
		{
			Ip = ReadString (br);
			Port = br.ReadUInt16 ();
			CamIndex = br.ReadInt32 ();
			Options = br.ReadInt32 ();
		}

		public override void WriteData (BinaryWriter bw, int options)
		{
			WriteString (bw, Ip);
			bw.Write (Port);
			bw.Write (CamIndex);
			bw.Write (Options);
		}
		#endregion
		#region public funs
		public void SetChannelDsc(ChannelDescription dsc)
		{
			Options = 0;
			if (dsc.Correct)
			{
				Ip = dsc.ip;
				Port = dsc.port;
				CamIndex = dsc.camIndex;
				// The on/off bit is set only for channels whose description is marked correct.
				// Other channels go out with no address and camera index -1.
				SetFlag(ref Options, BitIndexOnOffChannel);
			}
			else
			{
				Ip = null;
				Port = 0;
				CamIndex = -1;
				ClearFlag(ref Options, BitIndexOnOffChannel);
			}
		}
		#endregion
	}
	#endregion
	#region Channel
	public class SDKNetDataChannel : SDKNetDataBase
	{

		public SDKNetDataChannelOne GetChannel(int index)
		{
			if (index < 0 || index >= ChannelCount)
				throw new ArgumentOutOfRangeException();
			return _channelDescr[index];
		}
		/// <summary>
		/// ChannelCount is read from the config once, when the type is first used. Sender and
		/// receiver must agree on it, because ReadData always reads exactly that many entries.
		/// </summary>
		private SDKNetDataChannelOne[] _channelDescr = 
			new SDKNetDataChannelOne[ChannelCount];
		private static IServerConfig config = Mirivio.Extentions.Configuration.Implimentation
			.ConfigManager.Instance.Current;
		public static int ChannelCount = config.MaxChannelCount;

		public SDKNetDataChannel() { }

		public SDKNetDataChannel(BinaryReader br) : base(br) { }

		#region implimentation

		public override void ReadData(BinaryReader br)
		{
			// There is no count on the wire. Both sides must use the same MaxChannelCount.
			for (int i = 0; i < ChannelCount; i++)
				_channelDescr[i] = new SDKNetDataChannelOne(br);
		}

		public override void WriteData(BinaryWriter bw, int options)
		{
			// Every slot must be filled before writing. A slot that was never set is null here.
			foreach (SDKNetDataChannelOne sdkChDescr in _channelDescr)
				sdkChDescr.WriteData(bw, options);
		}
		#endregion

		public void SetChannels(ChannelDescription[] descr)
		{
			for(int i = 0; i < ChannelCount; i++)
			{
				// A null array or null entry leaves its slot unset. The array must have at least
				// ChannelCount entries.
				if(descr != null)
					if(descr[i] != null) 
					{
						_channelDescr[i] = new SDKNetDataChannelOne();
						_channelDescr[i].SetChannelDsc(descr[i]);
					}
			}
		}
	}
	#endregion
}

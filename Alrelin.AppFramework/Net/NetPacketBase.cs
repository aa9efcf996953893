using System;
using System.IO;

namespace Alrelin.AppFramework.Net
{
  /// <summary>
  /// Сетевой пакет
  /// </summary>
  public class NetPacketBase
  {
    #region Private members

    private long _count;
    private readonly uint _type;

    #endregion


    #region Свойства и методы которые должны переопределять наследники
    
    public const uint TypeCheckAnswer = 0;
    public const uint TypeCheckAck = 1;
    public const uint TypeConnect = 2;
    public const uint MaxTypeValue = 2;

    /// <summary>
    /// Получить максимальное значения типа сообщения
    /// </summary>
    /// <returns>Максимально возможное значение типа</returns>
    protected virtual uint GetMaxTypeVal()
    {
        return MaxTypeValue;
    }

    /// <summary>
    /// Для записи в поток
    /// </summary>
    protected virtual void WriteData(BinaryWriter bw, int options)
    {
    }

    /// <summary>
    /// Для чтения из потока
    /// </summary>
    protected virtual void ReadData(BinaryReader br)
    {
    }

    /// <summary>
    /// Записать данные для зоединения
    /// </summary>
    protected virtual void WriteConnectData(BinaryWriter bw)
    {
    }
    /// <summary>
    /// Проверить дынные в сообщении о првом соединении
    /// </summary>
    /// <param name="br">Подтверждение</param>
    /// <returns>True, если все ок</returns>
    protected virtual bool CheckConnectData(BinaryReader br)
    {
      return true; //По умолчанию всегда подтверждаем
    }
    #endregion

    #region Методы

    ///<summary>
    /// Конструктор для сервера
    ///</summary>
    public NetPacketBase(uint type)
    {
      // GetMaxTypeVal is virtual and is called from the constructor, so a subclass override runs
      // before that subclass's own fields are set; it should return a constant.
      if (type > GetMaxTypeVal())
        throw new Exception("Указан недопустимый тип пакета " + type);

      _type = type;
      _count = 0;
    }

    /// <summary>
    /// Конструктор для клиента, считывает из потока
    /// </summary>
    public NetPacketBase(BinaryReader br)
    {
      // The header is an 8-byte length followed by a 4-byte type, matching MinPacketSize = 12 and
      // StartTypeIndex = 8.
      _count = br.ReadInt64();
      _type = br.ReadUInt32();

      if (_type > GetMaxTypeVal())
        throw new Exception("Получен недопустимый тип пакета " + _type); 

      // Connect packets read only their connect data, and a failed check throws; every other type,
      // including TypeCheckAnswer and TypeCheckAck, goes to ReadData.
      if ((_type == TypeConnect) && (!CheckConnectData(br)))
        throw new Exception("Пришел не верный запрос на подключение");
      else if (_type != TypeConnect)
        ReadData(br);
    }

    /// <summary>
    /// Записать данные об обьекте в BinaryWriter
    /// </summary>
    public void Write(BinaryWriter bw, int options)
    {
      long beginPos, endPos;

      long zero = 0;
      beginPos = bw.BaseStream.Position;
      //тут будет длина пакета, которую мы не знаем
      bw.Write(zero);
      //записываем тип пакета
      bw.Write(_type);

      // Types 0 and 1 carry only the header, while types above TypeConnect are subclass packets
      // that write their own payload.
      if (_type > TypeConnect)
        WriteData(bw, options);
      else if (_type == TypeConnect)
        WriteConnectData(bw);

      endPos = bw.BaseStream.Position;
      //считаем длину пакета
      zero = endPos - beginPos;
      // BaseStream must be seekable, because the 8-byte placeholder is overwritten in place and
      // the position is then moved back to the end.
      bw.BaseStream.Position = beginPos;
      //записываем вычесленную длину в начало пакета
      bw.Write(zero);
      bw.BaseStream.Position = endPos;
      _count = zero;
    }

    ///<summary>
    /// Получить размер пакета
    ///</summary>
    ///<param name="beginMessage">Первый восемь байт пакета</param>
    ///<returns>размер пакета</returns>
    public static long GetPacketSize(byte[] beginMessage)
    {
      // The array must hold at least 8 bytes; the value is read in the machine's byte order, just
      // as BinaryWriter wrote it.
      return BitConverter.ToInt64(beginMessage, StartLenghtIndex);
    }

    ///<summary>
    /// Получить тип пакета
    ///</summary>
    ///<param name="beginMessage">Первые байты пакета</param>
    ///<returns>Тип пакета</returns>
    public static uint GetType(byte[] beginMessage)
    {
      // The array must hold at least 12 bytes (MinPacketSize), since the type starts at offset 8.
      return BitConverter.ToUInt32(beginMessage, StartTypeIndex);
    }
    #endregion


    #region Свойства

    public long BytesCount
    {
      // This stays 0 for packets built by type until Write runs; for packets read from a stream it
      // holds the length read from the header.
      get { return _count; }
    }

    public uint TypeInt
    {
      get { return _type; }
    }
    #endregion


    #region Константы

    private const int StartLenghtIndex = 0;
    private const int StartTypeIndex = 8;
    public const long MinPacketSize = 12;//размер минимального пакета (что-бы считался)
    #endregion


  }
}

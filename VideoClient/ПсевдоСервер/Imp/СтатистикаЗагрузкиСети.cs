using System;
using System.Net;
using System.Net.NetworkInformation;

namespace ПсевдоСервер.Imp
{	
    public class СтатистикаЗагрузкиСетиStub : IСтатистикаЗагрузкиСети
    {
        public float Загрузка
        {
            // -1 is the same value the real class reports before its first measurement.
            get { return -1; }
        }

        public bool IsStub
        {
            get { return true; }
        }

        public override string ToString()
        {
            return "[нет данных]";
        }
    }
    /// <summary>
    /// Статистика загрузки сетевого соединения
    ///  
    /// Для того, чтобы опросить сетевой интерфейс, 
    /// достаточно создать экземпляр этого класса, 
    /// указав обследуемый адрес (var item = CreateFor(ip))
    /// и установить таймер, вызывающий item.CalcUsing(DateTime.Now) 
    /// с численностью секунд, по истечении которой нужно сделать опрос.
    /// </summary>
    public class СтатистикаЗагрузкиСети: IСтатистикаЗагрузкиСети
    {
        public bool IsStub { get { return false; } }

        private NetworkInterface adapter;
        public NetworkInterface Adapter { get { return adapter; } }

        /// <summary>
        /// Создать объект статистики для сетевого интерфейса заданного адреса
        /// </summary>
        /// <param name="adapter">сетевой интерфейс для создания статистики</param>
        public СтатистикаЗагрузкиСети(NetworkInterface adapter)
        {
            this.adapter = adapter;
        }

        /// <summary>
        /// Создает статистику для сетевого интерфейса, с данным адресом. 
        /// </summary>
        /// <param name="address">адрес, для одного из сетевых интерфейсов которого вычислить статистику</param>
        /// <returns>возвращает статистику для сетевого интерфейса, с данным адресом</returns>
        /// <exception cref="Exception">если указанный адрес не найден в объектах статистики сетевых интерфейсов</exception>
        public static СтатистикаЗагрузкиСети CreateFor(IPAddress address)
        {
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation uipi in nic.GetIPProperties().UnicastAddresses)
                {
                    if (address.Equals(uipi.Address))
                    {
                        return new СтатистикаЗагрузкиСети(nic);
                    }
                }
            }
            // Thrown when no interface has a unicast address equal to the given one.
            throw new Exception("Не найден сетевой интерфейс для адреса " + address);
        }
	 
        /// <summary>
        /// Возвращает текстовое представление сетевого интерфейса c его загрузкой
        /// </summary>
        /// <returns>текстовое представление</returns>
        public override string ToString()
        {
            // The fraction is scaled and truncated: 0.257 shows as "25 %". A negative value shows
            // the placeholder.
            string detailed = Загрузка<0 ? "[не определено]" : (int)(Загрузка*100) +" %";
            return adapter.Description + ": " + detailed;
        }

        private float загрузка = -1;
        /// <summary>
        /// Возвращает вычисленную загрузку или -1, если она еще не вычислялась
        /// <see cref="CalcUsing"/>
        /// </summary>
        public float Загрузка
        {
            get { return загрузка; }
        }

        private DateTime prevNow = DateTime.MinValue;
        private long prevBytesReceived;
        /// <summary>
        /// Выполнить вычисление загрузки сети и сделать ее доступной в свойстве <see cref="Загрузка"/>
        /// </summary>
        /// <param name="now">время, которое считается за текущее</param>
        /// <returns>установленное значение свойства <see cref="Загрузка"/></returns>
        public float CalcUsing(DateTime now)
        {
            // A zero Speed is reported as 100 without sampling, so the division below never sees a
            // zero speed and the previous sample stays as it was.
            if (adapter.Speed == 0)
            {
                загрузка = 100;
                return загрузка;
            }

            var currentBytes = adapter.GetIPv4Statistics().BytesReceived;

            try
            {
                if (prevNow == DateTime.MinValue)
                {
                    загрузка = -1;
                    return загрузка;
                }

                // Passing the same now twice gives a zero interval, and the float division then
                // yields Infinity or NaN rather than throwing.
                var currentInterval = (float)now.Subtract(prevNow).TotalSeconds;
                var bytesDiff = (float)(currentBytes - prevBytesReceived);
                var currentBps = bytesDiff / currentInterval;
     
                var адаптерSpeed = adapter.Speed;
                // Speed is in bits per second, so the result is a fraction. For example, 1,250,000
                // bytes in 1 s on a 100,000,000 bps link gives 10,000,000 / 100,000,000 = 0.1.
                // Only received bytes count.
                загрузка = currentBps * 8.0f / адаптерSpeed;
                return загрузка;
            }
            finally
            {
                // This runs on the first call's early return too, so the first call only records a
                // baseline and each later call measures against the call before it.
                prevNow = now;
                prevBytesReceived = currentBytes;
            }
        }
    }
}

using System.Collections;
using System.Threading;
using packetParser;

namespace vi
{
    /// <summary>
    /// Класс-пул для запаса объектов PacketParser.TPacket
    /// </summary>
    public class PacketPool
    {
        /// <summary>
        /// Список для запаса объектов PacketParser.TPacket
        /// </summary>
        private ArrayList pool;
        private NamedObject syncRoot = new NamedObject("PacketPool_syncRoot");

        /// <summary>
        /// Конструктор.
        /// </summary>
        public PacketPool()
        {
            pool = new ArrayList();
        }

        /// <summary>
        /// Инициирует удаление объектов PacketParser.TPacket
        /// </summary>
        public void Dispose()
        {
            using (TimedLock.Lock(syncRoot))
            {
                pool.Clear();
            }
        }

        /// <summary>
        /// Создает объект PacketParser.TPacket с переданным количеством памяти под данные.
        /// Если память выделить не удалось, то метод вернет null.
        /// </summary>
        /// <param name="datasize"></param>
        /// <returns></returns>
        public unsafe TPacket acquirePacket(int datasize)
        {
            // Nothing is taken from the pool; each call builds a new packet.
            TPacket p = null;
            // The size covers the image header as well as the data.
            datasize += packetConsts.PIMAGEHEADERSIZE;
            if (p == null)
            {
                //если пусто, то создаем свежий объект
                try
                {
                    p = new TPacket((byte*)null, datasize, 0, EPacketType.ptMSJpeg);
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                fixed (byte* pp = p.buffer)
                {
                    *(int*) ((pp + 8)) = (int) EPacketType.ptMSJpeg;
                    *(int*) (pp + 12) = datasize;
                }
            }

            return p;
        }

        /// <summary>
        /// Объекты TPacket не переиспользуются, метод ничего не делает.
        /// </summary>
        /// <param name="packet"></param>
        public void releasePacket(TPacket packet)
        {
        }
    }
}

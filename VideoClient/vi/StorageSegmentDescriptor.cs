using System;
using System.Runtime.InteropServices;
using System.Text;

namespace vi
{
    public class StorageSegmentDescriptor
    {
        /// <summary>
        /// The native encoder writes at most this many characters; the buffer has one more for the
        /// terminator.
        /// </summary>
        const int MaxShortFileName = 27;

        /// <summary>
        /// Маска записи (16*2*9 бит)
        /// </summary>
        public uint Recordmask { get; set; }

        /// <summary>
        /// Маска срабатывания детекторов, кодируется также как маска записи
        /// </summary>
        public uint Alarmmask { get; set; }

        /// <summary>
        /// Маска присутствия дополнительных данных: до 4 бит - подпись Call-центра
        /// </summary>
        public Byte Miscmask { get; set; } // ссылка на дополнительные сведения для інтеркомов

        /// <summary>
        /// Индекс (порядковый номер соответствующего файла сегмента изначально. этот номер учитывается при переносе и стирании сегментов 
        /// от более старых сегментов к более новым сегментам) не уникален, это номер начальный числа, см. ниже.
        /// Номер сегмента - порядковый номер считанного сегмента (первый сегмент с наименьшим стартовым временем в данном хранилище считается первым сегментом, он получает номер 0)
        /// 27 бит
        /// </summary>
        public uint Index { get; set; }

        /// <summary>
        /// Смещение к началу сегмента на временной шкале текущего года, сутки считаются в GMT. Кодируется, величина смещена вправо относительно началв года на 300 сек, так сделано, чтобы учесть несовпадение GMT вообще и реального наличия записей в OutOfTime сегменте из-за сбоев питания и отсутствия часов.
        /// 32 бита
        /// </summary>
        public int Timeoffset { get; set; }

        /// <summary>
        /// Длительность сегмента, секунд
        /// 25 бит
        /// </summary>
        public uint Duration { get; set; }

        /// <summary>
        /// Маска каналов звука, аналогично по кодированию маске видеозаписи, максимальное количество каналов 18
        /// </summary>
        public uint Audiomask { get; set; }

        /// <summary>
        /// The native library is chosen by the bitness of the process, because a DLL can only be
        /// loaded by a process of matching bitness.
        /// </summary>
        public static StorageSegmentDescriptor Parse(string value)
        {
            var desc = new Description();
            if (Environment.Is64BitProcess)
                InteropX64.base64_seginfo_from_fn(ref desc, value);
            else
                InteropX86.base64_seginfo_from_fn(ref desc, value);
            return new StorageSegmentDescriptor
                {
                    Recordmask = desc.recordmask,
                    Alarmmask = desc.alarmmask,
                    Audiomask = desc.audiomask,
                    Duration = desc.duration,
                    Index = desc.index,
                    Miscmask = desc.miscmask,
                    Timeoffset = desc.timeoffset
                };
        }

        public string ToFileName()
        {
            var desc = new Description
                {
                    recordmask = Recordmask,
                    alarmmask = Alarmmask,
                    audiomask = Audiomask,
                    duration = Duration,
                    index = Index,
                    miscmask = Miscmask,
                    timeoffset = Timeoffset
                };

            var sb = new StringBuilder(MaxShortFileName + 1);

            if (Environment.Is64BitProcess)
                InteropX64.base64_fn_from_seg(ref desc, sb);
            else
                InteropX86.base64_fn_from_seg(ref desc, sb);

            return sb.ToString();
        }

        /// <summary>
        /// The field order and sizes must match the native structure exactly. The unused mask field
        /// only keeps the layout aligned with it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct Description
        {
            public UInt32 recordmask;
            public UInt32 alarmmask;
            private readonly UInt32 motionmask;
            public Byte miscmask;
            public UInt32 index;
            public Int32 timeoffset;
            public UInt32 duration;
            public UInt32 audiomask;
        }

        private static class InteropX64
        {
            [DllImport("storage_x64.dll")]
            public static extern void base64_seginfo_from_fn(ref Description desc, [In, MarshalAs(UnmanagedType.LPStr)] string fileName);

            [DllImport("storage_x64.dll")]
            public static extern void base64_fn_from_seg([In] ref Description desc, [Out] StringBuilder fileName);
        }

        private static class InteropX86
        {
            [DllImport("storage.dll")]
            public static extern void base64_seginfo_from_fn(ref Description desc, [In, MarshalAs(UnmanagedType.LPStr)] string fileName);

            [DllImport("storage.dll")]
            public static extern void base64_fn_from_seg([In] ref Description desc, [Out] StringBuilder fileName);
        }
    }
}

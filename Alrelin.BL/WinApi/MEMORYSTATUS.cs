using System;
using System.Runtime.InteropServices;

namespace Alrelin.BL.WinApi
{
    /// <summary>
    /// Sequential layout keeps field order and width matching the native structure; every field is
    /// 32 bits.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MEMORYSTATUS
    {
        /// <summary>
        /// The caller must set this to the struct size before the call.
        /// </summary>
        public UInt32 dwLength;     //размер структуры
        public UInt32 dwMemoryLoad; //число, показывающее расходование памяти в процентах
        /// <summary>
        /// These 32-bit fields can't exceed about 4 GB, since UInt32 tops out at 4,294,967,295.
        /// </summary>
        public UInt32 dwTotalPhys;  //размер реальной памяти в байтах
        public UInt32 dwAvailPhys;  //свободная реальная память в байтах
        public UInt32 dwTotalPageFile;  //размер файла подкачки в байтах
        public UInt32 dwAvailPageFile;  //неиспользуемая память файла подкачки в байтах
        public UInt32 dwTotalVirtual;   //полный объем виртуальной памяти программы в байтах
        public UInt32 dwAvailVirtual;   //свободная виртуальная память программы в байтах
    }
}

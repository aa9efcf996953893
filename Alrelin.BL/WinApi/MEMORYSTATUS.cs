using System;
using System.Runtime.InteropServices;

namespace Alrelin.BL.WinApi
{
    /// <summary>
    /// Sequential layout keeps field order and width matching the native structure: two 32-bit
    /// fields, then pointer-sized ones (SIZE_T).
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
        /// In a 32-bit process these fields can't exceed about 4 GB, since they are 32 bits there.
        /// </summary>
        public UIntPtr dwTotalPhys;  //размер реальной памяти в байтах
        public UIntPtr dwAvailPhys;  //свободная реальная память в байтах
        public UIntPtr dwTotalPageFile;  //размер файла подкачки в байтах
        public UIntPtr dwAvailPageFile;  //неиспользуемая память файла подкачки в байтах
        public UIntPtr dwTotalVirtual;   //полный объем виртуальной памяти программы в байтах
        public UIntPtr dwAvailVirtual;   //свободная виртуальная память программы в байтах
    }
}

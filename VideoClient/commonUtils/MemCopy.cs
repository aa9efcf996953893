/*
 * Chooses, once per process, a raw byte-copy routine among several delegates sharing the
 * MemCopyFunction signature. The static constructor builds an IL cpblk delegate and wrappers over
 * three native entry points. It probes the asmlib delegate with a zero-length call. Optimal is
 * that asmlib delegate only in a 32-bit process where the probe succeeded, and the IL version in
 * every other case.
 */
using System;
using System.Runtime.InteropServices; 

namespace commonUtils
{
	public class MemCopy
	{
		#region Optimization - Internal       
      [DllImport("jpeglib.dll")]
      static extern unsafe int j_copy(void* outbuf, void * inbuf, uint bytes_in_row, int rows, int pitch_out, int pitch_in, int scalefator);
                  	
		[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
      static extern unsafe void CopyMemory(void* Destination, void* Source, uint Length);              
      
      [DllImport("alib32.dll", EntryPoint = "A_memcpy", CallingConvention=CallingConvention.Cdecl)]
       static extern unsafe void asmLib_mem_move32(void* Destination, void* Source, nuint Length);
      
      [DllImport("alib64.dll", EntryPoint = "A_memcpy", CallingConvention=CallingConvention.Cdecl)]
       static extern unsafe void asmLib_mem_move64(void* Destination, void* Source, nuint Length);      
		#endregion
      /// <summary>
      /// Copies the given number of bytes from src to dest.
      /// </summary>
      public unsafe delegate void MemCopyFunction(void* dest, void* src, uint bytes);                  
      public readonly static MemCopyFunction Optimal;             
	   internal readonly static MemCopyFunction ilImp;
      internal readonly static MemCopyFunction sseImp;
      internal readonly static MemCopyFunction winImp;
      internal readonly static MemCopyFunction asmlibImp;      
      static MemCopy()
      {
         unsafe
         {
            // The emitted method loads destination, source and length and runs cpblk, copying
            // length bytes with no managed helper in between.
            var method = new System.Reflection.Emit.DynamicMethod("MemCpy",
                              typeof(void), new[] { typeof(void*), typeof(void*), typeof(uint) }, typeof(MemCopy));
            var gen = method.GetILGenerator();
            gen.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
            gen.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
            gen.Emit(System.Reflection.Emit.OpCodes.Ldarg_2);
            gen.Emit(System.Reflection.Emit.OpCodes.Cpblk);
            gen.Emit(System.Reflection.Emit.OpCodes.Ret);
            ilImp = (MemCopyFunction)method.CreateDelegate(typeof(MemCopyFunction));                  
				// Passes the length as the row width with fixed values for the remaining j_copy
				// parameters.
				sseImp = new MemCopyFunction((dest, src, len) => j_copy(dest, src, len, 1, 0, 0, 1));
				winImp = new MemCopyFunction(CopyMemory);            
            // Chooses the entry point matching process bitness and widens the uint length to
            // nuint.
            asmlibImp = Environment.Is64BitProcess ? new MemCopyFunction((dest, src, len) => asmLib_mem_move64(dest, src, (UIntPtr)len)) :
                                                     new MemCopyFunction((dest, src, len) => asmLib_mem_move32(dest, src, (UIntPtr)len));

            try
            {
               // A zero-length call makes the native library load; if that throws, for example
               // because the DLL is missing, asmlibImp is set to null.
               asmlibImp(null, null, 0);
            }
            catch
            {
               asmlibImp = null;
            }

            // The 64-bit case uses ilImp even when asmlib loaded.
            Optimal = Environment.Is64BitProcess || asmlibImp == null ? ilImp : asmlibImp;
         }
      }   		
	}
}

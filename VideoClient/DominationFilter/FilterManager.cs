/*
 * Wraps a natively allocated ManagerImp object in a managed IDisposable class. The constructor
 * takes 28 bytes from the native new operator and constructs the object in place. Each public call
 * forwards to a native ManagerImp function, or returns -1 without calling it when the pointer is
 * null. File names are copied into COM task memory as null-terminated UTF-16 for the length of
 * each call. Dispose deletes the native object and clears the pointer, so later calls return -1 or
 * do nothing.
 */
using System.Runtime.InteropServices;
using System;


namespace DominationFilter {
    public unsafe partial class FilterManager : IDisposable {
        private ManagerImp*imp;    
        public FilterManager ()
        {
            ManagerImp *ptr = (ManagerImp*)Module1.@new (28u);
            // cpp_alloc is set only after construction ends, so if ManagerImpConstruct throws, the
            // finally block returns the raw memory.
            bool cpp_alloc = false;
            try {
                if (ptr != null) {
                    imp = Module1.ManagerImpConstruct (ptr);
                    cpp_alloc = true;
                } else {
                    // If allocation gave null, imp stays null and every method behaves as if no
                    // native object exists.
                    imp = null;
                    cpp_alloc = true;
                }
            }
            finally {
                if (!cpp_alloc) {
                  Module1.delete (ptr);
                }
            }
        }
        
        public int pushImage (IntPtr data, int pitch, uint time)
        {
            int ret_val = -1;
            if (imp != null) {
                ret_val = Module1.ManagerImpPushImage (imp, data.ToPointer (), pitch, time);
            }
            return (ret_val);
        }

        public int pushWave (IntPtr data, int size, uint time)
        {
            int ret_val = -1;
            if (imp != null) {
                ret_val = Module1.ManagerImpPushWave (imp, data.ToPointer (), size, time);
            }
            return (ret_val);
        }

        public int startMKV (string file)
        {
            int ret_val = -1;
            if (imp != null) {
                IntPtr clr_file;
                clr_file = new IntPtr ();
                // The native call receives this copy's address, and the copy is freed once the
                // call returns.
                clr_file = Marshal.StringToCoTaskMemUni (file);
                ret_val = Module1.ManagerImpStartMKV (imp, (char*)clr_file.ToPointer ());
                Marshal.FreeCoTaskMem (clr_file);
            }
            return (ret_val);
        }

        /// <summary>
        /// The codec pointer and the frame size go to the native side unchanged; the result is the
        /// native return value, or -1 when no object exists.
        /// </summary>
        public int start (string file, IntPtr codec, int width, int height)
        {
            int ret_val = -1;
            if (imp != null) {
                IntPtr clr_file;
                clr_file = new IntPtr ();
                clr_file = Marshal.StringToCoTaskMemUni (file);
                ret_val = Module1.ManagerImpStart (imp, (char*)clr_file.ToPointer (), (IBaseFilter*)codec.ToPointer (), width, height);
                Marshal.FreeCoTaskMem (clr_file);
            }
            return (ret_val);
        }

        public void stop ()
        {
            ManagerImp *manager_t1 = this.imp;
            if (manager_t1 != null) {
                Module1.ManagerImpStop (manager_t1);
            }
        }

        public virtual void Dispose ()
        {
            if (imp != null) {
                // The native object is deleted but not stopped, so stop should be called first.
                Module1.delete (imp);
                imp = null;
            }
        }

        public int HResult ()
        {
            ManagerImp *manager_t1 = this.imp;
            // Reads the first 4-byte int of the native object, or 0 when there is no object.
            return ((manager_t1 == null) ? 0 : (*(int*)manager_t1));
        }

        public void cu ()
        {
            // This only suppresses finalization; the native object is left as it is.
            GC.SuppressFinalize (this);
        }
    }
}

/*
 * Holds this module's native interop declarations and its startup and shutdown bookkeeping. Extern
 * declarations bind to the runtime's allocation routines, the kernel pointer-encoding and Sleep
 * calls, and the native ManagerImp entry points that FilterManager forwards to. The other helpers
 * keep a message string in a GCHandle whose raw value sits in the first int of a native block.
 * They also register bt with ModuleUninitializer, count users with Interlocked and plain counters,
 * and allocate the at-exit function tables. Failure paths store a stage message first, so a later
 * ModuleLoadException carries the text for the last stage reached.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using CrtImplementationDetails;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType gives each of these statics one storage location that does not move,
    /// so native code can hold its address.
    /// </summary>
    [FixedAddressValueType]
    internal static int i;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State l;

    [FixedAddressValueType]
    internal static bool n;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State q;

    [FixedAddressValueType]
    internal static int s;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State w;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State z;

    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// These two fields hold encoded pointers to the start and the current end of the app-domain
    /// exit table, and are equal while the table is empty.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    [FixedAddressValueType]
    internal static unsafe void* ao;

    [FixedAddressValueType]
    internal static int ap;

    /// <summary>
    /// Pointers stored with EncodePointer must pass through DecodePointer before they can be
    /// dereferenced.
    /// </summary>
    [DllImport("KERNEL32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* DecodePointer(void* Ptr);

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* _encoded_null();

    [DllImport("KERNEL32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* EncodePointer(void* Ptr);

    /// <summary>
    /// new and delete are bound by entry point to the runtime's allocation and free routines;
    /// FilterManager uses them for ManagerImp memory.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("MSVCR100.dll", EntryPoint = "??2@YAPAXI@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* @new(uint p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("MSVCR100.dll", EntryPoint = "??3@YAXPAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void delete(void* p0);

    /// <summary>
    /// These functions have no DllImport and are marked Unmanaged, so their bodies are native code
    /// inside this module itself.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe ManagerImp* ManagerImpConstruct(ManagerImp* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ManagerImpPushImage(ManagerImp* p0, void* p1, int p2, uint p3);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ManagerImpPushWave(ManagerImp* p0, void* p1, int p2, uint p3);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ManagerImpStart(ManagerImp* p0, char* p1, IBaseFilter* p2, int p3, int p4);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ManagerImpStartMKV(ManagerImp* p0, char* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ManagerImpStop(ManagerImp* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("MSVCR100.dll", EntryPoint = "_amsg_exit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [SuppressUnmanagedCodeSecurity]
    [DllImport("KERNEL32.dll", EntryPoint = "Sleep", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void Sleep(uint p0);

    [DllImport("MSVCR100.dll", EntryPoint = "_cexit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _cexit();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("MSVCR100.dll", EntryPoint = "__FrameUnwindFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// tag points at a managed object reference that must be a Delegate. name becomes a string
    /// (read up to its null terminator) and codec becomes an IntPtr, and both go through late-bound
    /// DynamicInvoke. The delegate must therefore accept exactly (string, IntPtr), or the call
    /// throws.
    /// </summary>
    internal static unsafe void aq(char* name, IBaseFilter* codec, void* tag)
    {
        object o = *(object*)tag;
        object[] parameters = new object[2]
        {
            new string(name),
            new IntPtr(codec),
        };
        ((Delegate)o).DynamicInvoke(parameters);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ar()
    {
       // Returns true when the dllmain reason is uint.MaxValue, when the vcclrit reason is not
       // uint.MaxValue, or when the dllmain reason is anything other than 0 or 1. Example: a
       // dllmain reason of 1 with a vcclrit reason of uint.MaxValue gives false.
       return __native_dllmain_reason == uint.MaxValue || __native_vcclrit_reason != uint.MaxValue || (__native_dllmain_reason != 1 && __native_dllmain_reason != 0);
    }

    internal static void at(Exception innerException, Exception nestedException)
    {
        // Always throws, carrying both the original failure and the one raised while cleaning up.
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    [SecuritySafeCritical]
    internal static unsafe Guid au(_GUID* guid)
    {
        // Copies a native 16-byte GUID field by field: a uint at offset 0, ushorts at offsets 4
        // and 6, then single bytes at offsets 8 through 15, read in machine byte order.
        Guid result = new Guid(*(uint*)guid, *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
        return result;
    }

    [SecuritySafeCritical]
    internal static unsafe int ax(void* cookie)
    {
        // Ignores the cookie and always returns 0.
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ba()
    {
        // && binds tighter than ||, so this is true when ay() holds and ab is false, or when az()
        // holds, ad is false and the native startup state is still its default.
        return ay() && !ab || az() && !ad && __native_startup_state == default(__enative_startup_state);
    }

    /// <summary>
    /// bc clears s, and bt then does nothing until s is nonzero again.
    /// </summary>
    internal static void bc()
    {
        s = 0;
    }

    internal static void bd()
    {
        // Clearing i lets the one-shot Exchange in bt succeed again.
        i = 0;
    }

    internal static void be()
    {
        n = false;
    }

    internal static void bf()
    {
        w = default(CrtImplementationDetails.Progress.State);
    }

    internal static void bg()
    {
        q = default(CrtImplementationDetails.Progress.State);
    }

    internal static void bh()
    {
        z = default(CrtImplementationDetails.Progress.State);
    }

    internal static void bi()
    {
        l = default(CrtImplementationDetails.Progress.State);
    }

    [SecurityCritical]
    internal static unsafe void bk(LanguageSupport* t)
    {
        // Stores this stage's failure text in t's handle before calling bb, so a failure inside bb
        // reports it.
        cb((c*)t, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        bb();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void bo(LanguageSupport* t)
    {
        // The message is set before registration so a failure while adding the handler reports it.
        // bt then goes onto the uninitializer's stack.
        cb((c*)t, "The C++ module failed to load during registration for the unload events.\n");
        EventHandler handler = bt;
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [SecurityCritical]
    internal static void bq()
    {
        _app_exit_callback();
    }

    [SecurityCritical]
    internal static unsafe int br(void* cookie)
    {
        // Runs the exit callbacks and clears ab and ad. Only when ah is set does it run the
        // runtime's _cexit and reset the native startup state to its default. Always returns 0.
        _exit_callback();
        ab = false;
        if (ah)
        {
            _cexit();
            __native_startup_state = default(__enative_startup_state);
            ah = false;
        }
        ad = false;
        return 0;
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [PrePrepareMethod]
    internal static void bt(object source, EventArgs arguments)
    {
        // Runs at most once while s is nonzero: Exchange sets i to 1, and only the caller that saw
        // 0 goes on.
        if (s != 0 && Interlocked.Exchange(ref i, 1) == 0)
        {
            // The decrement is taken before the callbacks, and bs runs only if it reached zero.
            // Example: ae at 1 becomes 0, so bs runs; ae at 2 becomes 1, so it does not.
            bool flag = Interlocked.Decrement(ref ae) == 0;
            _app_exit_callback();
            if (flag)
            {
                bs();
            }
        }
    }

    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void bu(LanguageSupport* t, Exception innerException)
    {
        try
        {
            // Undoes the count taken in bx: decrement ae, run the exit callbacks through bq, and
            // call bs if this was the last user.
            bool flag = Interlocked.Decrement(ref ae) == 0;
            bq();
            if (flag)
            {
                bs();
            }
        }
        catch (Exception e)
        {
            // A failure during cleanup is rethrown through at together with the load failure, so
            // neither is lost.
            at(innerException, e);
        }
        catch
        {
            at(innerException, null);
        }
    }

    [SecurityCritical]
    internal unsafe static LanguageSupport* bv(LanguageSupport* t)
    {
        // Creates the message handle inside t and returns t so the call can be chained.
        bz((c*)t);
        return t;
    }

    [SecurityCritical]
    internal static unsafe void bw(LanguageSupport* t)
    {
        ca((c*)t);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void bx(LanguageSupport* t)
    {
        // flag records whether ae was incremented, so the catch blocks undo only a count that was
        // actually taken.
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            cb((c*)t, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // Placing the increment in the finally of an empty try inside a constrained region
                // keeps a thread abort from landing between the increment and setting flag.
                Interlocked.Increment(ref ae);
                flag = true;
            }
            bp(t);
        }
        catch (Exception e)
        {
            if (flag)
            {
                bu(t, e);
            }
            // The exception message is whatever text cb last stored in t's handle.
            throw new ModuleLoadException(cc((c*)t), e);
        }
        catch
        {
            if (flag)
            {
                bu(t, null);
            }
            throw new ModuleLoadException(cc((c*)t), null);
        }
    }

    /// <summary>
    /// Stores a new empty GCHandle's value as a 32-bit int in the first four bytes of t. bz must
    /// run before cb, cc or ca read that slot.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe c* bz(c* t)
    {
        *(int*)t = (int)(IntPtr)GCHandle.Alloc(null);
        return t;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void ca(c* t)
    {
        // Rebuilds the handle from the stored int, frees it, and zeroes the slot.
        nint value = new IntPtr(*(int*)t);
        ((GCHandle)value).Free();
        *(int*)t = 0;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static c* cb(c* t1, string value)
    {
        // Swaps the handle's target for the new message and returns t1 for chaining.
        nint value2 = new IntPtr(*(int*)t1);
        GCHandle handle = (GCHandle)value2;
        handle.Target = value;
        return t1;
    }

    [SecuritySafeCritical]
    internal static unsafe string cc(c* t)
    {
        // Returns null if nothing was stored since bz.
        nint value = new IntPtr(*(int*)t);
        return (string)((GCHandle)value).Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ValueType cd()
    {
        // ao holds a GCHandle as a raw pointer: null means there is none, otherwise the handle is
        // returned boxed.
        return (ao == null) ? null : ((ValueType)GCHandle.FromIntPtr(new IntPtr(ao)));
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ch()
    {
        return cf() != null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void ci()
    {
        // On first entry, when ch is false, ao is cleared, ce gets a fresh object and ap starts at
        // 0. Every call then increments ap. Example: two ci calls leave ap at 2, so ck must run
        // twice before cg runs.
        if (!ch())
        {
            ao = null;
            ce(new object());
            ap = 0;
        }
        // ap counts nested ci calls that ck must balance.
        ap++;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool cj()
    {
        ci();
        return ch();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ck()
    {
        // cg runs only when the count drops to exactly 0.
        ap--;
        if (ap == 0)
        {
            cg();
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_m()
    {
        bool num = true;
        int result = 0;
        // Only when cj reports true does this allocate 128 bytes of unmanaged memory, store its
        // encoded address in am, set an equal to it (an empty table) and set al to 32, matching 32
        // four-byte entries. Otherwise it returns 0 and allocates nothing.
        if (cj() == num)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(128);
            am = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            an = am;
            al = 32u;
            result = 1;
        }
        return result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static int _initatexit_app_domain()
    {
        // Same allocation as _initatexit_m but into the app-domain fields; it returns 1 whether or
        // not cj succeeded.
        bool flag = true;
        if (cj() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle cl()
    {
        // Module handle of the module that defines ThisModule; cm resolves tokens against it.
        return typeof(ThisModule).Module.ModuleHandle;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static delegate*<void*> cm(delegate*<void*> methodToken)
    {
        // Treats the incoming pointer as a metadata method token, resolves it in this module, and
        // returns that method's native entry point.
        return (delegate*<void*>)(void*)cl().ResolveMethodHandle((int)(void*)methodToken)
            .GetFunctionPointer();
    }
}

internal partial class Module
{
    /// <summary>
    /// Declarations from here down have no managed body. MethodImplOptions.Unmanaged with
    /// PreserveSig routes each call to native code and passes the return value back unchanged, so
    /// failures arrive as return codes rather than managed exceptions. CharMove depends on memmove
    /// because memmove allows the source and destination ranges to overlap.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void* memmove(void* destination, void* source, uint count);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void NativeRelease(void* memory);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void free(void* memory);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void delete(void* memory);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void* @new(uint size);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void* malloc(uint size);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute, global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe extern exception* ExceptionConstruct(exception* target, sbyte** message);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void* NativeAllocate(uint size);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void StringLengthError(std._String_base* stringBase);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void __CxxUnregisterExceptionObject(void* exceptionStorage, int rethrow);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int __CxxRegisterExceptionObject(void* exceptionPointers, void* exceptionStorage);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int __CxxQueryExceptionSize();

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int __CxxDetectRethrow(void* exceptionPointers);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int __CxxExceptionFilter(void* exceptionPointers, void* type, int adjectives, void* buffer);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void StringRangeError(std._String_base* stringBase);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void Sleep(uint milliseconds);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int rand();

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern uint mmioAscend(HMMIO__* handle, _MMCKINFO* chunk, uint flags);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int mmioRead(HMMIO__* handle, sbyte* buffer, int length);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern uint mmioDescend(HMMIO__* handle, _MMCKINFO* chunk, _MMCKINFO* parent, uint flags);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern uint mmioGetInfo(HMMIO__* handle, _MMIOINFO* info, uint flags);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern uint mmioCreateChunk(HMMIO__* handle, _MMCKINFO* chunk, uint flags);

    /// <summary>
    /// mmioSeek returns the new file position, or -1 on failure, and ResetFile checks for that -1.
    /// The uint-returning mmio calls report success as zero, and ResetFile treats any non-zero
    /// value from them as failure.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int mmioSeek(HMMIO__* handle, int offset, int origin);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern uint mmioSetInfo(HMMIO__* handle, _MMIOINFO* info, uint flags);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern uint mmioAdvance(HMMIO__* handle, _MMIOINFO* info, uint flags);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int mmioWrite(HMMIO__* handle, sbyte* buffer, int length);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern uint mmioClose(HMMIO__* handle, uint flags);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int DirectSoundCreate8(_GUID* device, IDirectSound8** directSound, IUnknown* outer);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void* LockResource(void* resourceData);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern uint SizeofResource(HINSTANCE__* module, HRSRC__* resource);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void* LoadResource(HINSTANCE__* module, HRSRC__* resource);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern HRSRC__* FindResourceA(HINSTANCE__* module, sbyte* name, sbyte* type);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern HMMIO__* mmioOpenA(sbyte* fileName, _MMIOINFO* info, uint flags);

    /// <summary>
    /// AutoLockConstruct and AutoLockDestroy wrap this pair. The section must already have been
    /// through InitializeCriticalSection, and it must not reach DeleteCriticalSection while an
    /// AutoLock still holds it.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void LockitDestroy(std._Lockit* lockit);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute, global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe extern std._Lockit* LockitConstruct(std._Lockit* lockit, int kind);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute, global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe extern exception* ExceptionConstruct(exception* target);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int CloseHandle(void* handle);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern uint WaitForSingleObject(void* handle, uint milliseconds);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int PostThreadMessageA(uint threadId, uint message, uint wParam, int lParam);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int PeekMessageA(tagMSG* message, HWND__* window, uint filterMin, uint filterMax, uint removeFlags);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern uint MsgWaitForMultipleObjects(uint count, void** handles, int waitAll, uint milliseconds, uint wakeMask);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern int SetThreadPriority(void* thread, int priority);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void* CreateEventA(_SECURITY_ATTRIBUTES* attributes, int manualReset, int initialState, sbyte* name);

    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static unsafe extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

    /// <summary>
    /// Copies exactly one byte from _Right to _Left and writes no terminator.
    /// </summary>
    public static unsafe void CharAssign(sbyte* _Left, sbyte* _Right)
    {
        *(sbyte*)_Left = *(sbyte*)_Right;
    }

    public static unsafe sbyte* CharMove(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        // memmove returns its destination, so the result equals _First1. _Count is a byte count,
        // and a count of zero moves nothing.
        return (sbyte*)memmove(_First1, _First2, _Count);
    }

    /// <summary>
    /// Reads nothing from the source and returns self unchanged, so calls can be chained.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe std.a* AllocatorCopyConstruct(std.a* self, std.a* __unnamed000)
    {
        return self;
    }

    /// <summary>
    /// Prepares the buffer for reuse by zeroing the 32-bit fields at offsets 4 and 8 and the single
    /// byte at offset 0. Bytes 1 to 3 and everything past offset 12 keep their old values.
    /// </summary>
    public static unsafe void ResetBuffer(BuffersPool* self, SBuffer* buffer)
    {
        *(int*)((nint)buffer + 4) = 0;
        *(int*)((nint)buffer + 8) = 0;
        *(sbyte*)(int*)buffer = 0;
    }

    /// <summary>
    /// Puts the target into an empty state before anything is copied. The field at 24, which
    /// StringCStr compares against 16, becomes 15, the length at 20 becomes 0, and a zero byte is
    /// written at offset 4. Both objects are then passed to cr together with 0u and uint.MaxValue.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe std.b* StringCopyConstruct(std.b* self, std.b* _Right)
    {
        *(int*)((nint)self + 24) = 15;
        *(int*)((nint)self + 20) = 0;
        *(sbyte*)((nint)self + 4) = 0;
        cr(self, _Right, 0u, uint.MaxValue);
        return self;
    }

    public static unsafe sbyte* StringCStr(std.b* self)
    {
        nint pointer;
        // While the field at offset 24 is below 16, the characters sit inline starting at offset
        // 4. At 16 or above, the four bytes at offset 4 instead hold a pointer, read as a 32-bit
        // int. Example: right after StringCopyConstruct's setup the field is 15, so the result is
        // self + 4.
        if (16u <= *(uint*)((nint)self + 24))
            pointer = *(int*)((nint)self + 4);
        else
            pointer = (nint)self + 4;
        return (sbyte*)pointer;
    }

    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe std.e* StringValueConstruct(std.e* self, std.d* _Al)
    {
        return self;
    }

    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe std.d* CharAllocatorCopyConstruct(std.d* self, std.d* __unnamed000)
    {
        return self;
    }

    /// <summary>
    /// The length is the uint at offset 20, which StringCopyConstruct zeroes before it copies.
    /// </summary>
    public static unsafe uint StringSize(std.b* self)
    {
        return *(uint*)((nint)self + 20);
    }

    public static unsafe sbyte* StringPointer(std.b* self)
    {
        nint pointer;
        // Uses the same threshold and offsets as StringCStr and returns the same address, so a
        // layout change has to be made in both methods.
        if (16u <= *(uint*)((nint)self + 24))
            pointer = *(int*)((nint)self + 4);
        else
            pointer = (nint)self + 4;
        return (sbyte*)pointer;
    }

    public static unsafe void AllocatorDeallocate(std.d* self, sbyte* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    public static unsafe uint StringMaxSize(std.b* self)
    {
        // A fixed limit of uint.MaxValue - 1 (4294967294), one below AllocatorMaxSize's
        // uint.MaxValue. self is not read.
        return 4294967294u;
    }

    public static unsafe sbyte* AllocatorAllocate(std.d* self, uint _Count)
    {
        // Each element is one sbyte, so _Count is already the byte count passed to @new. A count
        // of zero still calls @new.
        return (sbyte*)@new(_Count);
    }

    public static unsafe uint AllocatorMaxSize(std.d* self)
    {
        return uint.MaxValue;
    }

    public static unsafe sbyte* AllocateChars(uint _Count, sbyte* __unnamed001)
    {
        // Allocates in the same way as AllocatorAllocate. The second argument is not read.
        return (sbyte*)@new(_Count);
    }

    /// <summary>
    /// Zeroes only the first 32-bit field and leaves the rest of the object as it was.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe CSoundManager* SoundManagerConstruct(CSoundManager* self)
    {
        *(int*)(int*)self = 0;
        return self;
    }

    /// <summary>
    /// Calls ep first. The format pointer at offset 0 is then deleted only when the flag at 128 is
    /// zero; WaveFileOpenFromMemory sets that flag to 1 and stores the caller's pwfx at offset 0,
    /// so a memory-backed object never frees a format it does not own. Bit 0 of flags decides
    /// whether the object itself is also released with delete. Example: flags 1 frees both, while
    /// flags 0 does only the teardown. self is returned in either case.
    /// </summary>
    public static unsafe void* WaveFileDeletingDestroy(CWaveFile* self, uint flags)
    {
        ep(self);
        if (*(int*)((nint)self + 128) == 0)
        {
            // The pointer is read as a 32-bit value, which matches the 4-byte field spacing the
            // whole layout assumes. Zeroing it after delete keeps a second destroy from freeing it
            // again.
            uint format = (uint)(*(int*)(int*)self);
            if (format != 0u)
            {
                delete((void*)format);
                *(int*)(int*)self = 0;
            }
        }
        if (0 != (flags & 1))
            delete(self);
        return self;
    }

    /// <summary>
    /// Zeroes the format pointer at 0, the mmio handle at 4, the field at 48 and the memory flag at
    /// 128. With these zeroed, WaveFileDestroy finds nothing to delete, and WaveFileResetFile sees
    /// a null handle and returns an error code.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe CWaveFile* WaveFileConstruct(CWaveFile* self)
    {
        *(int*)(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 48) = 0;
        *(int*)((nint)self + 128) = 0;
        return self;
    }

    public static unsafe void WaveFileDestroy(CWaveFile* self)
    {
        ep(self);
        // Performs the same teardown as WaveFileDeletingDestroy but never releases the object's
        // own storage.
        if (*(int*)((nint)self + 128) == 0)
        {
            uint format = (uint)(*(int*)(int*)self);
            if (format != 0u)
            {
                delete((void*)format);
                *(int*)(int*)self = 0;
            }
        }
    }

    /// <summary>
    /// Switches the object to memory mode. pwfx becomes the format at offset 0 and ulDataSize goes
    /// to 140. pbData is stored twice: at 132 and at 136, the field WaveFileResetFile later
    /// restores from 132. The flag at 128 becomes 1, which stops both destroy paths from deleting
    /// pwfx, so the caller keeps ownership of pwfx and pbData and both must outlive this object.
    /// </summary>
    public static unsafe int WaveFileOpenFromMemory(CWaveFile* self, byte* pbData, uint ulDataSize, tWAVEFORMATEX* pwfx, uint dwFlags)
    {
        *(void**)(int*)self = pwfx;
        *(int*)((nint)self + 140) = (int)ulDataSize;
        *(int*)((nint)self + 132) = (int)pbData;
        *(int*)((nint)self + 136) = (int)pbData;
        *(int*)((nint)self + 128) = 1;
        int result;
        // The fields are written before dwFlags is checked. Only dwFlags == 1 returns 0; any other
        // value returns a negative error code even though the object is already in memory mode.
        // Example: with dwFlags 0, WaveFileGetFormat already returns pwfx.
        if (dwFlags == 1)
            result = 0;
        else
            result = -2147467263;
        return result;
    }

    public static unsafe uint WaveFileGetSize(CWaveFile* self)
    {
        // Returns the uint at offset 48, which sits just after the 20-byte parent record at 28.
        // WaveFileOpenFromMemory stores its size at 140 rather than here, so a memory-backed
        // object reports whatever 48 held, which is zero after WaveFileConstruct.
        return *(uint*)((nint)self + 48);
    }

    public static unsafe int WaveFileResetFile(CWaveFile* self)
    {
        // In memory mode a reset only copies the pointer at 132 back over 136, and it cannot fail.
        // In file mode the handle at offset 4 must be non-null; otherwise a negative error code is
        // returned before any mmio call is made.
        if (*(int*)((nint)self + 128) != 0)
            *(int*)((nint)self + 136) = *(int*)((nint)self + 132);
        else
        {
            _MMCKINFO* chunk;
            HMMIO__* handle = *(HMMIO__**)((nint)self + 4);
            if (handle == null)
                return -2147221008;
            // The int at 124, the first byte after the 72-byte _MMIOINFO at 52, chooses the path.
            // A value of 1 repositions the file and descends into a chunk; any other value creates
            // a new chunk.
            if (*(int*)((nint)self + 124) == 1)
            {
                // The _MMCKINFO at 28 is the parent record. Its fourth 32-bit member lands at 28 +
                // 12 = 40, and seeking from origin 0 to that value plus 4 moves past the first
                // four bytes of the parent's data. Example: a parent whose data starts at 12
                // leaves the file at position 16.
                if (-1 == mmioSeek(handle, *(int*)((nint)self + 40) + 4, 0))
                    return -2147467259;
                // The child record at 8 spans 20 bytes, ending where the parent record at 28
                // begins. Its first field must hold the fixed identifier before mmioDescend reads
                // the record with flag 16. A non-zero result returns the same error code as a
                // failed seek.
                chunk = (_MMCKINFO*)((nint)self + 8);
                *(int*)chunk = 1635017060;
                if (0 != mmioDescend(*(HMMIO__**)((nint)self + 4), chunk, (_MMCKINFO*)((nint)self + 28), 16))
                    return -2147467259;
                return 0;
            }
            // The same identifier goes into the child record and its size at 12 is set to 0 before
            // mmioCreateChunk. mmioGetInfo then fills the _MMIOINFO at 52. If mmioGetInfo fails,
            // the error code is returned after the chunk has already been created.
            chunk = (_MMCKINFO*)((nint)self + 8);
            *(int*)chunk = 1635017060;
            *(int*)((nint)self + 12) = 0;
            if (0 != mmioCreateChunk(handle, chunk, 0))
                return -2147467259;
            if (0 != mmioGetInfo(*(HMMIO__**)((nint)self + 4), (_MMIOINFO*)((nint)self + 52), 0))
                return -2147467259;
        }
        return 0;
    }

    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe AutoLock* AutoLockConstruct(AutoLock* self, _RTL_CRITICAL_SECTION* criticalSection)
    {
        *(_RTL_CRITICAL_SECTION**)self = criticalSection;
        // The pointer is stored before the section is entered, so AutoLockDestroy leaves exactly
        // the section that was entered. EnterCriticalSection blocks until the section is free and
        // lets the owning thread enter again. Each AutoLockConstruct therefore needs exactly one
        // AutoLockDestroy on the same thread.
        EnterCriticalSection(criticalSection);
        return self;
    }

    public static unsafe void AutoLockDestroy(AutoLock* self)
    {
        LeaveCriticalSection(*(_RTL_CRITICAL_SECTION**)self);
    }

    /// <summary>
    /// Transfers the 32-bit value and zeroes the source, so only one object holds it afterwards.
    /// Example: with a source of 5, the target becomes 5 and the source becomes 0.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe std._Timevec* TimevecMoveConstruct(std._Timevec* self, std._Timevec* _Right)
    {
        *(int*)(int*)self = *(int*)(int*)_Right;
        *(int*)(int*)_Right = 0;
        return self;
    }

    /// <summary>
    /// Moves the value the same way as TimevecMoveConstruct and returns self so assignments can be
    /// chained.
    /// </summary>
    public static unsafe std._Timevec* TimevecAssign(std._Timevec* self, std._Timevec* _Right)
    {
        *(int*)(int*)self = *(int*)(int*)_Right;
        *(int*)(int*)_Right = 0;
        return self;
    }

    [global::System.Runtime.CompilerServices.SpecialNameAttribute]
    public static unsafe std.locale* LocaleCopyConstruct(std.locale* self, std.locale* _Right)
    {
        // After the copy both objects hold the same 32-bit value, and that value is then passed to
        // ew. Unlike the _Timevec moves, the source is left unchanged.
        int implementation = *(int*)_Right;
        *(int*)self = implementation;
        ew(implementation);
        return self;
    }

    public static unsafe void* BuffersPoolDeletingDestroy(BuffersPool* self, uint flags)
    {
        // Calls cn first and releases the pool's own storage with delete only when bit 0 of flags
        // is set. self is returned either way, but after a call with flags 1 it must not be used.
        cn(self);
        if (0 != (flags & 1))
            delete(self);
        return self;
    }

    public static unsafe tWAVEFORMATEX* WaveFileGetFormat(CWaveFile* self)
    {
        // Returns the stored pointer without copying it. After WaveFileOpenFromMemory this is the
        // caller's pwfx; after a file-mode destroy it is null.
        return *(tWAVEFORMATEX**)(int*)self;
    }

    public static unsafe ushort SoundImpFirstValue(SoundImp* self)
    {
        // Reads only the 16 bits at offset 0.
        return *(ushort*)(int*)self;
    }

    public static unsafe void* SoundImpDeletingDestroy(SoundImp* self, uint flags)
    {
        // Follows the same shape as BuffersPoolDeletingDestroy, with ey as the teardown step.
        ey(self);
        if (0 != (flags & 1))
            delete(self);
        return self;
    }
}

/*
 * Provides the native bindings, the hand-written pieces of C++ standard library types, and the
 * keyboard polling helpers that one mixed-mode module uses. The library pieces (small strings,
 * stream state, stream buffers, locale facets, printf format builders) work on raw pointers at
 * fixed byte offsets, and pointers are stored in 4-byte int fields, so every layout assumes a
 * 32-bit process. Key input flows in two ways. SysKeyGet and jz move a caller-owned int through a
 * pressed, held and released cycle, and they must be called once per frame for each key.
 * checkkeyget scans key codes and reports the first one that is down. Keyload objects keep five int
 * bindings at offsets 0 to 16 and one extra int at offset 20, which md, th, KeyloadSetKey, tj and
 * KeyloadSetLastKey read and write.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe partial class Module {
    /// <summary>
    /// Every extern below is bound to a native entry point with Unmanaged and PreserveSig, so
    /// results come back exactly as the native function returns them. For example,
    /// DirectInput8Create hands back its HRESULT as an int, and a negative value means failure
    /// under the COM convention. No managed exception is raised for it, so callers must test the
    /// value themselves. SuppressUnmanagedCodeSecurity removes the runtime's per-call permission
    /// stack walk.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int DirectInput8Create(
        HINSTANCE__* p0,
        uint p1,
        
        _GUID* p2,
        void** p3,
        IUnknown* p4
    );
    
    /// <summary>
    /// kc relies on memmove, whose standard contract allows the source and destination ranges to
    /// overlap.
    /// </summary>
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void* memmove(void* p0, void* p1, uint p2);
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern _Ctypevec _Getctype();
    
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern _Cvtvec _Getcvt();
    
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void delete(void* p0);
    
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void free(void* p0);
    
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void* @new(uint p0);
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int _Tolower(
        int p0,
        
        _Ctypevec* p1
    );
    
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int _Toupper(
        int p0,
        
        _Ctypevec* p1
    );
    
    [DllImport("msvcr90.dll")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void _CxxThrowException(
        void* p0,
        
        _s__ThrowInfo* p1
    );
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void __CxxUnregisterExceptionObject(
        void* p0,
        int p1
    );
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int __CxxRegisterExceptionObject(
        void* p0,
        void* p1
    );
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern int __CxxQueryExceptionSize();
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int __CxxDetectRethrow(void* p0);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int __CxxExceptionFilter(
        void* p0,
        void* p1,
        int p2,
        void* p3
    );
    
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int setvbuf(
        _iobuf* p0,
        SByte* p1,
        int p2,
        uint p3
    );
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int fflush(_iobuf* p0);
    
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ungetc(int p0, _iobuf* p1);
    
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int fgetc(_iobuf* p0);
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe uint fwrite(
        void* p0,
        uint p1,
        uint p2,
        _iobuf* p3
    );
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int fputc(int p0, _iobuf* p1);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int fgetpos(
        _iobuf* p0,
        
        long* p1
    );
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int fseek(_iobuf* p0, int p1, int p2);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int fsetpos(
        _iobuf* p0,
        
        long* p1
    );
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int fclose(_iobuf* p0);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe lconv* localeconv();
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe uint strlen(SByte* p0);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void* memchr(void* p0, int p1, uint p2);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe uint strcspn(SByte* p0, SByte* p1);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe uint strtoul(
        SByte* p0,
        
        SByte** p1,
        int p2
    );
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int* _errno();
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int strtol(
        SByte* p0,
        
        SByte** p1,
        int p2
    );
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe long _strtoi64(
        SByte* p0,
        
        SByte** p1,
        int p2
    );
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe ulong _strtoui64(
        SByte* p0,
        
        SByte** p1,
        int p2
    );
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe float _Stof(
        SByte* p0,
        
        SByte** p1,
        int p2
    );
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe double _Stod(
        SByte* p0,
        
        SByte** p1,
        int p2
    );
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe double _Stold(
        SByte* p0,
        
        SByte** p1,
        int p2
    );
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int SetWindowTextA(
        HWND__* p0,
        SByte* p1
    );
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int DestroyWindow(HWND__* p0);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int MessageBoxA(
        HWND__* p0,
        SByte* p1,
        SByte* p2,
        uint p3
    );
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe uint GetModuleFileNameA(
        HINSTANCE__* p0,
        
        SByte* p1,
        uint p2
    );
    /// <summary>
    /// GetKeyState reports key state as seen by the thread's message queue. SysKeyGet uses it, so
    /// its results follow message processing and not the physical key at the moment of the call.
    /// </summary>
    [DllImport("user32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern short GetKeyState(int p0);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe SByte* itoa(int p0, SByte* p1, int p2);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe SByte* strcat(SByte* p0, SByte* p1);
    
    /// <summary>
    /// GetAsyncKeyState reports whether the key is physically down at the moment of the call.
    /// checkkeyget tests bit 32768 of the result, which is the high bit of the returned short.
    /// </summary>
    [DllImport("user32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern short GetAsyncKeyState(int p0);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe HWND__* GetDlgItem(HWND__* p0, int p1);
    
    [DllImport("user32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int UpdateWindow(HWND__* p0);
    
    [DllImport("user32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ShowWindow(HWND__* p0, int p1);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int SendMessageA(
        HWND__* p0,
        uint p1,
        uint p2,
        int p3
    );
    
    [DllImport("user32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern void PostQuitMessage(int p0);
    
    [DllImport("user32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int DispatchMessageA(tagMSG* p0);
    
    [DllImport("user32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int TranslateMessage(tagMSG* p0);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int GetMessageA(
        tagMSG* p0,
        
        HWND__* p1,
        uint p2,
        uint p3
    );
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern uint _WinMainCRTStartup();
    

    /// <summary>
    /// Advances one key's state in place, where mode 0 means the key is down now and any other mode
    /// means it is up. Traced over calls with mode 0, 0, 1, 1, the state goes 0, 1, 3, 2, 0: 1 is
    /// the first frame down, 3 is held, 2 is the first frame up, and 0 is idle. The caller owns the
    /// int and must call once per frame for the 1 and 2 states to last exactly one frame.
    /// </summary>
    public static unsafe void jz(
        int* state,
        int mode
    )
    {
        if (mode == 0)
        {
            int  next;
            // Any nonzero earlier value becomes 3 when the key is down. A press on the frame right
            // after a release (state 2) therefore goes straight to 3 and never shows as 1.
            if (*(state) != 0)
            {
                next = 3;
            }
            else
            {
                next = 1;
            }
            *(state) = next;
        }
        else
        {
            int previous = *(state);
            // Only states 1 and 3 lead to the one-frame released state 2. States 0, 2 and any
            // unexpected value all settle at 0, so 2 never lasts two calls in a row.
            switch (previous)
            {
            case 1:
            case 3:
                *(state) = 2;
                break;
            default:
                *(state) = 0;
                break;
            }
        }
    }
    /// <summary>
    /// Copies one char from _Right into _Left. The pointer targets are not checked for null.
    /// </summary>
    public static unsafe void ka(sbyte* _Left, sbyte* _Right)
    {
        *(_Left) = *(_Right);
    }
    /// <summary>
    /// Moves _Count bytes from _First2 to _First1 through memmove, so overlapping ranges copy
    /// correctly, and returns _First1.
    /// </summary>
    public static unsafe sbyte* kc(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        return (sbyte*)memmove(_First1, _First2, 
            _Count
        );
    }
    /// <summary>
    /// Narrows an int to a char by keeping its low byte, so 0x141 becomes 0x41.
    /// </summary>
    public static unsafe sbyte kd(int* _Meta)
    {
        return (sbyte)*(_Meta);
    }
    /// <summary>
    /// Widens a char through byte, so a negative char such as -1 comes back as 255 and can never
    /// equal the -1 that kh returns.
    /// </summary>
    public static unsafe int ke(sbyte* _Ch)
    {
        return (byte)*(_Ch);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool kf(int* _Left, int* _Right)
    {
        return *(_Left) == *(_Right);
    }
    /// <summary>
    /// Always returns -1, the value the end-of-input checks in my, IstreambufIteratorInc and
    /// IstreambufIteratorPeek compare against.
    /// </summary>
    public static Int32 kh()
    {
        return -1;
    }
    [SpecialName]
    public static unsafe std.h* EmptyCopy(std.h* i, std.h* __unnamed000)
    {
        return i;
    }
    /// <summary>
    /// Moves the int at _Right into i and then zeroes _Right. After the call only i holds the
    /// value, so releasing both would not release it twice.
    /// </summary>
    [SpecialName]
    public static unsafe std._Timevec* kj(
        std._Timevec* i,
        std._Timevec* _Right
    )
    {
        *(int*)i = *(int*)_Right;
        *(int*)_Right = 0;
        return i;
    }
    /// <summary>
    /// Same move as kj: the int at _Right is copied to i and _Right is left at 0.
    /// </summary>
    public static unsafe std._Timevec* kk(
        std._Timevec* i,
        std._Timevec* _Right
    )
    {
        *(int*)i = *(int*)_Right;
        *(int*)_Right = 0;
        return i;
    }
    /// <summary>
    /// Stores _Val as an int in the first field of i and returns i.
    /// </summary>
    [SpecialName]
    public static unsafe std.locale.id* kn(
        std.locale.id* i,
        uint _Val
    )
    {
        *(int*)i = (int)_Val;
        return i;
    }
    /// <summary>
    /// Copies the pointer-sized first field of _Right into i, so both objects then share the same
    /// impl pointer. That pointer is then passed to FacetIncref as an int.
    /// </summary>
    [SpecialName]
    public static unsafe std.locale* kt(std.locale* i, std.locale* _Right)
    {
        *(void**)i = *(void**)_Right;
        void* impl = *(void**)_Right;
        FacetIncref((int)impl);
        return i;
    }
    /// <summary>
    /// Always returns true. la and lb below likewise always report 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool kz(std.codecvt_base* i)
    {
        return true;
    }
    public static unsafe int la(std.codecvt_base* i)
    {
        return 1;
    }
    public static unsafe int lb(std.codecvt_base* i)
    {
        return 1;
    }
    /// <summary>
    /// Creates a facet in *_Ppf only when the slot is non-null and still empty, so a second call
    /// leaves the first facet in place. It always returns 2, whether or not anything was created.
    /// </summary>
    public static unsafe uint lj(std.locale.facet** _Ppf)
    {
        if (_Ppf != null && *(int*)_Ppf == 0)
        {
            // Allocates 24 bytes and then constructs with CtypeCtor. If @new returns null, null is
            // stored in the slot and no exception is raised here.
            void* memory = @new(24u);
            std.o* i = (std.o*)memory;
            // The constructed flag is set only after CtypeCtor returns. If CtypeCtor throws, the
            // finally block sees false, deletes the raw 24 bytes, and lets the exception continue
            // with the slot still empty.
            bool constructed = false;
            std.o* facet;
            try
            {
                if (i != null)
                {
                    facet = CtypeCtor(i, 0, false, 0u);
                }
                else
                {
                    facet = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(i);
                }
            }
            *(void**)_Ppf = facet;
        }
        return 2u;
    }
    /// <summary>
    /// Releases the pointer at offset 16 according to the sign of the int at offset 20: positive
    /// means free, negative means DeleteArray. Zero leaves the pointer untouched because it is not
    /// owned.
    /// </summary>
    public static unsafe void CtypeTidy(std.o* i)
    {
        int* mode = (int*)((Byte*)i + 20);
        if (0 < *(mode))
        {
            free((void*)*(int*)((Byte*)i + 16));
        }
        else
        {
            if (*(mode) < 0)
            {
                DeleteArray((void*)*(int*)((Byte*)i + 16));
            }
        }
    }
    /// <summary>
    /// Lower-cases one char using the _Ctypevec stored at offset 8. The char goes through byte
    /// first, so values 128 to 255 reach _Tolower as positive ints and not negative ones.
    /// </summary>
    public static unsafe sbyte CtypeToLower(std.o* i, sbyte _Ch)
    {
        return (sbyte)_Tolower((byte)_Ch, (_Ctypevec*)((Byte*)i + 8));
    }
    /// <summary>
    /// Lower-cases the half-open range [_First, _Last) in place and returns _Last. If the range is
    /// empty, _First comes back unchanged and nothing is written.
    /// </summary>
    public static unsafe sbyte* CtypeToLower(std.o* i, sbyte* _First, sbyte* _Last)
    {
        if (_First != _Last)
        {
            std.o* table = (std.o*)((Byte*)i + 8);
            do
            {
                *(_First) = (sbyte)_Tolower((byte)(*(_First)), 
                    (_Ctypevec*)table
                );
                _First = _First + 1;
            }
            while (_First != _Last);
        }
        return _First;
    }
    /// <summary>
    /// Upper-cases one char with the table at offset 8, using the same byte widening as
    /// CtypeToLower.
    /// </summary>
    public static unsafe sbyte CtypeToUpper(std.o* i, sbyte _Ch)
    {
        return (sbyte)_Toupper((byte)_Ch, (_Ctypevec*)((Byte*)i + 8));
    }
    /// <summary>
    /// Upper-cases [_First, _Last) in place and returns _Last. An empty range is left alone.
    /// </summary>
    public static unsafe sbyte* CtypeToUpper(std.o* i, sbyte* _First, sbyte* _Last)
    {
        if (_First != _Last)
        {
            std.o* table = (std.o*)((Byte*)i + 8);
            do
            {
                *(_First) = (sbyte)_Toupper((byte)(*(_First)), 
                    (_Ctypevec*)table
                );
                _First = _First + 1;
            }
            while (_First != _Last);
        }
        return _First;
    }
    /// <summary>
    /// Returns _Byte unchanged. CtypeNarrow likewise returns _Ch and ignores its default argument,
    /// so char conversion here is an identity.
    /// </summary>
    public static unsafe sbyte CtypeWiden(std.o* i, sbyte _Byte)
    {
        return _Byte;
    }
    public static unsafe sbyte CtypeNarrow(
        std.o* i,
        sbyte  _Ch,
        sbyte  __unnamed001
    )
    {
        return _Ch;
    }
    /// <summary>
    /// Tests only the bits 2 and 4 of the state word at offset 8. A state of 1 alone gives false,
    /// while 2, 4 or 6 give true. lw below does exactly the same test.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool lt(std.ios_base* i)
    {
        int  failed;
        if ((*(int*)((Byte*)i + 8) & 6) == 0)
        {
            failed = 0;
        }
        else
        {
            failed = 1;
        }
        return (failed) != 0;
    }
    public static unsafe int lu(std.ios_base* i)
    {
        return *(int*)((Byte*)i + 8);
    }
    /// <summary>
    /// True only when the whole state word at offset 8 is zero. Unlike lt, bit 1 alone makes this
    /// false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool lv(std.ios_base* i)
    {
        return *(int*)((Byte*)i + 8) == 0;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool lw(std.ios_base* i)
    {
        int  failed;
        if ((*(int*)((Byte*)i + 8) & 6) == 0)
        {
            failed = 0;
        }
        else
        {
            failed = 1;
        }
        return (failed) != 0;
    }
    public static unsafe int lx(std.ios_base* i)
    {
        return *(int*)((Byte*)i + 16);
    }
    public static unsafe int ly(std.ios_base* i)
    {
        return *(int*)((Byte*)i + 24);
    }
    /// <summary>
    /// Stores _Newwidth at offset 24 and returns the earlier value. For example, if the width was
    /// 0, ly(i, 8) returns 0 and a later ly(i) returns 8.
    /// </summary>
    public static unsafe int ly(std.ios_base* i, int _Newwidth)
    {
        int* width = (int*)((Byte*)i + 24);
        int  oldWidth = *(width);
        *(width) = _Newwidth;
        return oldWidth;
    }
    /// <summary>
    /// Initialises a Keyload: the int at offset 20 becomes -1 and the five bindings at offsets 0,
    /// 4, 8, 12 and 16 become 0.
    /// </summary>
    [SpecialName]
    public static unsafe Keyload* md(Keyload* i)
    {
        *(int*)((Byte*)i + 20) = -1;
        // The loop writes keyIndex * 4 for keyIndex 0 to 4, which ends at offset 16, so it never
        // touches the -1 just stored at offset 20.
        int keyIndex = 0;
        do
        {
            *(int*)((Byte*)i + keyIndex * 4) = 0;
            keyIndex = keyIndex + 1;
        }
        while (keyIndex < 5);
        return i;
    }
    /// <summary>
    /// Passes the sub-object at offset 100 first to IfstreamDtor and then to IosDtor.
    /// StreamCaVbaseDtor follows the same pattern at offset 96 with OfstreamDtor.
    /// </summary>
    public static unsafe void StreamTVbaseDtor(std.v* i)
    {
        std.v* stream = (std.v*)((Byte*)i + 100);
        IfstreamDtor(stream);
        IosDtor((std.ad*)stream);
    }
    public static unsafe void StreamCaVbaseDtor(std.w* i)
    {
        std.w* stream = (std.w*)((Byte*)i + 96);
        OfstreamDtor(stream);
        IosDtor((std.ad*)stream);
    }
    /// <summary>
    /// Copy-style constructor. It first puts i into the empty small state (capacity 15, length 0,
    /// NUL at offset 4) so that i is a valid empty string before StringAssign is called.
    /// </summary>
    [SpecialName]
    public static unsafe std.j* StringCtor(std.j* i, std.j* _Right)
    {
        *(int*)((Byte*)i + 24) = 15;
        *(int*)((Byte*)i + 20) = 0;
        *(sbyte*)((Byte*)i + 4) = 0;
        // Passes _Right with a start of 0 and a count of uint.MaxValue, the largest count that can
        // be asked for.
        StringAssign(i, _Right, 0u, uint.MaxValue);
        return i;
    }
    /// <summary>
    /// Frees the heap buffer when capacity is 16 or more, then resets to the empty small state. The
    /// reset stops a second call from deleting the same pointer again.
    /// </summary>
    public static unsafe void StringDtor(std.j* i)
    {
        int* capacity = (int*)((Byte*)i + 24);
        // With capacity 15 or less, the characters live inside the object at offset 4 (16 bytes,
        // enough for 15 chars and a NUL). At 16 or more, offset 4 holds a heap pointer instead,
        // and only that case is deleted.
        if (16u <= *(capacity))
        {
            delete((void*)*(int*)((Byte*)i + 4));
        }
        *(capacity) = 15;
        *(int*)((Byte*)i + 20) = 0;
        *(sbyte*)((Byte*)i + 4) = 0;
    }
    /// <summary>
    /// Returns the length stored at offset 20, which does not count the terminating NUL.
    /// </summary>
    public static unsafe uint StringSize(std.j* i)
    {
        return (uint)*(int*)((Byte*)i + 20);
    }
    /// <summary>
    /// Adds _State to the current state word at offset 8. It does nothing at all when _State is 0.
    /// </summary>
    public static unsafe void IosSetstate(
        std.ad* i,
        int     _State,
        [MarshalAs(UnmanagedType.U1)]
        bool    _Except
    )
    {
        if (_State != 0)
        {
            int  newState;
            int  combined = *(int*)((Byte*)i + 8) | _State;
            // A null pointer at offset 40 always adds 4. For example, with state 0, _State 2 and
            // no pointer, IosBaseClear receives 6.
            if (*(int*)((Byte*)i + 40) == 0)
            {
                newState = combined | 4;
            }
            else
            {
                newState = combined;
            }
            IosBaseClear((std.ios_base*)i, newState, _Except);
        }
    }
    /// <summary>
    /// Returns the pointer at offset 40, the same field whose null value makes IosSetstate and
    /// IosClear add 4.
    /// </summary>
    public static unsafe std.ag* IosRdbuf(std.ad* i)
    {
        return *(std.ag**)((Byte*)i + 40);
    }
    /// <summary>
    /// Returns the flag byte at offset 4. OstreamSentryOk reads the same offset from its own type.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool IstreamSentryOk(std.t.sentry* i)
    {
        return *(byte*)((Byte*)i + 4) != 0;
    }
    /// <summary>
    /// Returns -1 whenever StreambufSbumpc reports -1. Only otherwise is StreambufSgetc called and
    /// its result returned, so StreambufSgetc is skipped at end of input.
    /// </summary>
    public static unsafe int my(std.ag* i)
    {
        int  result;
        if (-1 == StreambufSbumpc(i))
        {
            result = -1;
        }
        else
        {
            result = StreambufSgetc(i);
        }
        return result;
    }
    /// <summary>
    /// Always returns -1 and ignores its argument. na and nc also return -1, while nb and nj return
    /// 0.
    /// </summary>
    public static unsafe int mz(std.ag* i, int __unnamed000)
    {
        return -1;
    }
    public static unsafe int na(std.ag* i, int __unnamed000)
    {
        return -1;
    }
    public static unsafe int nb(std.ag* i)
    {
        return 0;
    }
    public static unsafe int nc(std.ag* i)
    {
        return -1;
    }
    /// <summary>
    /// Fills result with _BADOFF at offset 0, _Fpz at offset 8 and _Stz at offset 16, whatever the
    /// arguments are. StreambufSeekpos below writes the same three values.
    /// </summary>
    public static unsafe std.aa* StreambufSeekoff(
        std.ag* i,
        std.aa* result,
        int     __unnamed000,
        int     __unnamed001,
        int     __unnamed002
    )
    {
        *(int*)result = _BADOFF;
        *(long*)((Byte*)result + 8) = _Fpz;
        *(int*)((Byte*)result + 16) = _Stz;
        return result;
    }
    public static unsafe std.aa* StreambufSeekpos(
        std.ag*  i,
        std.aa*  result,
        std.aa  __unnamed000,
        int     __unnamed001
    )
    {
        *(int*)result = _BADOFF;
        *(long*)((Byte*)result + 8) = _Fpz;
        *(int*)((Byte*)result + 16) = _Stz;
        return result;
    }
    /// <summary>
    /// Ignores the buffer and count and returns i unchanged. nk likewise does nothing with the
    /// locale.
    /// </summary>
    public static unsafe std.ag* ni(
        std.ag* i,
        sbyte*  __unnamed000,
        int     __unnamed001
    )
    {
        return i;
    }
    public static unsafe int nj(std.ag* i)
    {
        return 0;
    }
    public static unsafe void nk(std.ag* i, std.locale* __unnamed000)
    {
    }
    /// <summary>
    /// Returns null when the file pointer at offset 88 is zero, or when setvbuf fails. Otherwise it
    /// returns i.
    /// </summary>
    public static unsafe std.ag* nw(
        std.ah* i,
        sbyte*  _Buffer,
        int     _Count
    )
    {
        std.ah* result = null;
        int     mode;
        uint file = (uint)*(int*)((Byte*)i + 88);
        if (0u != file)
        {
            // A null buffer with count 0 picks mode 4 (no buffering in the Microsoft C runtime).
            // Any other combination picks mode 0, full buffering with _Buffer and _Count.
            if (_Buffer == null && _Count == 0)
            {
                mode = 4;
            }
            else
            {
                mode = 0;
            }
            if (setvbuf((_iobuf*)file, _Buffer, mode, 
                (uint)_Count
            ) == 0)
            {
                result = i;
            }
        }
        return (std.ag*)result;
    }
    public static unsafe void ny(std.ah* i, std.locale* _Loc)
    {
        FilebufInitcvt(i, UseCodecvtFacet(_Loc));
    }
    /// <summary>
    /// Does the same tidy as StringDtor, then deletes the object itself when bit 1 of flags is set.
    /// The returned pointer then refers to freed memory and must not be used.
    /// </summary>
    public static unsafe void* StringDelete(
        std.j* i,
        uint   flags
    )
    {
        int* capacity = (int*)((Byte*)i + 24);
        if (16u <= *(capacity))
        {
            delete((void*)*(int*)((Byte*)i + 4));
        }
        *(capacity) = 15;
        *(int*)((Byte*)i + 20) = 0;
        *(sbyte*)((Byte*)i + 4) = 0;
        if ((flags & 1u) != 0u)
        {
            delete(i);
        }
        return i;
    }
    /// <summary>
    /// Starts from the empty small state and then hands _Count and _Ch to StringAssign.
    /// </summary>
    [SpecialName]
    public static unsafe std.j* StringCtor(
        std.j*  i,
        uint    _Count,
        sbyte   _Ch
    )
    {
        *(int*)((Byte*)i + 24) = 15;
        *(int*)((Byte*)i + 20) = 0;
        *(sbyte*)((Byte*)i + 4) = 0;
        StringAssign(i, _Count, _Ch);
        return i;
    }
    /// <summary>
    /// Writes into result the address of the first character: the heap pointer when capacity is 16
    /// or more, or else the inline buffer at offset 4. StringCStr and StringData choose the
    /// same way.
    /// </summary>
    public static unsafe std.j.iterator* StringBegin(
        std.j*           i,
        std.j.iterator* result
    )
    {
        int first;
        int localBuffer = (int)((Byte*)i + 4);
        // The capacity test must come before reading offset 4 as a pointer. In the small state
        // those bytes hold characters, not an address.
        if (16u <= (uint)*(int*)((Byte*)i + 24))
        {
            first = *(int*)((Byte*)i + 4);
        }
        else
        {
            first = localBuffer;
        }
        *(int*)result = first;
        return result;
    }
    public static unsafe sbyte* StringCStr(std.j* i)
    {
        int localBuffer = (int)((Byte*)i + 4);
        int  text;
        if (16u <= (uint)*(int*)((Byte*)i + 24))
        {
            text = *(int*)((Byte*)i + 4);
        }
        else
        {
            text = localBuffer;
        }
        return (sbyte*)text;
    }
    [SpecialName]
    public static unsafe std.ai* StringValCtor(std.ai* i, std.x* _Al)
    {
        return i;
    }
    [SpecialName]
    public static unsafe std.x* AllocatorCtor(
        std.x* i,
        std.x* __unnamed000
    )
    {
        return i;
    }
    /// <summary>
    /// Unlike IosSetstate, this replaces the state with _State instead of adding to it. It still
    /// adds 4 when the pointer at offset 40 is null, so a call with 0 and no pointer gives 4.
    /// </summary>
    public static unsafe void IosClear(
        std.ad* i,
        int     _State,
        [MarshalAs(UnmanagedType.U1)]
        bool    _Except
    )
    {
        int  newState;
        if (*(int*)((Byte*)i + 40) == 0)
        {
            newState = _State | 4;
        }
        else
        {
            newState = _State;
        }
        IosBaseClear((std.ios_base*)i, newState, _Except);
    }
    /// <summary>
    /// Returns the char at offset 48, which IosInit fills from IosWiden(i, 32), the character code
    /// for a space.
    /// </summary>
    public static unsafe sbyte IosFill(std.ad* i)
    {
        return *(sbyte*)((Byte*)i + 48);
    }
    /// <summary>
    /// Passes the mutex at offset 4 to MutexLock. qz passes the same mutex to MutexUnlock.
    /// </summary>
    public static unsafe void pi(std.ag* i)
    {
        MutexLock((std._Mutex*)((Byte*)i + 4));
    }
    /// <summary>
    /// Acts only when the file pointer at offset 88 is set, FilebufEndwrite(i) is true, and fclose
    /// returns 0. Then it clears the two flags at 76 and 84, resets the buffer pointers, zeroes the
    /// file pointer, and returns i.
    /// </summary>
    public static unsafe std.ah* pt(std.ah* i)
    {
        if (*(int*)((Byte*)i + 88) != 0 && (FilebufEndwrite(i)) && fclose(
            *(_iobuf**)((Byte*)i + 88)
        ) == 0)
        {
            *(sbyte*)((Byte*)i + 84) = 0;
            *(sbyte*)((Byte*)i + 76) = 0;
            StreambufInit((std.ag*)i);
            *(int*)((Byte*)i + 88) = 0;
            *(int*)((Byte*)i + 80) = _Stinit;
            *(int*)((Byte*)i + 64) = _Stinit;
            *(int*)((Byte*)i + 60) = 0;
            return i;
        }
        // If any of the three conditions fails, null is returned and the fields stay as they were,
        // including the file pointer at offset 88.
        return null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool OstreamSentryOk(std.r.sentry* i)
    {
        return *(byte*)((Byte*)i + 4) != 0;
    }
    /// <summary>
    /// Stores a zero flag byte at offset 0 and the buffer pointer at offset 4.
    /// OstreambufIteratorFailed then reports whether that flag has been set.
    /// </summary>
    [SpecialName]
    public static unsafe std.ab* OstreambufIteratorCtor(std.ab* i, std.ag* _Sb)
    {
        *(sbyte*)i = 0;
        *(int*)((Byte*)i + 4) = (int)_Sb;
        return i;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool OstreambufIteratorFailed(std.ab* i)
    {
        return *(byte*)i != 0;
    }
    /// <summary>
    /// Stores _Sb at offset 0. The byte at offset 4 starts true only when _Sb is null, so an
    /// iterator without a buffer is already in its settled, end state.
    /// </summary>
    [SpecialName]
    public static unsafe std.ae* IstreambufIteratorCtor(std.ae* i, std.ag* _Sb)
    {
        *(std.ag**)i = _Sb;
        *(bool*)((Byte*)i + 4) = _Sb == null;
        return i;
    }
    /// <summary>
    /// Sets both mid pointers to the start of their ranges and returns 3, which std::codecvt_base
    /// defines as noconv. It does this without reading any input, and qk does the same.
    /// </summary>
    public static unsafe int qj(
        std.aj*  i,
        int*     __unnamed000,
        sbyte*   _First1,
        sbyte*  __unnamed002,
        sbyte** _Mid1,
        sbyte*   _First2,
        sbyte*  __unnamed005,
        sbyte** _Mid2
    )
    {
        *_Mid1 = _First1;
        *_Mid2 = _First2;
        return 3;
    }
    public static unsafe int qk(
        std.aj*  i,
        int*     __unnamed000,
        sbyte*   _First1,
        sbyte*  __unnamed002,
        sbyte** _Mid1,
        sbyte*   _First2,
        sbyte*  __unnamed005,
        sbyte** _Mid2
    )
    {
        *_Mid1 = _First1;
        *_Mid2 = _First2;
        return 3;
    }
    /// <summary>
    /// Writes nothing and returns 3, noconv.
    /// </summary>
    public static unsafe int ql(
        std.aj*  i,
        int*    __unnamed000,
        sbyte*  __unnamed001,
        sbyte*  __unnamed002,
        sbyte** __unnamed003
    )
    {
        return 3;
    }
    public static unsafe sbyte* StringIteratorGet(std.j.iterator* i)
    {
        return *(sbyte**)i;
    }
    /// <summary>
    /// Default constructor: the empty small state only, with no call to StringAssign.
    /// </summary>
    [SpecialName]
    public static unsafe std.j* StringCtor(std.j* i)
    {
        *(int*)((Byte*)i + 24) = 15;
        *(int*)((Byte*)i + 20) = 0;
        *(sbyte*)((Byte*)i + 4) = 0;
        return i;
    }
    public static unsafe sbyte* StringData(std.j* i)
    {
        int localBuffer = (int)((Byte*)i + 4);
        int  text;
        if (16u <= (uint)*(int*)((Byte*)i + 24))
        {
            text = *(int*)((Byte*)i + 4);
        }
        else
        {
            text = localBuffer;
        }
        return (sbyte*)text;
    }
    [SpecialName]
    public static unsafe std.x* AllocatorCtor(std.x* i)
    {
        return i;
    }
    /// <summary>
    /// Deletes _Ptr and ignores the count argument.
    /// </summary>
    public static unsafe void AllocatorDeallocate(
        std.x*  i,
        sbyte*  _Ptr,
        uint   __unnamed001
    )
    {
        delete(_Ptr);
    }
    public static unsafe std.r* IosTie(std.ad* i)
    {
        return *(std.r**)((Byte*)i + 44);
    }
    /// <summary>
    /// Sets up stream state: IosBaseInit first, then the buffer pointer at 40, a zero at 44, and
    /// the fill char at 48 from IosWiden(i, 32).
    /// </summary>
    public static unsafe void IosInit(
        std.ad* i,
        std.ag* _Strbuf,
        [MarshalAs(UnmanagedType.U1)]
        bool    _Isstd
    )
    {
        IosBaseInit((std.ios_base*)i);
        *(int*)((Byte*)i + 40) = (int)_Strbuf;
        *(int*)((Byte*)i + 44) = 0;
        *(sbyte*)((Byte*)i + 48) = IosWiden(i, 32);
        // With a null buffer, 4 is added to the state word. The expression repeats 4, so the
        // result is the same as adding it once.
        if (*(int*)((Byte*)i + 40) == 0)
        {
            int  newState = *(int*)((Byte*)i + 8) | 4 | 4;
            IosBaseClear((std.ios_base*)i, newState, false);
        }
        // Standard streams go through IosBaseAddstd. All others simply zero the int at offset 4.
        if (_Isstd)
        {
            IosBaseAddstd((std.ios_base*)i);
        }
        else
        {
            *(int*)((Byte*)i + 4) = 0;
        }
    }
    public static unsafe void qz(std.ag* i)
    {
        MutexUnlock((std._Mutex*)((Byte*)i + 4));
    }
    /// <summary>
    /// Binds i to _File. The flag at 84 is true only when _Which is 1, and the byte at 76 is
    /// cleared before StreambufInit is called.
    /// </summary>
    public static unsafe void rb(
        std.ah* i,
        _iobuf* _File,
        int     _Which
    )
    {
        *(bool*)((Byte*)i + 84) = _Which == 1;
        *(sbyte*)((Byte*)i + 76) = 0;
        StreambufInit((std.ag*)i);
        // When a file is present, the three get slots (16, 32, 48) and the three put slots (20,
        // 36, 52) are pointed at fields inside the _iobuf at offsets 8, 0 and 4. The stream buffer
        // then works directly on the runtime's own FILE buffer fields.
        if (_File != null)
        {
            _iobuf*       count;
            sbyte** basePointer = (sbyte**)((Byte*)_File + 8);
            *(int*)((Byte*)i + 16) = (int)basePointer;
            *(int*)((Byte*)i + 20) = (int)basePointer;
            *(int*)((Byte*)i + 32) = (int)_File;
            *(int*)((Byte*)i + 36) = (int)_File;
            count = (_iobuf*)((Byte*)_File + 4);
            *(int*)((Byte*)i + 48) = (int)count;
            *(int*)((Byte*)i + 52) = (int)count;
        }
        // These four stores run even when _File is null, so a null file leaves offset 88 at zero,
        // which nw and pt treat as "no file".
        *(int*)((Byte*)i + 88) = (int)_File;
        *(int*)((Byte*)i + 80) = _Stinit;
        *(int*)((Byte*)i + 64) = _Stinit;
        *(int*)((Byte*)i + 60) = 0;
    }
    /// <summary>
    /// Builds a printf float format into _Fmt, in the order '%', an optional '+', an optional '#',
    /// ".*", an optional _Spec, and then the conversion letter. For example, flags 32|8192 with
    /// _Spec 0 give "%+.*f", and flags 0 give "%.*g". _Fmt must have room for 8 bytes.
    /// </summary>
    public static unsafe sbyte* NumPutFloatFormat(
        std.ac* i,
        sbyte*  _Fmt,
        sbyte   _Spec,
        int     _Flags
    )
    {
        *(sbyte*)_Fmt = 37;
        sbyte* cursor = _Fmt + 1;
        // Bit 32 adds '+' and bit 16 adds '#'. The ".*" that always follows means the precision is
        // passed as an argument to printf.
        if ((_Flags & 32) != 0)
        {
            *(sbyte*)cursor = 43;
            cursor = cursor + 1;
        }
        if ((_Flags & 16) != 0)
        {
            *(sbyte*)cursor = 35;
            cursor = cursor + 1;
        }
        *(sbyte*)cursor = 46;
        cursor = cursor + 1;
        *(sbyte*)cursor = 42;
        cursor = cursor + 1;
        if (_Spec != 0)
        {
            *(sbyte*)cursor = _Spec;
            cursor = cursor + 1;
        }
        sbyte conversion;
        // Mask 12288 covers the two bits 8192 and 4096. Only 8192 gives 'f' and only 4096 gives
        // 'e'. Both bits together or neither give 'g'.
        int floatField = _Flags & 12288;
        if (floatField == 8192)
        {
            conversion = 102;
        }
        else
        {
            sbyte  other;
            if (floatField != 4096)
            {
                other = 103;
            }
            else
            {
                other = 101;
            }
            conversion = other;
        }
        *(sbyte*)cursor = conversion;
        *(sbyte*)((Byte*)cursor + 1) = 0;
        return _Fmt;
    }
    /// <summary>
    /// Builds a printf integer format: '%', an optional '+' (bit 32), an optional '#' (bit 8), a
    /// length qualifier from _Spec[0], and a conversion letter. For example, _Spec "ld" with flags
    /// 1024 gives "%lo".
    /// </summary>
    public static unsafe sbyte* NumPutIntFormat(
        std.ac* i,
        sbyte*  _Fmt,
        sbyte*  _Spec,
        int     _Flags
    )
    {
        *(sbyte*)_Fmt = 37;
        sbyte* cursor = _Fmt + 1;
        if ((_Flags & 32) != 0)
        {
            *(sbyte*)cursor = 43;
            cursor = cursor + 1;
        }
        if ((_Flags & 8) != 0)
        {
            *(sbyte*)cursor = 35;
            cursor = cursor + 1;
        }
        sbyte conversion;
        int   baseField;
        sbyte qualifier = *(sbyte*)_Spec;
        // An 'L' qualifier is written as "I64", the Microsoft C runtime size prefix for 64-bit
        // integers. Any other first byte is copied as it is.
        if (qualifier != 76)
        {
            *(sbyte*)cursor = qualifier;
            cursor = cursor + 1;
        }
        else
        {
            *(sbyte*)cursor = 73;
            cursor = cursor + 1;
            *(sbyte*)cursor = 54;
            cursor = cursor + 1;
            *(sbyte*)cursor = 52;
            cursor = cursor + 1;
        }
        // Mask 3584 covers the base bits. 1024 forces 'o' and 2048 picks a hex letter. Anything
        // else uses _Spec[1], so "ld" stays decimal.
        baseField = _Flags & 3584;
        if (baseField == 1024)
        {
            conversion = 111;
        }
        else
        {
            if (baseField != 2048)
            {
                conversion = *(sbyte*)((Byte*)_Spec + 1);
            }
            else
            {
                // Bit 4 of _Flags moves to bit 32 and is inverted, which sets the case bit of 'X'.
                // For example, flags 2048 give 'x', and flags 2048|4 give 'X'.
                conversion = (sbyte)(~(_Flags << 3) & 32 | 88);
            }
        }
        *(sbyte*)cursor = conversion;
        *(sbyte*)((Byte*)cursor + 1) = 0;
        return _Fmt;
    }
    public static unsafe sbyte* StringConstIteratorGet(std.j.const_iterator* i)
    {
        return *(sbyte**)i;
    }
    [SpecialName]
    public static unsafe std.j.iterator* StringIteratorCtor(
        std.j.iterator* i,
        sbyte*           _Ptr
    )
    {
        *(sbyte**)i = _Ptr;
        return i;
    }
    /// <summary>
    /// Returns the char at offset 12. NumpunctThousandsSep returns the one at offset 13.
    /// </summary>
    public static unsafe sbyte NumpunctDecimalPoint(std.ak* i)
    {
        return *(sbyte*)((Byte*)i + 12);
    }
    public static unsafe sbyte NumpunctThousandsSep(std.ak* i)
    {
        return *(sbyte*)((Byte*)i + 13);
    }
    /// <summary>
    /// Builds result from the C string whose pointer is stored at offset 8, through the C-string
    /// constructor StringCtor below.
    /// </summary>
    public static unsafe std.j* NumpunctGrouping(
        std.ak* i,
        std.j*  result
    )
    {
        StringCtor(result, *(sbyte**)((Byte*)i + 8));
        return result;
    }
    /// <summary>
    /// Builds result from the C string at offset 16, with its length measured by strlen.
    /// NumpunctTruename does the same from offset 20. The text must be NUL-terminated.
    /// </summary>
    public static unsafe std.j* NumpunctFalsename(
        std.ak* i,
        std.j*  result
    )
    {
        sbyte* text;
        uint length;
        text = *(sbyte**)((Byte*)i + 16);
        *(int*)((Byte*)result + 24) = 15;
        *(int*)((Byte*)result + 20) = 0;
        *(sbyte*)((Byte*)result + 4) = 0;
        length = strlen(text);
        StringAssign(result, text, length);
        return result;
    }
    public static unsafe std.j* NumpunctTruename(
        std.ak* i,
        std.j*  result
    )
    {
        sbyte* text;
        uint length;
        text = *(sbyte**)((Byte*)i + 20);
        *(int*)((Byte*)result + 24) = 15;
        *(int*)((Byte*)result + 20) = 0;
        *(sbyte*)((Byte*)result + 4) = 0;
        length = strlen(text);
        StringAssign(result, text, length);
        return result;
    }
    /// <summary>
    /// Measures _Ptr with strlen, so _Ptr must be non-null and NUL-terminated. The result holds
    /// only the characters before the first NUL.
    /// </summary>
    [SpecialName]
    public static unsafe std.j* StringCtor(std.j* i, sbyte* _Ptr)
    {
        *(int*)((Byte*)i + 24) = 15;
        *(int*)((Byte*)i + 20) = 0;
        *(sbyte*)((Byte*)i + 4) = 0;
        uint length = strlen(_Ptr);
        StringAssign(i, _Ptr, length);
        return i;
    }
    /// <summary>
    /// Always reports uint.MaxValue minus one, 4294967294, as the limit.
    /// </summary>
    public static unsafe uint StringMaxSize(std.j* i)
    {
        return 4294967294u;
    }
    /// <summary>
    /// Stores the six pointers: get pointers go to offsets 16, 32 and 48, and put pointers go to
    /// 20, 36 and 52. rb fills the same slots when it binds a FILE.
    /// </summary>
    public static unsafe void ra(
        std.ag*  i,
        sbyte** _Gf,
        sbyte** _Gn,
        int*    _Gc,
        sbyte** _Pf,
        sbyte** _Pn,
        int*    _Pc
    )
    {
        *(int*)((Byte*)i + 16) = (int)_Gf;
        *(int*)((Byte*)i + 20) = (int)_Pf;
        *(int*)((Byte*)i + 32) = (int)_Gn;
        *(int*)((Byte*)i + 36) = (int)_Pn;
        *(int*)((Byte*)i + 48) = (int)_Gc;
        *(int*)((Byte*)i + 52) = (int)_Pc;
    }
    [SpecialName]
    public static unsafe std.j.const_iterator* StringConstIteratorCtor(
        std.j.const_iterator*  i,
        sbyte*                _Ptr
    )
    {
        *(sbyte**)i = _Ptr;
        return i;
    }
    /// <summary>
    /// Passes each of the three string pointers at offsets 8, 16 and 20 to DeleteArray. These are
    /// the same fields that NumpunctGrouping, NumpunctFalsename and NumpunctTruename read.
    /// </summary>
    public static unsafe void NumpunctTidy(std.ak* i)
    {
        DeleteArray((void*)*(int*)((Byte*)i + 8));
        DeleteArray((void*)*(int*)((Byte*)i + 16));
        DeleteArray((void*)*(int*)((Byte*)i + 20));
    }
    public static unsafe sbyte* AllocatorAllocate(std.x* i, uint _Count)
    {
        return (sbyte*)@new(_Count);
    }
    public static unsafe uint AllocatorMaxSize(std.x* i)
    {
        return uint.MaxValue;
    }
    /// <summary>
    /// Moves the iterator forward by calling StreambufSbumpc. It keeps the buffer only while
    /// StreambufSbumpc does not return -1.
    /// </summary>
    public static unsafe void IstreambufIteratorInc(std.ae* i)
    {
        std.ag* buffer = *(std.ag**)i;
        // Clearing the byte at 4 makes the next IstreambufIteratorPeek call read again. At end of
        // input, the buffer pointer is nulled and the byte set, which turns the iterator into the
        // end value that IstreambufIteratorEqual tests for.
        if (buffer != null && -1 != StreambufSbumpc(buffer))
        {
            *(sbyte*)((Byte*)i + 4) = 0;
        }
        else
        {
            *(int*)i = 0;
            *(bool*)((Byte*)i + 4) = true;
        }
    }
    /// <summary>
    /// Reads one char with StreambufSgetc and stores it at offset 5. It always marks the byte at 4,
    /// so repeated reads do not call StreambufSgetc again until IstreambufIteratorInc clears it.
    /// </summary>
    public static unsafe sbyte IstreambufIteratorPeek(std.ae* i)
    {
        int   ch;
        bool  read = false;
        std.ag* buffer = *(std.ag**)i;
        if (buffer != null)
        {
            ch = StreambufSgetc(buffer);
            if (-1 != ch)
            {
                *(sbyte*)((Byte*)i + 5) = (sbyte)ch;
                read = true;
            }
        }
        // A null buffer or a -1 from StreambufSgetc sets the buffer pointer to null, which is the
        // end state that IstreambufIteratorEqual compares.
        if (!read)
        {
            *(int*)i = 0;
        }
        *(bool*)((Byte*)i + 4) = true;
        // At end of input the byte at offset 5 is not rewritten, so the earlier char, or whatever
        // the byte held, comes back.
        return *(sbyte*)((Byte*)i + 5);
    }
    public static unsafe sbyte* st(uint _Count, sbyte* __unnamed001)
    {
        return (sbyte*)@new(_Count);
    }
    /// <summary>
    /// Same lazy creation as lj, with a 16-byte object built by NumPutCtor, and it always returns
    /// 4. sv follows this pattern with NumGetCtor and 16 bytes, and sx with CodecvtCtor and 8
    /// bytes.
    /// </summary>
    public static unsafe uint su(std.locale.facet** _Ppf)
    {
        if (_Ppf != null && *(int*)_Ppf == 0)
        {
            void* memory = @new(16u);
            std.ac* i = (std.ac*)memory;
            bool constructed = false;
            std.ac* facet;
            try
            {
                if (i != null)
                {
                    facet = NumPutCtor(i, 0u);
                }
                else
                {
                    facet = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(i);
                }
            }
            *(void**)_Ppf = facet;
        }
        return 4u;
    }
    public static unsafe uint sv(std.locale.facet** _Ppf)
    {
        if (_Ppf != null && *(int*)_Ppf == 0)
        {
            void* memory = @new(16u);
            std.af* i = (std.af*)memory;
            bool constructed = false;
            std.af* facet;
            try
            {
                if (i != null)
                {
                    facet = NumGetCtor(i, 0u);
                }
                else
                {
                    facet = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(i);
                }
            }
            *(void**)_Ppf = facet;
        }
        return 4u;
    }
    /// <summary>
    /// Two iterators count as equal when both are at end or both are not. Which character they
    /// point at is never compared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool IstreambufIteratorEqual(std.ae* i, std.ae* _Right)
    {
        if (*(byte*)((Byte*)i + 4) == 0)
        {
            IstreambufIteratorPeek(i);
        }
        if (*(byte*)((Byte*)_Right + 4) == 0)
        {
            IstreambufIteratorPeek(_Right);
        }
        bool equal;
        // Before this test, each side that is not yet settled is read through
        // IstreambufIteratorPeek, so a buffer that has just run out is seen as being at end.
        if (*(int*)i == 0)
        {
            equal = *(int*)_Right == 0;
        }
        else
        {
            equal = *(int*)_Right != 0;
        }
        return equal;
    }
    public static unsafe uint sx(std.locale.facet** _Ppf)
    {
        if (_Ppf != null && *(int*)_Ppf == 0)
        {
            void* memory = @new(8u);
            std.aj* i = (std.aj*)memory;
            bool constructed = false;
            std.aj* facet;
            try
            {
                if (i != null)
                {
                    facet = CodecvtCtor(i, 0u);
                }
                else
                {
                    facet = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(i);
                }
            }
            *(void**)_Ppf = facet;
        }
        return 2u;
    }
    public static unsafe void te(std.aj* i, std._Locinfo* _Lobj)
    {
    }
    /// <summary>
    /// Returns a fresh copy of _Ptr from NewArray, including its terminating NUL. For example, "ab"
    /// gives size 3 and copies 'a', 'b', NUL. The other two arguments are not used.
    /// </summary>
    public static unsafe sbyte* tg(
        sbyte*     _Ptr,
        sbyte*    __unnamed001,
        _Cvtvec* __unnamed002
    )
    {
        uint  i;
        sbyte*       cursor;
        // The +1 makes sure the NUL is copied, so size is at least 1 for any string.
        uint  size = strlen(_Ptr) + 1u;
        void*  copy = NewArray(size);
        cursor = (sbyte*)copy;
        if (0u < size)
        {
            i = size;
            do
            {
                *(sbyte*)cursor = *(_Ptr);
                cursor = cursor + 1;
                _Ptr = _Ptr + 1;
                i = i - 1u;
            }
            while (i > 0u);
        }
        return (sbyte*)copy;
    }
    /// <summary>
    /// Returns binding keynum as stored at byte offset keynum * 4. Valid indexes are 0 to 4. Index
    /// 5 would land on the int at offset 20 that tj and KeyloadSetLastKey use, and the index is not
    /// range-checked.
    /// </summary>
    public static unsafe uint th(Keyload* i, int keynum)
    {
        return (uint)*(int*)((Byte*)i + keynum * 4);
    }
    /// <summary>
    /// Stores Kdt as binding keynum at offset keynum * 4. The same 0 to 4 range as th applies.
    /// </summary>
    public static unsafe void KeyloadSetKey(Keyload* i, uint Kdt, int keynum)
    {
        *(int*)((Byte*)i + keynum * 4) = (int)Kdt;
    }
    /// <summary>
    /// Returns the int at offset 20, which md sets to -1 until KeyloadSetLastKey changes it.
    /// </summary>
    public static unsafe int tj(Keyload* i)
    {
        return *(int*)((Byte*)i + 20);
    }
    public static unsafe void KeyloadSetLastKey(Keyload* i, int ud)
    {
        *(int*)((Byte*)i + 20) = ud;
    }
    /// <summary>
    /// Same state cycle as jz, with the key's down state read from GetKeyState(code) in place of
    /// mode. Call it once per frame for each key, because each call moves the state forward.
    /// </summary>
    public static unsafe void SysKeyGet(uint code, int* state)
    {
        // The key counts as down when bit 128 of GetKeyState's result is set.
        if ((GetKeyState((int)code) & 128) == 128)
        {
            int  next;
            if (*(state) != 0)
            {
                next = 3;
            }
            else
            {
                next = 1;
            }
            *(state) = next;
        }
        else
        {
            // When the key is up, 1 and 3 change to 2 for one frame, and everything else settles
            // at 0.
            int previous = *(state);
            switch (previous)
            {
            case 1:
            case 3:
                *(state) = 2;
                break;
            default:
                *(state) = 0;
                break;
            }
        }
    }
    /// <summary>
    /// Writes the first key found down into *kg and returns 1. It returns 0 and leaves *kg
    /// untouched when no key in the scanned sets is down.
    /// </summary>
    public static unsafe int checkkeyget(int* kg)
    {
        // The order sets priority. The arrow codes 38, 40, 37 and 39 come first, then 32, 16, 17,
        // 13 and 226, and then the ranges. So holding shift (16) together with the 'A' key (65)
        // reports 16.
        if (((GetAsyncKeyState(38) & 32768) == 32768))
        {
            *(kg) = 38;
            return 1;
        }
        if (((GetAsyncKeyState(40) & 32768) == 32768))
        {
            *(kg) = 40;
            return 1;
        }
        if (((GetAsyncKeyState(37) & 32768) == 32768))
        {
            *(kg) = 37;
            return 1;
        }
        if (((GetAsyncKeyState(39) & 32768) == 32768))
        {
            *(kg) = 39;
            return 1;
        }
        if (((GetAsyncKeyState(32) & 32768) == 32768))
        {
            *(kg) = 32;
            return 1;
        }
        if (((GetAsyncKeyState(16) & 32768) == 32768))
        {
            *(kg) = 16;
            return 1;
        }
        if (((GetAsyncKeyState(17) & 32768) == 32768))
        {
            *(kg) = 17;
            return 1;
        }
        if (((GetAsyncKeyState(13) & 32768) == 32768))
        {
            *(kg) = 13;
            return 1;
        }
        if (((GetAsyncKeyState(226) & 32768) == 32768))
        {
            *(kg) = 226;
            return 1;
        }
        // Scans codes 48 to 111 in order, which includes the digit keys 48 to 57, the letter keys
        // 65 to 90, the numpad keys from 96 upward, and the codes between them.
        int key = 48;
        do
        {
            if (((GetAsyncKeyState(key) & 32768) == 32768))
            {
                *(kg) = key;
                return 1;
            }
            key = key + 1;
        }
        while (key <= 111);
        // Scans codes 186 to 192, then 219 to 223 below. The codes 193 to 218 in between are never
        // checked.
        key = 186;
        do
        {
            if (((GetAsyncKeyState(key) & 32768) == 32768))
            {
                *(kg) = key;
                return 1;
            }
            key = key + 1;
        }
        while (key <= 192);
        key = 219;
        do
        {
            if (((GetAsyncKeyState(key) & 32768) == 32768))
            {
                *(kg) = key;
                return 1;
            }
            key = key + 1;
        }
        while (key <= 223);
        // No key from any of the scanned sets was down, so *kg keeps whatever value the caller
        // left there.
        return 0;
    }

    /// <summary>
    /// The C++ runtime's statics: _BADOFF is the offset -1 of a failed seek, _Fpz the zero file
    /// position, _Stinit the initial mbstate that _Init stores, and _Stz the state of a new fpos.
    /// </summary>
    public static int _BADOFF = -1;
    public static long _Fpz;
    public static int _Stinit;
    public static int _Stz;
    /// <summary>
    /// The ids and the lazily made facets that UseFacet hands out, one pair for ctype and one for
    /// codecvt, and the counter that numbers the ids on first use.
    /// </summary>
    static uint ctypeId, codecvtId, facetIdCount;
    static std.locale.facet* ctypeFacet;
    static std.locale.facet* codecvtFacet;
    /// <summary>
    /// Makes this string hold the _Count chars at _Ptr, which may lie inside its own buffer, plus
    /// a NUL. A count past StringMaxSize's limit ends in StringXlen.
    /// </summary>
    public static unsafe std.j* StringAssign(std.j* i, sbyte* _Ptr, uint _Count)
    {
        sbyte* text = StringGrow(i, _Count);
        memmove(text, _Ptr, _Count);
        *(int*)((Byte*)i + 20) = (int)_Count;
        text[_Count] = 0;
        return i;
    }
    /// <summary>
    /// Assigns at most _Count chars of _Right from position _Roff. A position past the end of
    /// _Right ends in StringXran, as std::out_of_range would.
    /// </summary>
    public static unsafe std.j* StringAssign(std.j* i, std.j* _Right, uint _Roff, uint _Count)
    {
        uint size = StringSize(_Right);
        if (size < _Roff)
        {
            StringXran((std._String_base*)i);
        }
        uint count = size - _Roff;
        if (_Count < count)
        {
            count = _Count;
        }
        return StringAssign(i, StringCStr(_Right) + _Roff, count);
    }
    /// <summary>
    /// Assigns _Count copies of _Ch.
    /// </summary>
    public static unsafe std.j* StringAssign(std.j* i, uint _Count, sbyte _Ch)
    {
        sbyte* text = StringGrow(i, _Count);
        for (uint index = 0u; index < _Count; index++)
        {
            text[index] = _Ch;
        }
        *(int*)((Byte*)i + 20) = (int)_Count;
        text[_Count] = 0;
        return i;
    }
    /// <summary>
    /// Makes room for _Newsize chars and a NUL, dropping the old text, and returns the first char.
    /// A heap buffer gets the capacity _Newsize | 15 and frees the one before it.
    /// </summary>
    static unsafe sbyte* StringGrow(std.j* i, uint _Newsize)
    {
        if (StringMaxSize(i) < _Newsize)
        {
            StringXlen((std._String_base*)i);
        }
        uint capacity = (uint)*(int*)((Byte*)i + 24);
        if (capacity < _Newsize)
        {
            uint newCapacity = _Newsize | 15u;
            void* buffer = @new(newCapacity + 1u);
            if (16u <= capacity)
            {
                delete((void*)*(int*)((Byte*)i + 4));
            }
            *(int*)((Byte*)i + 4) = (int)buffer;
            *(int*)((Byte*)i + 24) = (int)newCapacity;
        }
        return StringCStr(i);
    }
    /// <summary>
    /// Points the six slots at the buffer's own pointers (first at 8 and 12, next at 24 and 28,
    /// counts at 40 and 44) and leaves both areas empty.
    /// </summary>
    public static unsafe void StreambufInit(std.ag* i)
    {
        Byte* buffer = (Byte*)i;
        *(int*)(buffer + 8) = 0;
        *(int*)(buffer + 12) = 0;
        *(int*)(buffer + 24) = 0;
        *(int*)(buffer + 28) = 0;
        *(int*)(buffer + 40) = 0;
        *(int*)(buffer + 44) = 0;
        ra(i, (sbyte**)(buffer + 8), (sbyte**)(buffer + 24), (int*)(buffer + 40),
            (sbyte**)(buffer + 12), (sbyte**)(buffer + 28), (int*)(buffer + 44));
    }
    /// <summary>
    /// Returns the count of chars left in the get area, or 0 when its next pointer is null.
    /// </summary>
    static unsafe int StreambufGnavail(std.ag* i)
    {
        sbyte** next = *(sbyte***)((Byte*)i + 32);
        return *(next) != null ? **(int**)((Byte*)i + 48) : 0;
    }
    /// <summary>
    /// Takes the next char of the get area and moves past it. An empty area asks nc, the
    /// buffer's underflow, and gives -1 when it does.
    /// </summary>
    public static unsafe int StreambufSbumpc(std.ag* i)
    {
        if (0 >= StreambufGnavail(i) && -1 == nc(i))
        {
            return -1;
        }
        sbyte** next = *(sbyte***)((Byte*)i + 32);
        **(int**)((Byte*)i + 48) -= 1;
        sbyte* ch = *(next);
        *(next) = ch + 1;
        return (byte)*(ch);
    }
    /// <summary>
    /// Reads the next char of the get area without moving past it, or returns nc's answer when
    /// the area is empty.
    /// </summary>
    public static unsafe int StreambufSgetc(std.ag* i)
    {
        if (0 < StreambufGnavail(i))
        {
            return (byte)***(sbyte***)((Byte*)i + 32);
        }
        return nc(i);
    }
    /// <summary>
    /// Filebuf _Endwrite: true when no conversion facet is set at 60 or nothing was written (76).
    /// Otherwise it flushes through mz, the buffer's overflow, and lets the facet's unshift say
    /// whether the homing sequence, written with fwrite, ends the output.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool FilebufEndwrite(std.ah* i)
    {
        std.aj* facet = *(std.aj**)((Byte*)i + 60);
        if (facet == null || *(byte*)((Byte*)i + 76) == 0)
        {
            return true;
        }
        if (-1 == mz((std.ag*)i, -1))
        {
            return false;
        }
        sbyte* homing = stackalloc sbyte[8];
        sbyte* end;
        switch (ql(facet, (int*)((Byte*)i + 80), homing, homing + 8, &end))
        {
        case 0:
            *(byte*)((Byte*)i + 76) = 0;
            goto case 1;
        case 1:
            uint count = (uint)(end - homing);
            return count == 0u || fwrite(homing, 1u, count, *(_iobuf**)((Byte*)i + 88)) == count;
        case 3:
            return true;
        default:
            return false;
        }
    }
    /// <summary>
    /// Widens _Byte through the ctype facet of the stream's locale, held at offset 36.
    /// </summary>
    public static unsafe sbyte IosWiden(std.ad* i, sbyte _Byte)
    {
        std.locale* locale = *(std.locale**)((Byte*)i + 36);
        return CtypeWiden((std.o*)UseFacet(locale, ref ctypeId, ref ctypeFacet, &lj), _Byte);
    }
    /// <summary>
    /// Counts one more reference on the locale impl or facet at impl, under the locale lock, as
    /// long as the count has not reached its maximum.
    /// </summary>
    public static unsafe void FacetIncref(int impl)
    {
        std._Lockit lockit;
        LockitCtor(&lockit, 0);
        uint* refs = (uint*)(impl + 4);
        if (*(refs) < uint.MaxValue)
        {
            *(refs) = *(refs) + 1u;
        }
        LockitDtor(&lockit);
    }
    /// <summary>
    /// Constructs a ctype facet: no vtable, _Refs at 4 and the runtime's classification table at
    /// 8. A non-zero _Table replaces that table after CtypeTidy, owned (-1) only when _Deletetable.
    /// </summary>
    [SpecialName]
    public static unsafe std.o* CtypeCtor(std.o* i, int _Table, [MarshalAs(UnmanagedType.U1)] bool _Deletetable, uint _Refs)
    {
        *(int*)i = 0;
        *(int*)((Byte*)i + 4) = (int)_Refs;
        *(_Ctypevec*)((Byte*)i + 8) = _Getctype();
        if (_Table != 0)
        {
            CtypeTidy(i);
            *(int*)((Byte*)i + 16) = _Table;
            *(int*)((Byte*)i + 20) = _Deletetable ? -1 : 0;
        }
        return i;
    }
    /// <summary>
    /// Constructs a codecvt facet: no vtable and _Refs at 4.
    /// </summary>
    [SpecialName]
    public static unsafe std.aj* CodecvtCtor(std.aj* i, uint _Refs)
    {
        *(int*)i = 0;
        *(int*)((Byte*)i + 4) = (int)_Refs;
        return i;
    }
    /// <summary>
    /// Constructs a num_put facet: _Refs at 4 and the runtime's conversion data at 8. NumGetCtor
    /// does the same for num_get.
    /// </summary>
    [SpecialName]
    public static unsafe std.ac* NumPutCtor(std.ac* i, uint _Refs)
    {
        *(int*)i = 0;
        *(int*)((Byte*)i + 4) = (int)_Refs;
        *(_Cvtvec*)((Byte*)i + 8) = _Getcvt();
        return i;
    }
    [SpecialName]
    public static unsafe std.af* NumGetCtor(std.af* i, uint _Refs)
    {
        return (std.af*)NumPutCtor((std.ac*)i, _Refs);
    }
    /// <summary>
    /// The codecvt facet of _Loc, made once through sx when the locale holds none.
    /// </summary>
    public static unsafe std.aj* UseCodecvtFacet(std.locale* _Loc)
    {
        return (std.aj*)UseFacet(_Loc, ref codecvtId, ref codecvtFacet, &sx);
    }
    /// <summary>
    /// std::use_facet: numbers the facet's id on first use, asks LocaleGetFacet for the locale's
    /// own facet, and else hands out the one made by getcat, counting a reference on it when it is
    /// new. A getcat that fails throws std::bad_cast.
    /// </summary>
    static unsafe std.locale.facet* UseFacet(std.locale* _Loc, ref uint id, ref std.locale.facet* saved, delegate*<std.locale.facet**, uint> getcat)
    {
        std._Lockit lockit;
        LockitCtor(&lockit, 0);
        if (id == 0u)
        {
            id = ++facetIdCount;
        }
        std.locale.facet* facet = LocaleGetFacet(_Loc, id);
        if (facet == null)
        {
            std.locale.facet* made = saved;
            if (made == null)
            {
                if (getcat(&made) == uint.MaxValue)
                {
                    bad_cast error;
                    sbyte* message = stackalloc sbyte[] { 98, 97, 100, 32, 99, 97, 115, 116, 0 };
                    BadCastCtor(&error, message);
                    _CxxThrowException((void*)&error, null);
                }
                saved = made;
                FacetIncref((int)made);
            }
            facet = made;
        }
        LockitDtor(&lockit);
        return facet;
    }
    /// <summary>
    /// Filebuf _Initcvt: a facet that never converts leaves 60 at null; any other is kept there
    /// and the buffer pointers are reset through StreambufInit.
    /// </summary>
    public static unsafe void FilebufInitcvt(std.ah* i, std.aj* _Newpcvt)
    {
        if (kz((std.codecvt_base*)_Newpcvt))
        {
            *(int*)((Byte*)i + 60) = 0;
        }
        else
        {
            *(int*)((Byte*)i + 60) = (int)_Newpcvt;
            StreambufInit((std.ag*)i);
        }
    }
    /// <summary>
    /// Destroys an ifstream given its basic_ios sub-object: the file buffer 92 bytes before it is
    /// closed through pt when it opened its file (84), and its mutex goes through MutexDtor.
    /// OfstreamDtor does the same for an ofstream, whose buffer lies as far before its basic_ios.
    /// </summary>
    public static unsafe void IfstreamDtor(std.v* i)
    {
        std.ah* buffer = (std.ah*)((Byte*)i - 92);
        if (*(byte*)((Byte*)buffer + 84) != 0)
        {
            pt(buffer);
        }
        MutexDtor((std._Mutex*)((Byte*)buffer + 4));
    }
    public static unsafe void OfstreamDtor(std.w* i)
    {
        IfstreamDtor((std.v*)i);
    }
    /// <summary>
    /// Destroys a basic_ios through the ios_base destructor IosBaseDtor.
    /// </summary>
    public static unsafe void IosDtor(std.ad* i)
    {
        IosBaseDtor((std.ios_base*)i);
    }
}

/*
 * Holds a Win32 and Direct3D 9 game shell and the low-level helpers it runs on, all as static
 * members of one partial class that read and write native objects at fixed byte offsets. Main
 * registers a window class, creates the window, a Direct3D device and a sprite, and stores them in
 * static fields that the getter methods return. It then runs a message loop that measures frame
 * time on each idle turn. Smaller helpers handle keyframe timing, key states, colour packing,
 * billboards and COM release, while the string, stream, locale and facet members rebuild
 * standard-library behaviour over raw memory and call the C++ runtime for the rest. The helpers do
 * not check the object pointers they receive, so callers must pass valid, correctly laid-out
 * storage.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module
{
    /// <summary>
    /// ThisCall passes the first pointer argument as the object the C++ member function works on,
    /// so each ThisCall import here takes its target object first.
    /// </summary>
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void LockitDtor(std._Lockit* lockit);

    /// <summary>
    /// Constructs in caller-provided storage; LockitDtor must later run on the same address.
    /// </summary>
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static std._Lockit* LockitCtor(std._Lockit* lockit, int kind);

    /// <summary>
    /// Maklocstr allocates through NewArray, and CtypeTidy, NumpunctTidy and PackMemLoad release
    /// through this DeleteArray.
    /// </summary>
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void DeleteArray(void* ptr);

    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void IosBaseDtor(std.ios_base* ios);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXMATRIX* D3DXMatrixMultiply(D3DXMATRIX* pOut, D3DXMATRIX* pM1, D3DXMATRIX* pM2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXMATRIX* D3DXMatrixRotationYawPitchRoll(D3DXMATRIX* pOut, float yaw, float pitch, float roll);

    /// <summary>
    /// LoadXFileCtor calls this with three zeros, which yields the identity matrix.
    /// </summary>
    [DllImport("d3dx9_43.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXMATRIX* D3DXMatrixTranslation(D3DXMATRIX* pOut, float x, float y, float z);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXMATRIX* D3DXMatrixRotationQuaternion(D3DXMATRIX* pOut, D3DXQUATERNION* pQ);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXMATRIX* D3DXMatrixScaling(D3DXMATRIX* pOut, float sx, float sy, float sz);

    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* NewArray(uint size);

    /// <summary>
    /// IosSetstate, IosClear and IosInit all route state changes through this call, after adding
    /// bit 4 themselves when no stream buffer is attached.
    /// </summary>
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void IosBaseClear(std.ios_base* ios, int state, bool reraise);

    /// <summary>
    /// StreambufLock and StreambufUnlock wrap this pair around the mutex at offset 4 of a stream
    /// buffer.
    /// </summary>
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void MutexLock(std._Mutex* mutex);

    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void MutexUnlock(std._Mutex* mutex);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void LocinfoDtor(std._Locinfo* info);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static std._Locinfo* LocinfoCtor(std._Locinfo* info, sbyte* name);

    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void MutexDtor(std._Mutex* mutex);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void FacetDtor(std.locale.facet* facet);

    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static bad_cast* BadCastCtor(bad_cast* ex, sbyte* message);

    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static std.locale.facet* LocaleGetFacet(std.locale* locale, uint id);

    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void StringXlen(std._String_base* str);

    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static std.locale* LocaleCtor(std.locale* locale);

    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static std._Mutex* MutexCtor(std._Mutex* mutex);

    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void StringXran(std._String_base* str);

    /// <summary>
    /// IosInit calls this only for streams it is told are standard ones.
    /// </summary>
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void IosBaseAddstd(std.ios_base* ios);

    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void IosBaseInit(std.ios_base* ios);

    [DllImport("msvcp90.dll", EntryPoint = "_Fiopen", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static _iobuf* Fiopen(sbyte* fileName, int mode, int protection);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static int ShowCursor(int show);

    /// <summary>
    /// Main creates the Direct3D object here and releases it last through ComRelease.
    /// </summary>
    [DllImport("d3d9.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static IDirect3D9* Direct3DCreate9(uint sdkVersion);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXMATRIX* D3DXMatrixPerspectiveFovLH(D3DXMATRIX* pOut, float fovy, float aspect, float zn, float zf);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXMATRIX* D3DXMatrixLookAtLH(D3DXMATRIX* pOut, D3DXVECTOR3* pEye, D3DXVECTOR3* pAt, D3DXVECTOR3* pUp);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXVECTOR3* D3DXVec3Project(D3DXVECTOR3* pOut, D3DXVECTOR3* pV, _D3DVIEWPORT9* pViewport, D3DXMATRIX* pProjection, D3DXMATRIX* pView, D3DXMATRIX* pWorld);

    [DllImport("d3dx9_43.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXQUATERNION* D3DXQuaternionRotationMatrix(D3DXQUATERNION* pOut, D3DXMATRIX* pM);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int MultiByteToWideChar(uint codePage, uint flags, sbyte* multiByteStr, int multiByteCount, ushort* wideCharStr, int wideCharCount);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void _splitpath(sbyte* path, sbyte* drive, sbyte* dir, sbyte* fname, sbyte* ext);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int CoCreateInstance(_GUID* clsid, IUnknown* outer, uint context, _GUID* iid, void** ppv);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int CoInitialize(void* reserved);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void CoUninitialize();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static sbyte* strstr(sbyte* str, sbyte* search);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXQUATERNION* D3DXQuaternionRotationYawPitchRoll(D3DXQUATERNION* pOut, float yaw, float pitch, float roll);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXQUATERNION* D3DXQuaternionMultiply(D3DXQUATERNION* pOut, D3DXQUATERNION* pQ1, D3DXQUATERNION* pQ2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static int rand();

    /// <summary>
    /// Millisecond counter that Main reads on each idle turn to compute g_FrameTime.
    /// </summary>
    [DllImport("winmm.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static uint timeGetTime();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXQUATERNION* D3DXQuaternionSlerp(D3DXQUATERNION* pOut, D3DXQUATERNION* pQ1, D3DXQUATERNION* pQ2, float t);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int D3DXSphereBoundProbe(D3DXVECTOR3* pCenter, float radius, D3DXVECTOR3* pRayPosition, D3DXVECTOR3* pRayDirection);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void ThrowBadAlloc();

    [DllImport("d3dx9_43.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int D3DXCreateSprite(IDirect3DDevice9* device, ID3DXSprite** ppSprite);

    [DllImport("d3dx9_43.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int D3DXCreateTextureFromFileA(IDirect3DDevice9* device, sbyte* srcFile, IDirect3DTexture9** ppTexture);

    [DllImport("d3dx9_43.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int D3DXLoadMeshFromXA(sbyte* fileName, uint options, IDirect3DDevice9* device, ID3DXBuffer** ppAdjacency, ID3DXBuffer** ppMaterials, ID3DXBuffer** ppEffectInstances, uint* pNumMaterials, ID3DXMesh** ppMesh);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int D3DXLoadMeshFromXInMemory(void* memory, uint sizeOfMemory, uint options, IDirect3DDevice9* device, ID3DXBuffer** ppAdjacency, ID3DXBuffer** ppMaterials, ID3DXBuffer** ppEffectInstances, uint* pNumMaterials, ID3DXMesh** ppMesh);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int D3DXCreateTextureFromFileExA(IDirect3DDevice9* device, sbyte* srcFile, uint width, uint height, uint mipLevels, uint usage, int format, int pool, uint filter, uint mipFilter, uint colorKey, _D3DXIMAGE_INFO* pSrcInfo, tagPALETTEENTRY* pPalette, IDirect3DTexture9** ppTexture);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int D3DXCreateTextureFromFileInMemoryEx(IDirect3DDevice9* device, void* srcData, uint srcDataSize, uint width, uint height, uint mipLevels, uint usage, int format, int pool, uint filter, uint mipFilter, uint colorKey, _D3DXIMAGE_INFO* pSrcInfo, tagPALETTEENTRY* pPalette, IDirect3DTexture9** ppTexture);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static D3DXMATRIX* D3DXMatrixTransformation2D(D3DXMATRIX* pOut, D3DXVECTOR2* pScalingCenter, float fScalingRotation, D3DXVECTOR2* pScaling, D3DXVECTOR2* pRotationCenter, float fRotation, D3DXVECTOR2* pTranslation);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public extern static bool UncaughtException();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int ValidateRect(HWND__* hWnd, tagRECT* rect);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int SetWindowPos(HWND__* hWnd, HWND__* insertAfter, int x, int y, int cx, int cy, uint flags);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int GetClientRect(HWND__* hWnd, tagRECT* rect);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int GetWindowRect(HWND__* hWnd, tagRECT* rect);

    [DllImport("user32.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static HWND__* CreateWindowExA(uint exStyle, sbyte* className, sbyte* windowName, uint style, int x, int y, int width, int height, HWND__* parent, HMENU__* menu, HINSTANCE__* instance, void* param);

    /// <summary>
    /// WndProc uses this to post a close request back to its own window.
    /// </summary>
    [DllImport("user32.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int PostMessageA(HWND__* hWnd, uint msg, uint wParam, int lParam);

    [DllImport("user32.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int DefWindowProcA(HWND__* hWnd, uint msg, uint wParam, int lParam);

    [DllImport("kernel32.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void Sleep(uint milliseconds);

    /// <summary>
    /// Main passes 1 as removeMessage, so each message it peeks is also taken off the queue.
    /// </summary>
    [DllImport("user32.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int PeekMessageA(tagMSG* msg, HWND__* hWnd, uint filterMin, uint filterMax, uint removeMessage);

    /// <summary>
    /// Main sets a 1 ms period before its loop so timing and Sleep(1) are fine-grained.
    /// </summary>
    [DllImport("winmm.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static uint timeBeginPeriod(uint period);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void srand(uint seed);

    /// <summary>
    /// Main fills the class structure through an int view before passing it here.
    /// </summary>
    [DllImport("user32.dll")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static ushort RegisterClassExA(tagWNDCLASSEXA* wndClass);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static int strcmp(sbyte* str1, sbyte* str2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* GetStockObject(int index);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* LoadImageA(HINSTANCE__* instance, sbyte* name, uint type, int cx, int cy, uint load);

    /// <summary>
    /// Layout used by every AnimationLinear helper: key count at 0, key array pointer at 4, value
    /// array pointer at 8, loop flag at 12, start time at 16 and duration at 20. All start at zero
    /// except the loop flag, which starts at 1.
    /// </summary>
    public static unsafe AnimationLinear* AnimationLinearCtor(AnimationLinear* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        *(int*)((byte*)self + 12) = 1;
        *(int*)((byte*)self + 16) = 0;
        *(int*)((byte*)self + 20) = 0;
        return self;
    }

    public static unsafe void AnimationLinearDtor(AnimationLinear* self)
    {
        // Both arrays come from @new in AnimationLinearCreate and go back through delete; the null
        // checks skip arrays a fresh object never allocated.
        void* keys = *(void**)((byte*)self + 4);
        if (keys != null)
        {
            delete(keys);
        }
        void* values = *(void**)((byte*)self + 8);
        if (values != null)
        {
            delete(values);
        }
    }

    /// <summary>
    /// Sets the key count first, then drops any previous arrays and allocates two new ones of
    /// numKey four-byte slots each; numKey 6 gives 24 bytes per array. Calling it again replaces
    /// both arrays, and their earlier contents are gone.
    /// </summary>
    public static unsafe void AnimationLinearCreate(AnimationLinear* self, int numKey)
    {
        *(int*)self = numKey;
        void* keys = *(void**)((byte*)self + 4);
        if (keys != null)
        {
            delete(keys);
        }
        void* values = *(void**)((byte*)self + 8);
        if (values != null)
        {
            delete(values);
        }
        *(void**)((byte*)self + 4) = @new((uint)(*(int*)self << 2));
        *(void**)((byte*)self + 8) = @new((uint)(*(int*)self << 2));
    }

    /// <summary>
    /// Same time units as the time argument of AnimationLinearGetRate; 0 makes GetRate return 1 for
    /// every time.
    /// </summary>
    public static unsafe void AnimationLinearSetDuration(AnimationLinear* self, uint duration)
    {
        *(uint*)((byte*)self + 20) = duration;
    }

    public static unsafe void AnimationLinearSetLoop(AnimationLinear* self, uint isLoop)
    {
        *(uint*)((byte*)self + 12) = isLoop;
    }

    /// <summary>
    /// The time from which AnimationLinearGetRate measures each cycle.
    /// </summary>
    public static unsafe void AnimationLinearSetStart(AnimationLinear* self, uint start)
    {
        *(uint*)((byte*)self + 16) = start;
    }

    /// <summary>
    /// Maps a time to a position between 0 and 1 inside a repeating cycle of length duration
    /// anchored at start.
    /// </summary>
    public static unsafe float AnimationLinearGetRate(AnimationLinear* self, uint time)
    {
        float rate;
        uint duration = *(uint*)((byte*)self + 20);
        // A zero duration would divide by zero, so it is treated as finished with rate 1.
        if (duration == 0u)
        {
            rate = 1f;
        }
        else
        {
            uint start = *(uint*)((byte*)self + 16);
            // Testing time > start first keeps the unsigned subtraction from wrapping. Start 1000,
            // duration 500, time 1750 gives 750 % 500 = 250, so a rate of 0.5.
            if (time > start)
            {
                rate = (float)((time - start) % duration) / (float)duration;
                rate = rate - (int)rate;
            }
            else
            {
                // At or before the start the cycle runs backwards from 1: start 1000, duration
                // 500, time 900 gives 100 / 500 = 0.2, so 0.8; time equal to start gives 0, so
                // exactly 1.
                rate = (float)((start - time) % duration) / (float)duration;
                rate = 1f - (rate - (int)rate);
            }
        }
        return rate;
    }

    /// <summary>
    /// Leaves the sixteen floats as they were, so callers must fill the matrix, for example with
    /// D3DXMatrixIdentity, before reading it.
    /// </summary>
    public static unsafe D3DXMATRIX* MatrixCtor(D3DXMATRIX* self)
    {
        return self;
    }

    /// <summary>
    /// Copies the 16-bit value bit for bit, with no conversion through float.
    /// </summary>
    public static unsafe D3DXFLOAT16* Float16Copy(D3DXFLOAT16* self, D3DXFLOAT16* other)
    {
        *(ushort*)self = *(ushort*)other;
        return self;
    }

    public static unsafe D3DXVECTOR3* Vector3Ctor(D3DXVECTOR3* self, float x, float y, float z)
    {
        *(float*)self = x;
        *(float*)((byte*)self + 4) = y;
        *(float*)((byte*)self + 8) = z;
        return self;
    }

    public static unsafe void CharAssign(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    public static unsafe sbyte* CharMove(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        return (sbyte*)memmove(_First1, _First2, _Count);
    }

    /// <summary>
    /// Narrows by keeping only the low byte of the int.
    /// </summary>
    public static unsafe sbyte ToCharType(int* _Meta)
    {
        return (sbyte)(*_Meta);
    }

    /// <summary>
    /// Casting through byte maps characters above 127 to 128 to 255 instead of negative values, so
    /// no real character collides with the -1 that Eof returns.
    /// </summary>
    public static unsafe int ToIntType(sbyte* _Ch)
    {
        return (byte)(*_Ch);
    }

    public static unsafe bool IntTypeEqual(int* _Left, int* _Right)
    {
        return *_Left == *_Right;
    }

    public static int Eof()
    {
        return -1;
    }

    public static unsafe std.c* EmptyCopy(std.c* self, std.c* other)
    {
        return self;
    }

    /// <summary>
    /// Takes over the value at offset 0 from _Right and zeroes the source, so only one object holds
    /// it afterwards; TimevecAssign does the same.
    /// </summary>
    public static unsafe std._Timevec* TimevecCtor(std._Timevec* self, std._Timevec* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)_Right = 0;
        return self;
    }

    public static unsafe std._Timevec* TimevecAssign(std._Timevec* self, std._Timevec* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)_Right = 0;
        return self;
    }

    public static unsafe std.locale.id* LocaleIdCtor(std.locale.id* self, uint _Val)
    {
        *(uint*)self = _Val;
        return self;
    }

    /// <summary>
    /// Shares the implementation pointer with _Right instead of building a new one, then passes it
    /// to FacetIncref.
    /// </summary>
    public static unsafe std.locale* LocaleCtor(std.locale* self, std.locale* _Right)
    {
        int impl = *(int*)_Right;
        *(int*)self = impl;
        FacetIncref(impl);
        return self;
    }

    /// <summary>
    /// Together with CodecvtIn and CodecvtOut returning 3, these three answers describe a
    /// pass-through conversion of one byte per character.
    /// </summary>
    public static unsafe bool CodecvtAlwaysNoconv(std.codecvt_base* self)
    {
        return true;
    }

    public static unsafe int CodecvtMaxLength(std.codecvt_base* self)
    {
        return 1;
    }

    public static unsafe int CodecvtEncoding(std.codecvt_base* self)
    {
        return 1;
    }

    /// <summary>
    /// Creates the object only when the caller gives a slot that is still null, and returns 2
    /// whether or not it created one.
    /// </summary>
    public static unsafe uint CtypeGetcat(std.locale.facet** _Ppf)
    {
        if (_Ppf != null && *_Ppf == null)
        {
            // The 24 bytes are allocated raw and then constructed in place by CtypeCtor; if @new
            // returns null, construction is skipped and the slot receives null.
            std.i* memory = (std.i*)@new(24u);
            // The flag stays false only if CtypeCtor throws; the finally block then frees the raw
            // memory, so a failed construction does not keep its allocation.
            bool constructed = false;
            std.i* facet = null;
            try
            {
                if (memory != null)
                {
                    facet = (std.i*)CtypeCtor((std.o*)memory, 0, false, 0u);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(memory);
                }
            }
            *_Ppf = (std.locale.facet*)facet;
        }
        return 2u;
    }

    /// <summary>
    /// The sign of the int at offset 20 records how the table at offset 16 was allocated: positive
    /// frees it with free, negative with DeleteArray, and zero frees nothing.
    /// </summary>
    public static unsafe void CtypeTidy(std.i* self)
    {
        int del = *(int*)((byte*)self + 20);
        if (0 < del)
        {
            free(*(void**)((byte*)self + 16));
        }
        else if (del < 0)
        {
            DeleteArray(*(void**)((byte*)self + 16));
        }
    }

    /// <summary>
    /// The conversion data at offset 8 serves as the table for _Tolower.
    /// </summary>
    public static unsafe sbyte CtypeToLower(std.i* self, sbyte _Ch)
    {
        return (sbyte)_Tolower((byte)_Ch, (_Ctypevec*)((byte*)self + 8));
    }

    /// <summary>
    /// Converts the range in place and returns _Last, because the loop stops only when _First
    /// reaches it; an empty range changes nothing.
    /// </summary>
    public static unsafe sbyte* CtypeToLower(std.i* self, sbyte* _First, sbyte* _Last)
    {
        _Ctypevec* ctype = (_Ctypevec*)((byte*)self + 8);
        while (_First != _Last)
        {
            *_First = (sbyte)_Tolower((byte)(*_First), ctype);
            _First++;
        }
        return _First;
    }

    /// <summary>
    /// Same as CtypeToLower but through _Toupper, for one character or for a range converted in
    /// place.
    /// </summary>
    public static unsafe sbyte CtypeToUpper(std.i* self, sbyte _Ch)
    {
        return (sbyte)_Toupper((byte)_Ch, (_Ctypevec*)((byte*)self + 8));
    }

    public static unsafe sbyte* CtypeToUpper(std.i* self, sbyte* _First, sbyte* _Last)
    {
        _Ctypevec* ctype = (_Ctypevec*)((byte*)self + 8);
        while (_First != _Last)
        {
            *_First = (sbyte)_Toupper((byte)(*_First), ctype);
            _First++;
        }
        return _First;
    }

    /// <summary>
    /// Identity mappings for single-byte text; CtypeNarrow never uses its default character.
    /// </summary>
    public static unsafe sbyte CtypeWiden(std.i* self, sbyte _Byte)
    {
        return _Byte;
    }

    public static unsafe sbyte CtypeNarrow(std.i* self, sbyte _Ch, sbyte _Dflt)
    {
        return _Ch;
    }

    /// <summary>
    /// Stream state is the int at offset 8. Masking with 6 tests bits 2 and 4 and ignores bit 1,
    /// which IstreamGet sets at end of input, so reaching the end alone is not a failure here.
    /// </summary>
    public static unsafe bool IosFail(std.ios_base* self)
    {
        return (*(int*)((byte*)self + 8) & 6) != 0;
    }

    public static unsafe int IosRdstate(std.ios_base* self)
    {
        return *(int*)((byte*)self + 8);
    }

    /// <summary>
    /// Good requires every state bit to be clear, including the end-of-input bit.
    /// </summary>
    public static unsafe bool IosGood(std.ios_base* self)
    {
        return *(int*)((byte*)self + 8) == 0;
    }

    /// <summary>
    /// Same test as IosFail.
    /// </summary>
    public static unsafe bool IosNot(std.ios_base* self)
    {
        return (*(int*)((byte*)self + 8) & 6) != 0;
    }

    public static unsafe int IosFlags(std.ios_base* self)
    {
        return *(int*)((byte*)self + 16);
    }

    /// <summary>
    /// Reads exactly eight hexadecimal characters, most significant first, with no terminator
    /// check, and returns their value. It walks from the last character to the first and multiplies
    /// the place value by 16 before every step except the first.
    /// </summary>
    public static unsafe uint myatoi8b(sbyte* @in)
    {
        uint digit = 1u;
        uint result = 0u;
        int index = 7;
        do
        {
            if (index != 7)
            {
                digit = digit * 16u;
            }
            sbyte ch = @in[index];
            // Digits 0 to 9 subtract 48, and every other character subtracts 55, which maps A to
            // 10 and F to 15; "0000001F" gives 15 + 1 * 16 = 31. Characters outside these ranges
            // are not checked.
            if (ch >= 48 && ch <= 57)
            {
                result = (uint)(ch - 48) * digit + result;
            }
            else
            {
                result = (uint)(ch - 55) * digit + result;
            }
            index = index - 1;
        } while (index >= 0);
        return result;
    }

    /// <summary>
    /// Layout: an int at offset 0 and three array pointers at 4, 8 and 12, all zeroed so release
    /// and destruction can skip arrays that were never allocated.
    /// </summary>
    public static unsafe PackMemLoad* PackMemLoadCtor(PackMemLoad* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        *(int*)((byte*)self + 12) = 0;
        return self;
    }

    /// <summary>
    /// Frees each array with DeleteArray, then zeroes all four fields, so the object can be
    /// released again or reloaded without a second free.
    /// </summary>
    public static unsafe void PackMemLoadRelease(PackMemLoad* self)
    {
        void* first = *(void**)((byte*)self + 4);
        if (first != null)
        {
            DeleteArray(first);
        }
        void* second = *(void**)((byte*)self + 8);
        if (second != null)
        {
            DeleteArray(second);
        }
        void* third = *(void**)((byte*)self + 12);
        if (third != null)
        {
            DeleteArray(third);
        }
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        *(int*)((byte*)self + 12) = 0;
    }

    /// <summary>
    /// Tears down the part of the object that starts 100 bytes in, calling IfstreamDtor and then
    /// IosDtor on that same address.
    /// </summary>
    public static unsafe void StreamTVbaseDtor(std.t* self)
    {
        std.t* stream = (std.t*)((byte*)self + 100);
        IfstreamDtor((std.v*)stream);
        IosDtor((std.ad*)stream);
    }

    /// <summary>
    /// Frees the same three arrays as PackMemLoadRelease but leaves the fields as they are.
    /// </summary>
    public static unsafe void PackMemLoadDtor(PackMemLoad* self)
    {
        void* first = *(void**)((byte*)self + 4);
        if (first != null)
        {
            DeleteArray(first);
        }
        void* second = *(void**)((byte*)self + 8);
        if (second != null)
        {
            DeleteArray(second);
        }
        void* third = *(void**)((byte*)self + 12);
        if (third != null)
        {
            DeleteArray(third);
        }
    }

    /// <summary>
    /// String layout used throughout: text starts at offset 4, length is at 20 and capacity at 24.
    /// Capacity 15 or less means the text sits in the 16 bytes at offset 4; 16 or more means offset
    /// 4 holds a heap pointer. The empty inline state is set first so StringAssign sees a valid
    /// string, then _Right is assigned from position 0 with count uint.MaxValue.
    /// </summary>
    public static unsafe std.d* StringCtor(std.d* self, std.d* _Right)
    {
        *(int*)((byte*)self + 24) = 15;
        *(int*)((byte*)self + 20) = 0;
        *(sbyte*)((byte*)self + 4) = 0;
        StringAssign((std.j*)self, (std.j*)_Right, 0u, uint.MaxValue);
        return self;
    }

    /// <summary>
    /// Frees the heap buffer only when capacity is 16 or more, then restores the empty inline
    /// state, so running it twice frees nothing twice.
    /// </summary>
    public static unsafe void StringDtor(std.d* self)
    {
        if (16u <= *(uint*)((byte*)self + 24))
        {
            delete(*(void**)((byte*)self + 4));
        }
        *(int*)((byte*)self + 24) = 15;
        *(int*)((byte*)self + 20) = 0;
        *(sbyte*)((byte*)self + 4) = 0;
    }

    public static unsafe uint StringSize(std.d* self)
    {
        return *(uint*)((byte*)self + 20);
    }

    /// <summary>
    /// ORs _State into the current state instead of replacing it, and a zero _State returns without
    /// any call. Bit 4 is added whenever the stream buffer pointer at offset 40 is null.
    /// </summary>
    public static unsafe void IosSetstate(std.af* self, int _State, bool _Except)
    {
        if (_State != 0)
        {
            int state = *(int*)((byte*)self + 8) | _State;
            if (*(void**)((byte*)self + 40) == null)
            {
                state = state | 4;
            }
            IosBaseClear((std.ios_base*)self, state, _Except);
        }
    }

    public static unsafe std.ag* IosRdbuf(std.af* self)
    {
        return *(std.ag**)((byte*)self + 40);
    }

    /// <summary>
    /// Writes _Ch only when a character was read, so at end of input the caller's variable keeps
    /// its old value.
    /// </summary>
    public static unsafe std.o* IstreamGet(std.o* self, sbyte* _Ch)
    {
        int meta = IstreamGet(self);
        if (-1 != meta)
        {
            *_Ch = (sbyte)meta;
        }
        return self;
    }

    /// <summary>
    /// The byte at offset 4 holds the sentry's ready flag.
    /// </summary>
    public static unsafe bool IstreamSentryOk(std.o.sentry* self)
    {
        return *((byte*)self + 4) != 0;
    }

    /// <summary>
    /// Advances past the current character and then peeks at the next; if the advance hits end of
    /// input, it returns -1 without peeking.
    /// </summary>
    public static unsafe int StreambufSnextc(std.ag* self)
    {
        int result;
        if (-1 == StreambufSbumpc(self))
        {
            result = -1;
        }
        else
        {
            result = StreambufSgetc(self);
        }
        return result;
    }

    /// <summary>
    /// Base-class defaults: overflow, pbackfail and underflow return -1, the same value Eof
    /// returns, and showmanyc reports 0 characters available.
    /// </summary>
    public static unsafe int StreambufOverflow(std.ag* self, int _Meta)
    {
        return -1;
    }

    public static unsafe int StreambufPbackfail(std.ag* self, int _Meta)
    {
        return -1;
    }

    public static unsafe int StreambufShowmanyc(std.ag* self)
    {
        return 0;
    }

    public static unsafe int StreambufUnderflow(std.ag* self)
    {
        return -1;
    }

    /// <summary>
    /// Both seek defaults return a position holding _BADOFF with the zero file position and state,
    /// the value used for a failed seek.
    /// </summary>
    public static unsafe std.s* StreambufSeekoff(std.ag* self, std.s* result, int _Off, int _Way, int _Mode)
    {
        *(int*)result = _BADOFF;
        *(long*)((byte*)result + 8) = _Fpz;
        *(int*)((byte*)result + 16) = _Stz;
        return result;
    }

    public static unsafe std.s* StreambufSeekpos(std.ag* self, std.s* result, std.s _Pos, int _Mode)
    {
        *(int*)result = _BADOFF;
        *(long*)((byte*)result + 8) = _Fpz;
        *(int*)((byte*)result + 16) = _Stz;
        return result;
    }

    /// <summary>
    /// More defaults: setbuf ignores the buffer, sync returns 0, and imbue does nothing.
    /// </summary>
    public static unsafe std.ag* StreambufSetbuf(std.ag* self, sbyte* _Buffer, int _Count)
    {
        return self;
    }

    public static unsafe int StreambufSync(std.ag* self)
    {
        return 0;
    }

    public static unsafe void StreambufImbue(std.ag* self, std.locale* _Loc)
    {
    }

    /// <summary>
    /// Works only once a file is attached at offset 88. A null buffer with count 0 asks setvbuf for
    /// mode 4, which turns buffering off; anything else asks for mode 0, full buffering with the
    /// given buffer. Returns self on success and null when no file is attached or setvbuf fails.
    /// </summary>
    public static unsafe std.ag* FilebufSetbuf(std.ah* self, sbyte* _Buffer, int _Count)
    {
        _iobuf* file = *(_iobuf**)((byte*)self + 88);
        if (file != null)
        {
            int mode;
            if (_Buffer == null && _Count == 0)
            {
                mode = 4;
            }
            else
            {
                mode = 0;
            }
            if (setvbuf(file, _Buffer, mode, (uint)_Count) == 0)
            {
                return (std.ag*)self;
            }
        }
        return null;
    }

    /// <summary>
    /// Re-initialises the conversion state from the codecvt facet that UseCodecvtFacet finds in the
    /// new locale.
    /// </summary>
    public static unsafe void FilebufImbue(std.ah* self, std.locale* _Loc)
    {
        FilebufInitcvt(self, UseCodecvtFacet(_Loc));
    }

    /// <summary>
    /// Adds the 64-bit file position at offset 8, truncated to int, to the int offset at 0;
    /// position 100 with offset 5 gives 105.
    /// </summary>
    public static unsafe int FposToOffset(std.s* self)
    {
        return (int)(*(long*)((byte*)self + 8)) + *(int*)self;
    }

    /// <summary>
    /// Runs the string destructor body, then frees the object itself only when bit 1 of flags is
    /// set; with flags 0 the storage stays with its owner. AnimationLinearDelete, LoadXFileDelete
    /// and LoadTextureDelete follow the same pattern.
    /// </summary>
    public static unsafe void* StringDelete(std.d* self, uint flags)
    {
        if (16u <= *(uint*)((byte*)self + 24))
        {
            delete(*(void**)((byte*)self + 4));
        }
        *(int*)((byte*)self + 24) = 15;
        *(int*)((byte*)self + 20) = 0;
        *(sbyte*)((byte*)self + 4) = 0;
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Starts from the empty inline state, then fills the string with _Count copies of _Ch through
    /// StringAssign.
    /// </summary>
    public static unsafe std.d* StringCtor(std.d* self, uint _Count, sbyte _Ch)
    {
        *(int*)((byte*)self + 24) = 15;
        *(int*)((byte*)self + 20) = 0;
        *(sbyte*)((byte*)self + 4) = 0;
        StringAssign((std.j*)self, _Count, _Ch);
        return self;
    }

    /// <summary>
    /// Points the iterator at the buffer StringCStr would return, chosen by the same capacity test.
    /// </summary>
    public static unsafe std.d.iterator* StringBegin(std.d* self, std.d.iterator* result)
    {
        sbyte* ptr;
        if (16u <= *(uint*)((byte*)self + 24))
        {
            ptr = *(sbyte**)((byte*)self + 4);
        }
        else
        {
            ptr = (sbyte*)((byte*)self + 4);
        }
        *(sbyte**)result = ptr;
        return result;
    }

    /// <summary>
    /// Returns the inline address when capacity is 15 or less and the stored heap pointer
    /// otherwise; a string with capacity 31 returns the pointer read from offset 4. StringData
    /// makes the same choice.
    /// </summary>
    public static unsafe sbyte* StringCStr(std.d* self)
    {
        sbyte* ptr;
        if (16u <= *(uint*)((byte*)self + 24))
        {
            ptr = *(sbyte**)((byte*)self + 4);
        }
        else
        {
            ptr = (sbyte*)((byte*)self + 4);
        }
        return ptr;
    }

    public static unsafe std.ai* StringValCtor(std.ai* self, std.ac* _Al)
    {
        return self;
    }

    public static unsafe std.ac* AllocatorCtor(std.ac* self, std.ac* other)
    {
        return self;
    }

    /// <summary>
    /// Unlike IosSetstate, this replaces the whole state with _State and makes the call even when
    /// _State is 0, still adding bit 4 when no stream buffer is attached.
    /// </summary>
    public static unsafe void IosClear(std.af* self, int _State, bool _Except)
    {
        int state;
        if (*(void**)((byte*)self + 40) == null)
        {
            state = _State | 4;
        }
        else
        {
            state = _State;
        }
        IosBaseClear((std.ios_base*)self, state, _Except);
    }

    /// <summary>
    /// The mutex sits inside the stream buffer at offset 4; each StreambufLock needs a matching
    /// StreambufUnlock, as IstreamGet does.
    /// </summary>
    public static unsafe void StreambufLock(std.ag* self)
    {
        MutexLock((std._Mutex*)((byte*)self + 4));
    }

    /// <summary>
    /// Succeeds only if a file is attached, FilebufEndwrite returns true and fclose then returns 0;
    /// fclose runs only after FilebufEndwrite succeeds. On success it clears both flag bytes,
    /// resets the buffer pointers, detaches the file and resets the conversion state. On any
    /// failure it returns null and skips those resets.
    /// </summary>
    public static unsafe std.ah* FilebufClose(std.ah* self)
    {
        _iobuf* file = *(_iobuf**)((byte*)self + 88);
        if (file != null && FilebufEndwrite(self) && fclose(file) == 0)
        {
            *(sbyte*)((byte*)self + 84) = 0;
            *(sbyte*)((byte*)self + 76) = 0;
            StreambufInit((std.ag*)self);
            *(void**)((byte*)self + 88) = null;
            *(int*)((byte*)self + 80) = _Stinit;
            *(int*)((byte*)self + 64) = _Stinit;
            *(int*)((byte*)self + 60) = 0;
            return self;
        }
        return null;
    }

    /// <summary>
    /// Builds a position from a plain offset with the zero file position and state.
    /// </summary>
    public static unsafe std.s* FposCtor(std.s* self, int _Off)
    {
        *(int*)self = _Off;
        *(long*)((byte*)self + 8) = _Fpz;
        *(int*)((byte*)self + 16) = _Stz;
        return self;
    }

    /// <summary>
    /// Converts nothing: both mid pointers stay at the start of their ranges and 3 is returned, the
    /// same answer as CodecvtOut.
    /// </summary>
    public static unsafe int CodecvtIn(std.aj* self, int* _State, sbyte* _First1, sbyte* _Last1, sbyte** _Mid1, sbyte* _First2, sbyte* _Last2, sbyte** _Mid2)
    {
        *_Mid1 = _First1;
        *_Mid2 = _First2;
        return 3;
    }

    public static unsafe int CodecvtOut(std.aj* self, int* _State, sbyte* _First1, sbyte* _Last1, sbyte** _Mid1, sbyte* _First2, sbyte* _Last2, sbyte** _Mid2)
    {
        *_Mid1 = _First1;
        *_Mid2 = _First2;
        return 3;
    }

    public static unsafe int CodecvtUnshift(std.aj* self, int* _State, sbyte* _First2, sbyte* _Last2, sbyte** _Mid2)
    {
        return 3;
    }

    public static unsafe sbyte* StringIteratorGet(std.d.iterator* self)
    {
        return *(sbyte**)self;
    }

    public static unsafe std.d* StringCtor(std.d* self)
    {
        *(int*)((byte*)self + 24) = 15;
        *(int*)((byte*)self + 20) = 0;
        *(sbyte*)((byte*)self + 4) = 0;
        return self;
    }

    public static unsafe sbyte* StringData(std.d* self)
    {
        sbyte* ptr;
        if (16u <= *(uint*)((byte*)self + 24))
        {
            ptr = *(sbyte**)((byte*)self + 4);
        }
        else
        {
            ptr = (sbyte*)((byte*)self + 4);
        }
        return ptr;
    }

    public static unsafe std.ac* AllocatorCtor(std.ac* self)
    {
        return self;
    }

    public static unsafe void AllocatorDeallocate(std.ac* self, sbyte* _Ptr, uint _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Offset 44 holds the tied output stream, which IosInit sets to null.
    /// </summary>
    public static unsafe std.l* IosTie(std.af* self)
    {
        return *(std.l**)((byte*)self + 44);
    }

    /// <summary>
    /// IosBaseInit resets the base first; then the buffer and tie are stored and the fill character
    /// becomes a widened space. Only after that is the buffer checked, so a null buffer sets bit 4
    /// in the state. Standard streams register through IosBaseAddstd; other streams set the int at
    /// offset 4 to 0.
    /// </summary>
    public static unsafe void IosInit(std.af* self, std.ag* _Strbuf, bool _Isstd)
    {
        IosBaseInit((std.ios_base*)self);
        *(std.ag**)((byte*)self + 40) = _Strbuf;
        *(void**)((byte*)self + 44) = null;
        *(sbyte*)((byte*)self + 48) = IosWiden((std.ad*)self, 32);
        if (*(void**)((byte*)self + 40) == null)
        {
            int state = *(int*)((byte*)self + 8) | 4;
            IosBaseClear((std.ios_base*)self, state, false);
        }
        if (_Isstd)
        {
            IosBaseAddstd((std.ios_base*)self);
        }
        else
        {
            *(int*)((byte*)self + 4) = 0;
        }
    }

    public static unsafe void StreambufUnlock(std.ag* self)
    {
        MutexUnlock((std._Mutex*)((byte*)self + 4));
    }

    /// <summary>
    /// Sets the byte at offset 84 to whether _Which is 1 and clears the byte at 76 before resetting
    /// the buffer pointers.
    /// </summary>
    public static unsafe void FilebufInit(std.ah* self, _iobuf* _File, int _Which)
    {
        *(bool*)((byte*)self + 84) = _Which == 1;
        *(sbyte*)((byte*)self + 76) = 0;
        StreambufInit((std.ag*)self);
        // With a file attached, the get and put pointer slots point straight into the FILE record:
        // first at offset 8, next at offset 0 and count at offset 4, in the slot order
        // StreambufInitPointers uses. The stream buffer and the C runtime then share one set of
        // buffer pointers.
        if (_File != null)
        {
            sbyte** buffer = (sbyte**)((byte*)_File + 8);
            *(sbyte***)((byte*)self + 16) = buffer;
            *(sbyte***)((byte*)self + 20) = buffer;
            *(_iobuf**)((byte*)self + 32) = _File;
            *(_iobuf**)((byte*)self + 36) = _File;
            _iobuf* count = (_iobuf*)((byte*)_File + 4);
            *(_iobuf**)((byte*)self + 48) = count;
            *(_iobuf**)((byte*)self + 52) = count;
        }
        *(_iobuf**)((byte*)self + 88) = _File;
        *(int*)((byte*)self + 80) = _Stinit;
        *(int*)((byte*)self + 64) = _Stinit;
        *(int*)((byte*)self + 60) = 0;
    }

    public static unsafe sbyte* StringConstIteratorGet(std.d.const_iterator* self)
    {
        return *(sbyte**)self;
    }

    public static unsafe std.d.iterator* StringIteratorCtor(std.d.iterator* self, sbyte* _Ptr)
    {
        *(sbyte**)self = _Ptr;
        return self;
    }

    public static unsafe uint StringMaxSize(std.d* self)
    {
        return 4294967294u;
    }

    /// <summary>
    /// Stores pointers to the caller's pointer variables, not their values: first at 16 and 20,
    /// next at 32 and 36, count at 48 and 52, get before put. Those variables must stay valid while
    /// the buffer uses them.
    /// </summary>
    public static unsafe void StreambufInitPointers(std.ag* self, sbyte** _Gf, sbyte** _Gn, int* _Gc, sbyte** _Pf, sbyte** _Pn, int* _Pc)
    {
        *(sbyte***)((byte*)self + 16) = _Gf;
        *(sbyte***)((byte*)self + 20) = _Pf;
        *(sbyte***)((byte*)self + 32) = _Gn;
        *(sbyte***)((byte*)self + 36) = _Pn;
        *(int**)((byte*)self + 48) = _Gc;
        *(int**)((byte*)self + 52) = _Pc;
    }

    public static unsafe std.d.const_iterator* StringConstIteratorCtor(std.d.const_iterator* self, sbyte* _Ptr)
    {
        *(sbyte**)self = _Ptr;
        return self;
    }

    public static unsafe sbyte* AllocatorAllocate(std.ac* self, uint _Count)
    {
        return (sbyte*)@new(_Count);
    }

    public static unsafe uint AllocatorMaxSize(std.ac* self)
    {
        return uint.MaxValue;
    }

    public static unsafe sbyte* Allocate(uint _Count, sbyte* _Hint)
    {
        return (sbyte*)@new(_Count);
    }

    /// <summary>
    /// Same lazy creation as CtypeGetcat, with an 8-byte object built by CodecvtCtor.
    /// </summary>
    public static unsafe uint CodecvtGetcat(std.locale.facet** _Ppf)
    {
        if (_Ppf != null && *_Ppf == null)
        {
            std.aj* memory = (std.aj*)@new(8u);
            bool constructed = false;
            std.aj* facet = null;
            try
            {
                if (memory != null)
                {
                    facet = CodecvtCtor(memory, 0u);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(memory);
                }
            }
            *_Ppf = (std.locale.facet*)facet;
        }
        return 2u;
    }

    public static unsafe void CodecvtInit(std.aj* self, std._Locinfo* _Lobj)
    {
    }

    /// <summary>
    /// Writes every element: the twelve off-diagonal floats become 0 and indices 0, 5, 10 and 15
    /// become 1, so the matrix needs no prior initialisation.
    /// </summary>
    public static unsafe D3DXMATRIX* D3DXMatrixIdentity(D3DXMATRIX* pOut)
    {
        float* m = (float*)pOut;
        m[14] = 0f;
        m[13] = 0f;
        m[12] = 0f;
        m[11] = 0f;
        m[9] = 0f;
        m[8] = 0f;
        m[7] = 0f;
        m[6] = 0f;
        m[4] = 0f;
        m[3] = 0f;
        m[2] = 0f;
        m[1] = 0f;
        m[15] = 1f;
        m[10] = 1f;
        m[5] = 1f;
        m[0] = 1f;
        return pOut;
    }

    /// <summary>
    /// Returns the device stored by Main; it is null until Main has created one.
    /// </summary>
    public static unsafe IDirect3DDevice9* GetD3DDevice()
    {
        return g_pD3DDevice;
    }

    /// <summary>
    /// Steps a per-key state once per call. Mode 0 turns 0 into 1 and any non-zero state into 3;
    /// any other mode turns 1 or 3 into 2 and everything else into 0. Three calls with mode 0 and
    /// then two with mode 1 give 1, 3, 3, 2, 0, so states 1 and 2 each last exactly one call.
    /// </summary>
    public static unsafe void SetKeyState(int* state, int mode)
    {
        if (mode == 0)
        {
            *state = *state != 0 ? 3 : 1;
        }
        else if (*state == 1 || *state == 3)
        {
            *state = 2;
        }
        else
        {
            *state = 0;
        }
    }

    /// <summary>
    /// The first argument goes to Math.Atan2 as its y and the second as its x, so atan2f(1, 0)
    /// returns pi/2.
    /// </summary>
    public static float atan2f(float _X, float _Y)
    {
        return (float)Math.Atan2(_X, _Y);
    }

    public static float cosf(float _X)
    {
        return (float)Math.Cos(_X);
    }

    /// <summary>
    /// Leaves the three floats as they were; QuaternionCtor and the empty Vector2Ctor do the same.
    /// </summary>
    public static unsafe D3DXVECTOR3* Vector3Ctor(D3DXVECTOR3* self)
    {
        return self;
    }

    public static unsafe D3DXQUATERNION* QuaternionCtor(D3DXQUATERNION* self)
    {
        return self;
    }

    public static unsafe D3DXVECTOR2* Vector2Ctor(D3DXVECTOR2* self, float x, float y)
    {
        *(float*)self = x;
        *(float*)((byte*)self + 4) = y;
        return self;
    }

    public static unsafe D3DXVECTOR3* Vector3Ctor(D3DXVECTOR3* self, _D3DVECTOR* source)
    {
        *(float*)self = *(float*)source;
        *(float*)((byte*)self + 4) = *(float*)((byte*)source + 4);
        *(float*)((byte*)self + 8) = *(float*)((byte*)source + 8);
        return self;
    }

    public static unsafe D3DXCOLOR* ColorCtor(D3DXCOLOR* self, float r, float g, float b, float a)
    {
        *(float*)self = r;
        *(float*)((byte*)self + 4) = g;
        *(float*)((byte*)self + 8) = b;
        *(float*)((byte*)self + 12) = a;
        return self;
    }

    /// <summary>
    /// Clamps each channel to 0..1 and scales to 0..255, adding 0.5 before truncating so values
    /// round to nearest; 0.5 becomes 128.
    /// </summary>
    public static unsafe uint ColorToDword(D3DXCOLOR* self)
    {
        float* c = (float*)self;
        uint red, green, blue, alpha;
        if (c[0] >= 1f)
        {
            red = 255u;
        }
        else if (c[0] <= 0f)
        {
            red = 0u;
        }
        else
        {
            red = (uint)(c[0] * 255f + 0.5f);
        }
        if (c[1] >= 1f)
        {
            green = 255u;
        }
        else if (c[1] <= 0f)
        {
            green = 0u;
        }
        else
        {
            green = (uint)(c[1] * 255f + 0.5f);
        }
        if (c[2] >= 1f)
        {
            blue = 255u;
        }
        else if (c[2] <= 0f)
        {
            blue = 0u;
        }
        else
        {
            blue = (uint)(c[2] * 255f + 0.5f);
        }
        if (c[3] >= 1f)
        {
            alpha = 255u;
        }
        else if (c[3] <= 0f)
        {
            alpha = 0u;
        }
        else
        {
            alpha = (uint)(c[3] * 255f + 0.5f);
        }
        // Alpha goes into the top byte, then red, green and blue: r 0.5, g 0, b 1, a 1 packs to
        // 0xFF8000FF.
        return ((alpha << 8 | red) << 8 | green) << 8 | blue;
    }

    /// <summary>
    /// Squared length avoids a square root; (3, 4, 0) gives 25.
    /// </summary>
    public static unsafe float D3DXVec3LengthSq(D3DXVECTOR3* pV)
    {
        float z = *(float*)((byte*)pV + 8);
        float y = *(float*)((byte*)pV + 4);
        float x = *(float*)pV;
        return x * x + y * y + z * z;
    }

    /// <summary>
    /// pOut may be the same as either input, because each component is read before it is written.
    /// </summary>
    public static unsafe D3DXVECTOR3* D3DXVec3Subtract(D3DXVECTOR3* pOut, D3DXVECTOR3* pV1, D3DXVECTOR3* pV2)
    {
        *(float*)pOut = *(float*)pV1 - *(float*)pV2;
        *(float*)((byte*)pOut + 4) = *(float*)((byte*)pV1 + 4) - *(float*)((byte*)pV2 + 4);
        *(float*)((byte*)pOut + 8) = *(float*)((byte*)pV1 + 8) - *(float*)((byte*)pV2 + 8);
        return pOut;
    }

    public static unsafe IDirect3DTexture9* LoadTextureGetTexture(Load_Texture* self)
    {
        return *(IDirect3DTexture9**)self;
    }

    /// <summary>
    /// Reads slot keynum of the five ints at the start of the object; keynum must be 0 to 4,
    /// because the index is not checked.
    /// </summary>
    public static unsafe uint KeyloadGetKey(Keyload* self, int keynum)
    {
        return *(uint*)((byte*)self + keynum * 4);
    }

    /// <summary>
    /// Offset 20 follows the five key slots; KeyloadCtor starts it at -1.
    /// </summary>
    public static unsafe int KeyloadGetLastKey(Keyload* self)
    {
        return *(int*)((byte*)self + 20);
    }

    /// <summary>
    /// Only the Keyload at offset 24 is constructed; the other fields stay as allocated.
    /// </summary>
    public static unsafe PLAYER_DATE* PlayerDateCtor(PLAYER_DATE* self)
    {
        KeyloadCtor((Keyload*)((byte*)self + 24));
        return self;
    }

    /// <summary>
    /// Constructs the texture holder at offset 4, which FloorDateDtor later releases.
    /// </summary>
    public static unsafe FLOOR_DATE* FloorDateCtor(FLOOR_DATE* self)
    {
        LoadTextureCtor((Load_Texture*)((byte*)self + 4));
        return self;
    }

    public static unsafe void FloorDateDtor(FLOOR_DATE* self)
    {
        LoadTextureRelease((Load_Texture*)((byte*)self + 4));
    }

    /// <summary>
    /// Empty; Main calls it on every idle turn of the message loop.
    /// </summary>
    public static void EndGameDraw()
    {
    }

    public static unsafe void* AnimationLinearDelete(AnimationLinear* self, uint flags)
    {
        AnimationLinearDtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    public static unsafe void* LoadXFileDelete(Load_XFile* self, uint flags)
    {
        LoadXFileDtor(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    public static unsafe void* LoadTextureDelete(Load_Texture* self, uint flags)
    {
        LoadTextureRelease(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    public static unsafe D3DXVECTOR2* Vector2Ctor(D3DXVECTOR2* self)
    {
        return self;
    }

    public static unsafe int IosWidth(std.ios_base* self)
    {
        return *(int*)((byte*)self + 24);
    }

    /// <summary>
    /// Width lives at offset 24; the setter returns the value it replaces.
    /// </summary>
    public static unsafe int IosWidth(std.ios_base* self, int _Newwidth)
    {
        int oldWidth = *(int*)((byte*)self + 24);
        *(int*)((byte*)self + 24) = _Newwidth;
        return oldWidth;
    }

    public static unsafe ID3DXSprite* GetD3DXSprite()
    {
        return g_lpD3DXSprite;
    }

    /// <summary>
    /// Zeroes the COM pointer slots at 0, 4, 8 and 16 and the int at 12, the same fields
    /// LoadXFileRelease clears. It then sets the matrix at offset 20 to a zero translation, which
    /// is the identity.
    /// </summary>
    public static unsafe Load_XFile* LoadXFileCtor(Load_XFile* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        *(int*)((byte*)self + 12) = 0;
        *(int*)((byte*)self + 16) = 0;
        D3DXMatrixTranslation((D3DXMATRIX*)((byte*)self + 20), 0f, 0f, 0f);
        return self;
    }

    public static unsafe void LoadXFileDtor(Load_XFile* self)
    {
        LoadXFileRelease(self);
    }

    /// <summary>
    /// Stores in the quaternion at offset 68 the rotation SetBillBoardQua derives from vp; vp is
    /// passed by value, so the caller's matrix does not change.
    /// </summary>
    public static unsafe void BillBoardSettingSetBillBoard(BillBoard_Setting* self, D3DXMATRIX vp)
    {
        SetBillBoardQua((D3DXQUATERNION*)((byte*)self + 68), vp);
    }

    public static unsafe Load_Texture* LoadTextureCtor(Load_Texture* self)
    {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// Clears the five key slots and sets the int at offset 20 to -1.
    /// </summary>
    public static unsafe Keyload* KeyloadCtor(Keyload* self)
    {
        *(int*)((byte*)self + 20) = -1;
        for (int i = 0; i < 5; i++)
        {
            *(int*)((byte*)self + i * 4) = 0;
        }
        return self;
    }

    /// <summary>
    /// Same teardown as StreamTVbaseDtor, but for the part 96 bytes in, calling OfstreamDtor and
    /// then IosDtor.
    /// </summary>
    public static unsafe void StreamCaVbaseDtor(std.ca* self)
    {
        std.ca* stream = (std.ca*)((byte*)self + 96);
        OfstreamDtor((std.w*)stream);
        IosDtor((std.ad*)stream);
    }

    /// <summary>
    /// The fill character at offset 48 is the one IosInit sets to a widened space.
    /// </summary>
    public static unsafe sbyte IosFill(std.af* self)
    {
        return *(sbyte*)((byte*)self + 48);
    }

    public static unsafe bool OstreamSentryOk(std.l.sentry* self)
    {
        return *((byte*)self + 4) != 0;
    }

    /// <summary>
    /// Offset 0 is the failed flag, starting false; offset 4 holds the stream buffer.
    /// </summary>
    public static unsafe std.cb* OstreambufIteratorCtor(std.cb* self, std.ag* _Sb)
    {
        *(sbyte*)self = 0;
        *(std.ag**)((byte*)self + 4) = _Sb;
        return self;
    }

    public static unsafe bool OstreambufIteratorFailed(std.cb* self)
    {
        return *(byte*)self != 0;
    }

    /// <summary>
    /// Built from a null buffer, the iterator counts as already peeked and at end, so comparisons
    /// never read from it.
    /// </summary>
    public static unsafe std.cd* IstreambufIteratorCtor(std.cd* self, std.ag* _Sb)
    {
        *(std.ag**)self = _Sb;
        *(bool*)((byte*)self + 4) = _Sb == null;
        return self;
    }

    /// <summary>
    /// Builds a printf-style float format in _Fmt: '%', '+' if flag 32 is set, '#' if flag 16 is
    /// set, then '.*' so precision comes from an argument, then the optional _Spec modifier and a
    /// conversion letter. _Fmt needs room for up to eight bytes including the terminator.
    /// </summary>
    public static unsafe sbyte* NumPutFloatFormat(std.cc* self, sbyte* _Fmt, sbyte _Spec, int _Flags)
    {
        *_Fmt = (sbyte)'%';
        sbyte* ptr = _Fmt + 1;
        if ((_Flags & 32) != 0)
        {
            *ptr = (sbyte)'+';
            ptr++;
        }
        if ((_Flags & 16) != 0)
        {
            *ptr = (sbyte)'#';
            ptr++;
        }
        *ptr = (sbyte)'.';
        ptr++;
        *ptr = (sbyte)'*';
        ptr++;
        if (_Spec != 0)
        {
            *ptr = _Spec;
            ptr++;
        }
        // Bits 4096 and 8192 choose the style: only 8192 gives 'f', only 4096 gives 'e', and
        // neither or both give 'g'. Flags 8192 | 32 with no _Spec produce "%+.*f".
        int floatField = _Flags & 12288;
        sbyte conversion;
        if (floatField == 8192)
        {
            conversion = (sbyte)'f';
        }
        else if (floatField == 4096)
        {
            conversion = (sbyte)'e';
        }
        else
        {
            conversion = (sbyte)'g';
        }
        *ptr = conversion;
        *(ptr + 1) = 0;
        return _Fmt;
    }

    /// <summary>
    /// Builds an integer printf format: '%', '+' for flag 32, '#' for flag 8, then the first
    /// character of _Spec, except that 'L' becomes the 64-bit size prefix I64.
    /// </summary>
    public static unsafe sbyte* NumPutIntFormat(std.cc* self, sbyte* _Fmt, sbyte* _Spec, int _Flags)
    {
        *_Fmt = (sbyte)'%';
        sbyte* ptr = _Fmt + 1;
        if ((_Flags & 32) != 0)
        {
            *ptr = (sbyte)'+';
            ptr++;
        }
        if ((_Flags & 8) != 0)
        {
            *ptr = (sbyte)'#';
            ptr++;
        }
        sbyte first = *_Spec;
        if (first != (sbyte)'L')
        {
            *ptr = first;
            ptr++;
        }
        else
        {
            *ptr = (sbyte)'I';
            ptr++;
            *ptr = (sbyte)'6';
            ptr++;
            *ptr = (sbyte)'4';
            ptr++;
        }
        // Bits 512, 1024 and 2048 form the base field. Exactly 1024 gives octal 'o'; exactly 2048
        // gives hex; any other value keeps the second character of _Spec. For hex, 88 is 'X', and
        // OR-ing in 32 gives 'x' when flag bit 4 is clear. Flags 2048 with _Spec "ld" give "%lx";
        // flags 2052 give "%lX".
        int baseField = _Flags & 3584;
        sbyte conversion;
        if (baseField == 1024)
        {
            conversion = (sbyte)'o';
        }
        else if (baseField != 2048)
        {
            conversion = *(_Spec + 1);
        }
        else
        {
            conversion = (sbyte)(~(_Flags << 3) & 32 | 88);
        }
        *ptr = conversion;
        *(ptr + 1) = 0;
        return _Fmt;
    }

    /// <summary>
    /// Decimal point and thousands separator are single bytes at offsets 12 and 13.
    /// </summary>
    public static unsafe sbyte NumpunctDecimalPoint(std.cf* self)
    {
        return *(sbyte*)((byte*)self + 12);
    }

    public static unsafe sbyte NumpunctThousandsSep(std.cf* self)
    {
        return *(sbyte*)((byte*)self + 13);
    }

    /// <summary>
    /// Grouping, false name and true name are C strings at offsets 8, 16 and 20, copied into a
    /// string constructed in result.
    /// </summary>
    public static unsafe std.d* NumpunctGrouping(std.cf* self, std.d* result)
    {
        StringCtor(result, *(sbyte**)((byte*)self + 8));
        return result;
    }

    /// <summary>
    /// result is constructed here, so it must be raw storage and not a live string, or that
    /// string's existing buffer would be overwritten without being freed.
    /// </summary>
    public static unsafe std.d* NumpunctFalsename(std.cf* self, std.d* result)
    {
        sbyte* name = *(sbyte**)((byte*)self + 16);
        *(int*)((byte*)result + 24) = 15;
        *(int*)((byte*)result + 20) = 0;
        *(sbyte*)((byte*)result + 4) = 0;
        uint length = strlen(name);
        StringAssign((std.j*)result, name, length);
        return result;
    }

    public static unsafe std.d* NumpunctTruename(std.cf* self, std.d* result)
    {
        sbyte* name = *(sbyte**)((byte*)self + 20);
        *(int*)((byte*)result + 24) = 15;
        *(int*)((byte*)result + 20) = 0;
        *(sbyte*)((byte*)result + 4) = 0;
        uint length = strlen(name);
        StringAssign((std.j*)result, name, length);
        return result;
    }

    public static unsafe std.d* StringCtor(std.d* self, sbyte* _Ptr)
    {
        *(int*)((byte*)self + 24) = 15;
        *(int*)((byte*)self + 20) = 0;
        *(sbyte*)((byte*)self + 4) = 0;
        uint length = strlen(_Ptr);
        StringAssign((std.j*)self, _Ptr, length);
        return self;
    }

    /// <summary>
    /// Releases the three strings at offsets 8, 16 and 20 with DeleteArray.
    /// </summary>
    public static unsafe void NumpunctTidy(std.cf* self)
    {
        DeleteArray(*(void**)((byte*)self + 8));
        DeleteArray(*(void**)((byte*)self + 16));
        DeleteArray(*(void**)((byte*)self + 20));
    }

    /// <summary>
    /// Layout: buffer at 0, a peeked flag at 4 and the cached character at 5. Advancing clears the
    /// peeked flag so the next read fetches again. At end of input, or with no buffer, the buffer
    /// is dropped and the flag set, which makes the iterator compare equal to an end iterator.
    /// </summary>
    public static unsafe void IstreambufIteratorInc(std.cd* self)
    {
        std.ag* buffer = *(std.ag**)self;
        if (buffer != null && -1 != StreambufSbumpc(buffer))
        {
            *(sbyte*)((byte*)self + 4) = 0;
        }
        else
        {
            *(std.ag**)self = null;
            *(sbyte*)((byte*)self + 4) = 1;
        }
    }

    /// <summary>
    /// Caches the current character at offset 5 and always marks it peeked. At end of input the
    /// buffer becomes null and the previously cached byte is returned.
    /// </summary>
    public static unsafe sbyte IstreambufIteratorPeek(std.cd* self)
    {
        bool got = false;
        std.ag* buffer = *(std.ag**)self;
        if (buffer != null)
        {
            int meta = StreambufSgetc(buffer);
            if (-1 != meta)
            {
                *(sbyte*)((byte*)self + 5) = (sbyte)meta;
                got = true;
            }
        }
        if (!got)
        {
            *(std.ag**)self = null;
        }
        *(sbyte*)((byte*)self + 4) = 1;
        return *(sbyte*)((byte*)self + 5);
    }

    /// <summary>
    /// Same lazy creation as CtypeGetcat, with a 16-byte object and the return value 4;
    /// NumGetGetcat does the same through NumGetCtor.
    /// </summary>
    public static unsafe uint NumPutGetcat(std.locale.facet** _Ppf)
    {
        if (_Ppf != null && *_Ppf == null)
        {
            std.cc* memory = (std.cc*)@new(16u);
            bool constructed = false;
            std.cc* facet = null;
            try
            {
                if (memory != null)
                {
                    facet = (std.cc*)NumPutCtor((std.ac*)memory, 0u);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(memory);
                }
            }
            *_Ppf = (std.locale.facet*)facet;
        }
        return 4u;
    }

    public static unsafe uint NumGetGetcat(std.locale.facet** _Ppf)
    {
        if (_Ppf != null && *_Ppf == null)
        {
            std.ce* memory = (std.ce*)@new(16u);
            bool constructed = false;
            std.ce* facet = null;
            try
            {
                if (memory != null)
                {
                    facet = (std.ce*)NumGetCtor((std.af*)memory, 0u);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(memory);
                }
            }
            *_Ppf = (std.locale.facet*)facet;
        }
        return 4u;
    }

    /// <summary>
    /// Peeks each side first when needed, so end of input is found before comparing. Two iterators
    /// are equal when both or neither have reached the end, whatever their positions.
    /// </summary>
    public static unsafe bool IstreambufIteratorEqual(std.cd* self, std.cd* _Right)
    {
        if (*((byte*)self + 4) == 0)
        {
            IstreambufIteratorPeek(self);
        }
        if (*((byte*)_Right + 4) == 0)
        {
            IstreambufIteratorPeek(_Right);
        }
        return (*(void**)self == null) == (*(void**)_Right == null);
    }

    /// <summary>
    /// Copies _Ptr byte by byte, terminator included, into a new array from NewArray; _Type and
    /// _Cvt are not used. The caller owns the result and frees it with DeleteArray.
    /// </summary>
    public static unsafe sbyte* Maklocstr(sbyte* _Ptr, sbyte* _Type, _Cvtvec* _Cvt)
    {
        uint count = strlen(_Ptr) + 1u;
        sbyte* result = (sbyte*)NewArray(count);
        sbyte* dest = result;
        while (count > 0u)
        {
            *dest = *_Ptr;
            dest++;
            _Ptr++;
            count--;
        }
        return result;
    }

    /// <summary>
    /// Milliseconds between the last two idle turns of Main's loop, stored as a float.
    /// </summary>
    public static float GetSysFrmTime()
    {
        return g_FrameTime;
    }

    public static unsafe HWND__* Get_My_hWnd()
    {
        return g_hWnd;
    }

    public static int Get_My_Screenmode()
    {
        return g_Screenmode;
    }

    /// <summary>
    /// Handles two Windows messages and passes every other message to DefWindowProcA. WM_DESTROY
    /// (2) posts the quit message that ends Main's loop with exit code 0.
    /// </summary>
    public static unsafe int WndProc(HWND__* hWnd, uint msg, uint wp, int lp)
    {
        switch (msg)
        {
            case 2:
                PostQuitMessage(0);
                return 0;
            // On WM_KEYDOWN (256), Escape (27) posts WM_CLOSE (16) so the window closes through
            // the normal route; every key-down returns 0 without default processing.
            case 256:
                if (wp == 27u)
                {
                    PostMessageA(hWnd, 16u, 0u, 0);
                }
                return 0;
        }
        return DefWindowProcA(hWnd, msg, wp, lp);
    }

    /// <summary>
    /// Window, screen mode, device, sprite and frame time are set by Main and read through the Get
    /// functions.
    /// </summary>
    public static unsafe HWND__* g_hWnd;
    public static int g_Screenmode;
    public static unsafe IDirect3DDevice9* g_pD3DDevice;
    public static unsafe ID3DXSprite* g_lpD3DXSprite;
    public static float g_FrameTime;

    /// <summary>
    /// StdCall matches the calling convention Windows uses to call window procedures.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    unsafe delegate int WindowProcedure(HWND__* hWnd, uint msg, uint wp, int lp);

    /// <summary>
    /// Kept in a static field so the garbage collector cannot collect the delegate while Windows
    /// still calls the function pointer Main makes from it.
    /// </summary>
    static unsafe WindowProcedure windowProcedure = WndProc;

    public static unsafe int Main()
    {
        // The trailing \0 gives the ANSI calls the terminator they expect; fixed pins the bytes
        // while Windows reads them.
        byte[] name = System.Text.Encoding.ASCII.GetBytes("Program\0");
        fixed (byte* className = name)
        {
            tagWNDCLASSEXA windowClass = default;
            // Writes fields as 32-bit ints: index 0 is the structure size, 2 the window procedure
            // and 10 the class name. Storing pointers in ints requires a 32-bit process.
            int* fields = (int*)&windowClass;
            fields[0] = sizeof(tagWNDCLASSEXA);
            fields[2] = (int)Marshal.GetFunctionPointerForDelegate(windowProcedure);
            fields[10] = (int)className;
            RegisterClassExA(&windowClass);
            // The class name is also used as the window title; the window is 640 by 480 at the
            // screen origin.
            g_hWnd = CreateWindowExA(0u, (sbyte*)className, (sbyte*)className, 13565952u, 0, 0, 640, 480, null, null, null, null);
        }
        g_Screenmode = 0;
        ShowWindow(g_hWnd, 1);
        UpdateWindow(g_hWnd);

        IDirect3D9* direct3D = Direct3DCreate9(32u);
        // Index 7 of the 14-int parameter block carries the window handle; indices 6 and 8 are set
        // to 1.
        int* presentParameters = stackalloc int[14];
        presentParameters[6] = 1;
        presentParameters[7] = (int)g_hWnd;
        presentParameters[8] = 1;
        IDirect3DDevice9* device = null;
        // The interface is a raw pointer, so CreateDevice is called through slot 16 of its method
        // table, and the new device comes back through the last argument.
        var createDevice = (delegate* unmanaged[Stdcall]<IDirect3D9*, uint, int, HWND__*, uint, int*, IDirect3DDevice9**, int>)(*(void***)direct3D)[16];
        createDevice(direct3D, 0u, 1, g_hWnd, 32u, presentParameters, &device);
        g_pD3DDevice = device;
        ID3DXSprite* sprite = null;
        // The sprite is created on the new device and kept for GetD3DXSprite.
        D3DXCreateSprite(device, &sprite);
        g_lpD3DXSprite = sprite;

        // Raises timer resolution to 1 ms so timeGetTime and Sleep(1) are precise enough for
        // per-frame timing.
        timeBeginPeriod(1u);
        uint lastTime = timeGetTime();
        tagMSG msg;
        // message views the MSG as ints: index 1 is the message id and index 2 its wParam.
        int* message = (int*)&msg;
        while (true)
        {
            if (PeekMessageA(&msg, null, 0u, 0u, 1u) != 0)
            {
                // 18 is WM_QUIT, posted through WndProc's PostQuitMessage; it is not dispatched,
                // and the loop ends here.
                if (message[1] == 18)
                {
                    break;
                }
                TranslateMessage(&msg);
                DispatchMessageA(&msg);
            }
            else
            {
                // Runs only when the queue is empty. Unsigned subtraction keeps the difference
                // right even across a timeGetTime wrap: lastTime 1000 and now 1016 give 16.
                uint now = timeGetTime();
                g_FrameTime = now - lastTime;
                lastTime = now;
                EndGameDraw();
                // Sleep(1) yields the CPU between idle turns.
                Sleep(1u);
            }
        }
        // Releases in reverse order of creation: sprite, then device, then the Direct3D object.
        ComRelease((IUnknown*)g_lpD3DXSprite);
        ComRelease((IUnknown*)g_pD3DDevice);
        ComRelease((IUnknown*)direct3D);
        // Returns the quit message's wParam, which is 0 when the quit came from WndProc's
        // PostQuitMessage(0).
        return message[2];
    }

    /// <summary>
    /// Calls Release, slot 2 of every COM method table after QueryInterface and AddRef, and returns
    /// the reference count it reports.
    /// </summary>
    public static unsafe uint ComRelease(IUnknown* unknown)
    {
        var release = (delegate* unmanaged[Stdcall]<IUnknown*, uint>)(*(void***)unknown)[2];
        return release(unknown);
    }

    /// <summary>
    /// Reaches the stream base by adding the offset stored in the second entry of the table that
    /// the object's first word points to. The count at offset 4 is reset to 0 and set to 1 only
    /// when a character is taken. The buffer stays locked from the state check until after the
    /// bump.
    /// </summary>
    public static unsafe int IstreamGet(std.o* self)
    {
        std.af* ios = (std.af*)((byte*)self + (*(int**)self)[1]);
        int meta = -1;
        int state = 0;
        *(int*)((byte*)self + 4) = 0;
        std.ag* buffer = IosRdbuf(ios);
        if (buffer != null)
        {
            StreambufLock(buffer);
        }
        if (IosGood((std.ios_base*)ios))
        {
            meta = StreambufSgetc(buffer);
            // Peek, then bump: end of input sets bit 1, and because nothing was read, bit 2 is
            // added below, giving 3.
            if (meta == -1)
            {
                state = 1;
            }
            else
            {
                StreambufSbumpc(buffer);
                *(int*)((byte*)self + 4) = 1;
            }
        }
        if (buffer != null)
        {
            StreambufUnlock(buffer);
        }
        // A bad initial state or end of input leaves the count at 0 and so sets bit 2; IosSetstate
        // does nothing only when state is still 0.
        if (*(int*)((byte*)self + 4) == 0)
        {
            state = state | 2;
        }
        IosSetstate(ios, state, false);
        return meta;
    }

    /// <summary>
    /// Releases the texture and zeroes the pointer, so a later LoadTextureRelease or
    /// LoadTextureDelete finds nothing to release.
    /// </summary>
    public static unsafe void LoadTextureRelease(Load_Texture* self)
    {
        IUnknown* texture = *(IUnknown**)self;
        if (texture != null)
        {
            ComRelease(texture);
        }
        *(int*)self = 0;
    }

    /// <summary>
    /// Offsets 0, 4, 8 and 16 hold COM pointers that are released and nulled; offset 12 is a plain
    /// int that is only zeroed. Because everything is zeroed, a repeated call, such as from
    /// LoadXFileDtor, releases nothing twice.
    /// </summary>
    public static unsafe void LoadXFileRelease(Load_XFile* self)
    {
        int[] comOffsets = { 0, 4, 8, 16 };
        foreach (int offset in comOffsets)
        {
            IUnknown* unknown = *(IUnknown**)((byte*)self + offset);
            if (unknown != null)
            {
                ComRelease(unknown);
            }
            *(int*)((byte*)self + offset) = 0;
        }
        *(int*)((byte*)self + 12) = 0;
    }

    /// <summary>
    /// Builds the rotation that undoes the view's rotation, using the fact that the transpose of an
    /// orthonormal rotation is its inverse. The loop copies view transposed; clearing 3, 7, 11 and
    /// 12 to 14 removes the translation terms the transpose moved, and 15 becomes 1.
    /// </summary>
    public static unsafe void SetBillBoardQua(D3DXQUATERNION* quaternion, D3DXMATRIX view)
    {
        float* viewMatrix = (float*)&view;
        D3DXMATRIX inverse;
        float* inverseMatrix = (float*)&inverse;
        for (int row = 0; row < 4; row++)
        {
            for (int column = 0; column < 4; column++)
            {
                inverseMatrix[row * 4 + column] = viewMatrix[column * 4 + row];
            }
        }
        inverseMatrix[3] = 0f;
        inverseMatrix[7] = 0f;
        inverseMatrix[11] = 0f;
        inverseMatrix[12] = 0f;
        inverseMatrix[13] = 0f;
        inverseMatrix[14] = 0f;
        inverseMatrix[15] = 1f;
        // Converts the cleaned matrix into the quaternion written through quaternion.
        D3DXQuaternionRotationMatrix(quaternion, &inverse);
    }
}

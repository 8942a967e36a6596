/*
 * The native types that Module uses, declared as the opaque value types a decompiler emits: no fields,
 * only the x86 size of the native object. Module reads and writes them at fixed byte offsets.
 * One name can stand for two classes in the two parts (std.o, std.t, std.ac, std.af); one type serves both.
 */
using System.Runtime.InteropServices;

namespace std
{
    // std::_Locinfo
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct _Locinfo { }

    // std::_Lockit
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct _Lockit { }

    // std::_Mutex
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct _Mutex { }

    // std::_String_base
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct _String_base { }

    // std::_Timevec
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct _Timevec { }

    // fpos<int> (002)
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct aa { }

    // ostreambuf_iterator<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ab { }

    // allocator<char> (001), num_put<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct ac { }

    // basic_ios<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 52)]
    internal struct ad { }

    // istreambuf_iterator<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ae { }

    // basic_ios<char> (001), num_get<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 52)]
    internal struct af { }

    // basic_streambuf<char>
    [StructLayout(LayoutKind.Sequential, Size = 60)]
    internal struct ag { }

    // basic_filebuf<char>
    [StructLayout(LayoutKind.Sequential, Size = 92)]
    internal struct ah { }

    // _String_val<char>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ai { }

    // codecvt<char, char, int>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct aj { }

    // numpunct<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct ak { }

    // an empty base (001)
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct c { }

    // basic_ofstream<char> (001)
    [StructLayout(LayoutKind.Sequential, Size = 148)]
    internal struct ca { }

    // ostreambuf_iterator<char> (001)
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct cb { }

    // num_put<char> (001)
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct cc { }

    // istreambuf_iterator<char> (001)
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct cd { }

    // num_get<char> (001)
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct ce { }

    // numpunct<char> (001)
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct cf { }

    // std::codecvt_base
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct codecvt_base { }

    // basic_string<char> (001)
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal struct d
    {
        /// <summary>
        /// Four bytes, exactly one x86 pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 4)]
        internal struct iterator { }
        /// <summary>
        /// A separate type of the same four-byte size as iterator above.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 4)]
        internal struct const_iterator { }
    }

    // an empty base (002)
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct h { }

    // ctype<char> (001)
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct i { }

    // std::ios_base
    [StructLayout(LayoutKind.Sequential, Size = 40)]
    internal struct ios_base { }

    // basic_string<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal struct j
    {
        [StructLayout(LayoutKind.Sequential, Size = 4)]
        internal struct iterator { }
        [StructLayout(LayoutKind.Sequential, Size = 4)]
        internal struct const_iterator { }
    }

    // basic_ostream<char> (001)
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    internal struct l
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct sentry { }
    }

    // std::locale
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct locale
    {
        /// <summary>
        /// Eight bytes on x86, two 32-bit words. Facets are handed out by pointer: the getcat calls
        /// fill a facet pointer, and the ctype tests cast it to the 24-byte ctype type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct facet { }
        [StructLayout(LayoutKind.Sequential, Size = 4)]
        internal struct id { }
    }

    // basic_istream<char> (001), ctype<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 60)]
    internal struct o
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct sentry { }
    }

    // basic_ostream<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    internal struct r
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct sentry { }
    }

    // fpos<int> (001)
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct s { }

    // basic_ifstream<char> (001), basic_istream<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 152)]
    internal struct t
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct sentry { }
    }

    // basic_ifstream<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 152)]
    internal struct v { }

    // basic_ofstream<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 148)]
    internal struct w { }

    // allocator<char> (002)
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct x { }
}

/// <summary>
/// Six 32-bit words. The tests only allocate it with new(24) and work it through the
/// AnimationLinear calls, never touching its bytes directly.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct AnimationLinear { }
/// <summary>
/// The billboard test reads a four-float quaternion at offset 68, so those 16 bytes end exactly at
/// 84.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 84)]
internal struct BillBoard_Setting { }
/// <summary>
/// A Load_Texture sits at offset 4, and its four bytes fill the second half.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct FLOOR_DATE { }
/// <summary>
/// Embedded at offset 24 of PLAYER_DATE, so 24 + 24 ends at that struct's 48. Tests reach five
/// 32-bit bindings and a 32-bit last key through it, which at four bytes each is all 24.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct Keyload { }
/// <summary>
/// Its single pointer-sized slot is the texture pointer itself: tests cast a Load_Texture* to
/// IDirect3DTexture9** and let D3DX write the texture there.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct Load_Texture { }
/// <summary>
/// Five 32-bit slots at offsets 0 to 16 take D3DXLoadMeshFromXA's three buffers, the material count
/// and the mesh; a 64-byte matrix follows at 20, and 20 + 64 = 84.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 84)]
internal struct Load_XFile { }
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct PLAYER_DATE { }
/// <summary>
/// Four 32-bit words: a count, then three buffer pointers, which fit only because x86 pointers are
/// four bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct PackMemLoad { }
/// <summary>
/// Four floats, which ColorCtor takes as r, g, b, a before ColorToDword packs them into one 32-bit
/// value.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct D3DXCOLOR { }
/// <summary>
/// One 16-bit half-precision value, copied as a raw ushort.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 2)]
internal struct D3DXFLOAT16 { }
/// <summary>
/// Sixteen floats in row-major order: element i is row i / 4, column i % 4, so the diagonal is at
/// indices 0, 5, 10 and 15.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct D3DXMATRIX { }
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct D3DXQUATERNION { }
/// <summary>
/// Two floats, x then y.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct D3DXVECTOR2 { }
/// <summary>
/// Three floats, the same layout as _D3DVECTOR, which lets Vector3Ctor build one from the other.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct D3DXVECTOR3 { }
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct _D3DVECTOR { }
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct _D3DVIEWPORT9 { }
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct _D3DXIMAGE_INFO { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct tagPALETTEENTRY { }
/// <summary>
/// Four bytes because a COM object, seen from outside, is one vtable pointer; that pointer is all
/// AddRef and Release need.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ID3DXBuffer { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ID3DXMesh { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ID3DXSprite { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct IDirect3D9 { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct IDirect3DDevice9 { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct IDirect3DTexture9 { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct IUnknown { }
/// <summary>
/// 16 bytes: a 32-bit, two 16-bit and eight 8-bit fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _GUID { }
/// <summary>
/// Handle types appear only behind pointers; the size of 4 is one x86 word.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HINSTANCE__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HMENU__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HWND__ { }
/// <summary>
/// Seven 4-byte words on x86, the POINT counting as two.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct tagMSG { }
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct tagRECT { }
/// <summary>
/// Twelve 4-byte fields on x86.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct tagWNDCLASSEXA { }
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _Ctypevec { }
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct _Cvtvec { }
/// <summary>
/// The file-buffer test expects a filebuf field to point 8 bytes into this 32-byte block.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct _iobuf { }
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct lconv { }
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _s__ThrowInfo { }
/// <summary>
/// Twelve bytes on x86: a vtable pointer followed by the exception's data.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct bad_cast { }

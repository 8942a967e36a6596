/*
 * Checks Module calls that run on plain memory: stepping a key state, the key bindings inside
 * PLAYER_DATE, packing a colour, vector and matrix helpers, an eight-digit hex parser, and the
 * printf formats built for number output. Each test lays native structs out on the stack, fills or
 * reads their bytes through raw pointers, and compares them with values worked out by hand. The
 * two format theories run every row against both facet types, so the two overloads must give the
 * same string.
 */
using System.Text;
using Xunit;

// The jobs that call no native import: key state, key bindings, colours, vectors, hex and formats.
public unsafe class ManagedJobsTests
{
    /// <summary>
    /// Reads a null-terminated ANSI buffer back as a managed string so whole formats can be
    /// compared at once.
    /// </summary>
    static string Text(sbyte* text) => new string(text);

    [Fact]
    public void KeyStateCyclesThroughDownHeldReleasedIdle()
    {
        // Both counters start at 0 (idle). Here mode 0 acts as key down and mode 1 as key up: the
        // sequence gives 1 down, 3 held, 2 released, 0 idle.
        int first = 0, second = 0;
        var seen = new StringBuilder();
        foreach (int mode in new[] { 0, 0, 1, 1, 0, 1, 0 })
        {
            Module.SetKeyState(&first, mode);
            Module.jz(&second, mode);
            Assert.Equal(first, second);
            seen.Append(first);
        }
        // A press on the frame after a release goes straight to held (3).
        Assert.Equal("1320123", seen.ToString());
    }

    [Fact]
    public void KeyloadKeepsFiveBindingsAndTheLastKey()
    {
        PLAYER_DATE player;
        byte* raw = (byte*)&player;
        // Filling the struct with 0xAB first shows that every checked field is written by
        // PlayerDateCtor and is not zero only by chance.
        for (int i = 0; i < sizeof(PLAYER_DATE); i++) raw[i] = 0xAB;
        Module.PlayerDateCtor(&player);
        // The bindings sit 24 bytes into the 48-byte PLAYER_DATE.
        Keyload* keys = (Keyload*)(raw + 24);
        Assert.Equal(-1, Module.KeyloadGetLastKey(keys));
        for (int i = 0; i < 5; i++) Assert.Equal(0u, Module.th(keys, i));
        Module.KeyloadSetKey(keys, 90u, 4);
        Module.KeyloadSetLastKey(keys, 38);
        Assert.Equal(90u, Module.KeyloadGetKey(keys, 4));
        Assert.Equal(38, Module.tj(keys));
        Module.md(keys);
        Assert.Equal(0u, Module.KeyloadGetKey(keys, 4));
        Assert.Equal(-1, Module.tj(keys));
    }

    [Fact]
    public void ColorPacksAsArgbWithClampingAndRounding()
    {
        D3DXCOLOR color;
        // Worked numbers: red 1.5 clamps to 1 (FF), green 0.5 gives 127.5 and rounds to 80 hex,
        // blue -0.2 clamps to 0, alpha 0.999 gives 254.7 and rounds to FF. Alpha goes in the top
        // byte, so the result is 0xFFFF8000.
        Module.ColorCtor(&color, 1.5f, 0.5f, -0.2f, 0.999f);
        Assert.Equal(0xFFFF8000u, Module.ColorToDword(&color));
        // Red 0.001 gives 0.26 and rounds to 0, green 0.003 gives 0.77 and rounds to 1, blue is FF
        // and alpha 0, giving 0x000001FF.
        Module.ColorCtor(&color, 0.001f, 0.003f, 1f, 0f);
        Assert.Equal(0x000001FFu, Module.ColorToDword(&color));
    }

    [Fact]
    public void VectorAndMatrixHelpersComputeComponentwise()
    {
        D3DXVECTOR3 a, b, difference;
        Module.Vector3Ctor(&a, 4f, 6f, 8f);
        _D3DVECTOR source;
        float* s = (float*)&source;
        s[0] = 1f; s[1] = 2f; s[2] = 3f;
        Module.Vector3Ctor(&b, &source);
        Module.D3DXVec3Subtract(&difference, &a, &b);
        // (4,6,8) minus (1,2,3) is (3,4,5), so the squared length is 9 + 16 + 25 = 50.
        Assert.Equal(3f * 3f + 4f * 4f + 5f * 5f, Module.D3DXVec3LengthSq(&difference));
        D3DXVECTOR2 flat;
        Module.Vector2Ctor(&flat, 7f, -1f);
        Assert.Equal(-1f, ((float*)&flat)[1]);

        D3DXMATRIX m;
        float* f = (float*)&m;
        // Presetting every element to 9 proves that D3DXMatrixIdentity overwrites all 16, not just
        // the diagonal.
        for (int i = 0; i < 16; i++) f[i] = 9f;
        Module.D3DXMatrixIdentity(&m);
        // Row-major 4x4: indices 0, 5, 10 and 15 are the diagonal, which is exactly where i % 5 ==
        // 0.
        for (int i = 0; i < 16; i++) Assert.Equal(i % 5 == 0 ? 1f : 0f, f[i]);

        D3DXFLOAT16 half, copy;
        *(ushort*)&half = 0x3C00;
        Module.Float16Copy(&copy, &half);
        Assert.Equal(0x3C00, *(ushort*)&copy);
        Assert.Equal((float)System.Math.Atan2(1, -1), Module.atan2f(1f, -1f));
        Assert.Equal(-1f, Module.cosf((float)System.Math.PI));
    }

    [Fact]
    public void HexParserReadsEightUpperCaseDigits()
    {
        fixed (byte* text = Encoding.ASCII.GetBytes("00A0FF1C"))
            Assert.Equal(0x00A0FF1Cu, Module.myatoi8b((sbyte*)text));
        fixed (byte* text = Encoding.ASCII.GetBytes("FFFFFFFF"))
            Assert.Equal(0xFFFFFFFFu, Module.myatoi8b((sbyte*)text));
    }

    /// <summary>
    /// From the rows: 8192 alone gives %f, 4096 alone gives %e, both together fall back to %g, 32
    /// adds '+' and 16 adds '#'. A spec of 'L' inserts the L length modifier.
    /// </summary>
    [Theory]
    [InlineData(0, 0, "%.*g")]
    [InlineData(32 | 8192, 0, "%+.*f")]
    [InlineData(16 | 4096, 'L', "%#.*Le")]
    [InlineData(8192 | 4096, 0, "%.*g")]
    public void FloatFormatFollowsFlags(int flags, int spec, string expected)
    {
        // Eight bytes fit the longest expected format, "%#.*Le", which is seven characters plus
        // the terminator.
        sbyte* one = stackalloc sbyte[8];
        sbyte* two = stackalloc sbyte[8];
        // The facet pointer is null, so building the format must not read the facet.
        Assert.Equal(expected, Text(Module.NumPutFloatFormat((std.cc*)null, one, (sbyte)spec, flags)));
        Assert.Equal(expected, Text(Module.NumPutFloatFormat((std.ac*)null, two, (sbyte)spec, flags)));
    }

    /// <summary>
    /// The rows show 1024 selecting octal, 2048 hex, 4 uppercase hex digits, 8 '#' and 32 '+'. An
    /// "Ld" spec becomes the I64 length prefix.
    /// </summary>
    [Theory]
    [InlineData("ld", 0, "%ld")]
    [InlineData("ld", 1024 | 8 | 32, "%+#lo")]
    [InlineData("lu", 2048, "%lx")]
    [InlineData("lu", 2048 | 4, "%lX")]
    [InlineData("Ld", 0, "%I64d")]
    public void IntFormatFollowsFlags(string spec, int flags, string expected)
    {
        // "%+#lo" and "%I64d" are each five characters plus a terminator, within eight bytes.
        sbyte* one = stackalloc sbyte[8];
        sbyte* two = stackalloc sbyte[8];
        fixed (byte* s = Encoding.ASCII.GetBytes(spec + "\0"))
        {
            Assert.Equal(expected, Text(Module.NumPutIntFormat((std.cc*)null, one, (sbyte*)s, flags)));
            Assert.Equal(expected, Text(Module.NumPutIntFormat((std.ac*)null, two, (sbyte*)s, flags)));
        }
    }
}

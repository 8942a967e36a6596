/*
 * Drives the Module calls that reach Win32, D3DX and C runtime imports, building native objects by
 * hand: memory comes from Module.@new at the struct's size, and fields are set or checked at fixed
 * byte offsets. Keyboard tests inject key events with keybd_event, so they read the live key state
 * of the machine running them. COM holders are checked by counting references: AddRef returns the
 * new count, and a final ComRelease returning 0 shows that the holder released exactly one
 * reference. Stream tests put together streambuf, filebuf and stream-state objects piece by piece,
 * placing each part at the offset Module reads it from.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

// The jobs that call native imports, run against the stand-ins in stubs/.
public unsafe class NativeJobsTests
{
    /// <summary>
    /// Sends a system-wide key event, so any concurrent input on the machine can disturb these
    /// tests.
    /// </summary>
    [DllImport("user32.dll")]
    static extern void keybd_event(byte key, byte scan, uint flags, UIntPtr extra);

    static void Press(byte key) => keybd_event(key, 0, 0u, UIntPtr.Zero);
    /// <summary>
    /// Flag 2 is KEYEVENTF_KEYUP, and flag 0 in Press is a key-down event.
    /// </summary>
    static void Release(byte key) => keybd_event(key, 0, 2u, UIntPtr.Zero);
    /// <summary>
    /// Calls slot 1 of the object's vtable, which is IUnknown::AddRef under the COM layout, with
    /// stdcall as on x86; the returned count shows how many references are held.
    /// </summary>
    static uint AddRef(void* unknown) => ((delegate* unmanaged[Stdcall]<void*, uint>)(*(void***)unknown)[1])(unknown);
    /// <summary>
    /// Copies the text as null-terminated ANSI into unmanaged memory, because Module's calls take
    /// raw sbyte pointers.
    /// </summary>
    static sbyte* Ansi(string text) => (sbyte*)Marshal.StringToHGlobalAnsi(text);
    static string Text(sbyte* text) => new string(text);

    static string TempFile(string contents)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, contents);
        return path;
    }

    // A stream buffer whose get area is the given text.
    static std.ag* BufferOver(string text)
    {
        // 60 bytes is the full streambuf size. The test sets the text pointer at offset 8 and
        // again at offset 24, and the length at offset 40, so the get area starts at the first
        // character and holds the whole text.
        var buffer = (std.ag*)Module.@new(60u);
        Module.StreambufInit(buffer);
        byte* raw = (byte*)buffer;
        *(sbyte**)(raw + 8) = Ansi(text);
        *(sbyte**)(raw + 24) = *(sbyte**)(raw + 8);
        *(int*)(raw + 40) = text.Length;
        Module.MutexCtor((std._Mutex*)(raw + 4));
        return buffer;
    }

    [Fact]
    public void AnimationRateRunsFromTheStartAndLoops()
    {
        // Expected rates with duration 100, start 1000 and loop 0 fit elapsed time modulo 100
        // divided by 100: 980 is -20, which wraps to 80 and gives 0.8; 1050 gives 0.5; 1130 is
        // 130, which wraps to 30 and gives 0.3. An exact multiple, at 1000, gives 1. Before any
        // duration is set, the rate at time 5 is expected to be 1.
        var animation = (AnimationLinear*)Module.@new(24u);
        Module.AnimationLinearCtor(animation);
        Module.AnimationLinearCreate(animation, 3);
        Assert.Equal(1f, Module.AnimationLinearGetRate(animation, 5u));
        Module.AnimationLinearSetDuration(animation, 100u);
        Module.AnimationLinearSetStart(animation, 1000u);
        Module.AnimationLinearSetLoop(animation, 0u);
        Assert.Equal(0.8f, Module.AnimationLinearGetRate(animation, 980u), 5);
        Assert.Equal(1f, Module.AnimationLinearGetRate(animation, 1000u));
        Assert.Equal(0.5f, Module.AnimationLinearGetRate(animation, 1050u), 5);
        Assert.Equal(0.3f, Module.AnimationLinearGetRate(animation, 1130u), 5);
        Module.AnimationLinearDelete(animation, 1u);
    }

    [Fact]
    public void SysKeyGetFollowsPressedKeys()
    {
        // The same codes as the managed key-state test: 1 on the first read while down, 3 while
        // held, 2 on the first read after release, then 0.
        int state = 0;
        var seen = new StringBuilder();
        Press(65);
        Module.SysKeyGet(65u, &state); seen.Append(state);
        Module.SysKeyGet(65u, &state); seen.Append(state);
        Release(65);
        Module.SysKeyGet(65u, &state); seen.Append(state);
        Module.SysKeyGet(65u, &state); seen.Append(state);
        Assert.Equal("1320", seen.ToString());
    }

    [Fact]
    public void CheckkeygetReportsTheFirstKeyDownInItsOrder()
    {
        // -7 is a sentinel: with no key down, checkkeyget returns 0 and must leave the output
        // untouched.
        int key = -7;
        Assert.Equal(0, Module.checkkeyget(&key));
        Assert.Equal(-7, key);
        // Each of these codes, pressed alone, must still give 0.
        foreach (byte unscanned in new byte[] { 193, 205, 218, 112, 185, 224 })
        {
            Press(unscanned);
            Assert.Equal(0, Module.checkkeyget(&key));
            Release(unscanned);
        }
        // Each of these codes, pressed alone, must be reported with 1 and written back as the key.
        foreach (byte scanned in new byte[] { 48, 111, 186, 192, 219, 223, 226 })
        {
            Press(scanned);
            Assert.Equal(1, Module.checkkeyget(&key));
            Assert.Equal(scanned, key);
            Release(scanned);
        }
        // With three keys down at once, the reported key shows the order of the scan: 40 wins over
        // 16, and after 40 is released, 16 wins over 65.
        Press(65); Press(16); Press(40);
        Module.checkkeyget(&key);
        Assert.Equal(40, key);
        Release(40);
        Module.checkkeyget(&key);
        Assert.Equal(16, key);
        Release(16); Release(65);
    }

    [Fact]
    public void XFileHoldsTheLoadedMeshAndReleasesItOnce()
    {
        // The file declares two materials, so the material count written at offset 12 should be 2.
        string path = TempFile("xof 0303txt 0032\nMaterial red { }\nMaterial blue { }\n");
        var model = (Load_XFile*)Module.@new(84u);
        Module.LoadXFileCtor(model);
        // The matrix starts 20 bytes in; its element 15 is the last diagonal entry, and it reads 1
        // after the constructor.
        Assert.Equal(1f, ((float*)((byte*)model + 20))[15]);
        byte* fields = (byte*)model;
        // The holder's own address is passed as the device. Its first five 32-bit slots receive
        // the three buffers, the material count and the mesh.
        int result = Module.D3DXLoadMeshFromXA(Ansi(path), 0u, (IDirect3DDevice9*)model, (ID3DXBuffer**)fields,
            (ID3DXBuffer**)(fields + 4), (ID3DXBuffer**)(fields + 8), (uint*)(fields + 12), (ID3DXMesh**)(fields + 16));
        Assert.Equal(0, result);
        Assert.Equal(2, *(int*)(fields + 12));
        void* mesh = *(void**)(fields + 16);
        // Counting: the load leaves one reference, so AddRef returns 2; LoadXFileDtor drops one
        // and zeroes all five slots, so the final ComRelease returns 0.
        Assert.Equal(2u, AddRef(mesh));
        Module.LoadXFileDtor(model);
        for (int offset = 0; offset < 20; offset += 4) Assert.Equal(0, *(int*)(fields + offset));
        Module.LoadXFileDelete(model, 1u);
        Assert.Equal(0u, Module.ComRelease((IUnknown*)mesh));
        // Any negative HRESULT counts as failure. Null out-pointers are accepted for the parts
        // that aren't wanted.
        Assert.True(Module.D3DXLoadMeshFromXA(Ansi(path + ".missing"), 0u, (IDirect3DDevice9*)fields, null, null, null, null, (ID3DXMesh**)&mesh) < 0);
    }

    [Fact]
    public void TextureHoldersReleaseTheirTexture()
    {
        string path = TempFile("image");
        // The Load_Texture sits at offset 4 of the 8-byte FLOOR_DATE, and its only slot is the
        // texture pointer that D3DX writes into.
        var floor = (FLOOR_DATE*)Module.@new(8u);
        Module.FloorDateCtor(floor);
        var holder = (Load_Texture*)((byte*)floor + 4);
        var texture = (IDirect3DTexture9**)holder;
        // A failed load must leave the slot null.
        Assert.True(Module.D3DXCreateTextureFromFileA((IDirect3DDevice9*)floor, Ansi(path + ".missing"), texture) < 0);
        Assert.True(Module.LoadTextureGetTexture(holder) == null);
        Assert.Equal(0, Module.D3DXCreateTextureFromFileA((IDirect3DDevice9*)floor, Ansi(path), texture));
        void* created = Module.LoadTextureGetTexture(holder);
        // The extra reference makes the count 2; FloorDateDtor releases one and nulls the slot, so
        // ComRelease then returns 0.
        AddRef(created);
        Module.FloorDateDtor(floor);
        Assert.True(Module.LoadTextureGetTexture(holder) == null);
        Assert.Equal(0u, Module.ComRelease((IUnknown*)created));
        Module.LoadTextureDelete(holder, 0u);
        Module.delete(floor);
    }

    [Fact]
    public void BillboardTurnsAgainstTheCamera()
    {
        // The view is D3DX's rotation about Y by 0.6 rad plus a translation. The expected
        // quaternion (0, -sin 0.3, 0, cos 0.3) is the opposite rotation, and the translation must
        // have no effect on it.
        double angle = 0.6;
        float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
        D3DXMATRIX view;
        float* m = (float*)&view;
        Module.D3DXMatrixIdentity(&view);
        m[0] = c; m[2] = -s; m[8] = s; m[10] = c;
        m[12] = 5f; m[13] = -2f; m[14] = 9f;
        var billboard = (BillBoard_Setting*)Module.@new(84u);
        Module.BillBoardSettingSetBillBoard(billboard, view);
        // The quaternion occupies the last 16 bytes of the 84-byte object, from offset 68.
        float* q = (float*)((byte*)billboard + 68);
        Assert.Equal(0f, q[0], 5);
        Assert.Equal(-(float)Math.Sin(angle / 2), q[1], 5);
        Assert.Equal(0f, q[2], 5);
        Assert.Equal((float)Math.Cos(angle / 2), q[3], 5);
        Module.delete(billboard);
    }

    [Fact]
    public void PackMemoryReleasesItsThreeBuffers()
    {
        PackMemLoad pack;
        Module.PackMemLoadCtor(&pack);
        int* fields = (int*)&pack;
        // Slot 0 holds the count and slots 1 to 3 the buffer pointers; storing a pointer in an int
        // relies on 4-byte x86 pointers.
        fields[0] = 3;
        for (int i = 1; i < 4; i++) fields[i] = (int)Module.NewArray(16u);
        Module.PackMemLoadRelease(&pack);
        // PackMemLoadRelease must zero the count as well as all three pointers.
        for (int i = 0; i < 4; i++) Assert.Equal(0, fields[i]);
        // Gives the destructor a live buffer in one slot.
        fields[2] = (int)Module.NewArray(8u);
        Module.PackMemLoadDtor(&pack);
    }

    [Fact]
    public void StringsAssignSmallHeapPositionedAndRepeatedText()
    {
        std.d small, large, part, repeated;
        Module.StringCtor(&small, Ansi("hello"));
        // A five-character string stays in the inline buffer at offset 4, and the capacity word at
        // offset 24 reads 15.
        Assert.Equal(15u, *(uint*)((byte*)&small + 24));
        Assert.True(Module.StringCStr(&small) == (sbyte*)((byte*)&small + 4));
        // 28 characters exceed the inline capacity of 15, so the data must move off the object.
        Module.StringCtor(&large, Ansi("a string longer than fifteen"));
        Assert.Equal(28u, Module.StringSize(&large));
        Assert.True(Module.StringData(&large) != (sbyte*)((byte*)&large + 4));
        Assert.Equal("a string longer than fifteen", Text(Module.StringCStr(&large)));
        Module.StringCtor(&part, &large);
        Assert.Equal(Text(Module.StringCStr(&large)), Text(Module.StringCStr(&part)));
        // Position 2, count 6 of "a string longer…" is "string".
        Module.StringAssign((std.j*)&part, (std.j*)&large, 2u, 6u);
        Assert.Equal("string", Text(Module.StringCStr((std.j*)&part)));
        // Assigning a string from itself: from position 3 of "string" with a count past the end,
        // it keeps the rest, "ing".
        Module.StringAssign((std.j*)&part, (std.j*)&part, 3u, uint.MaxValue);
        Assert.Equal("ing", Text(Module.StringCStr(&part)));
        // Twenty copies also exceed 15, so they go to the heap.
        Module.StringCtor(&repeated, 20u, (sbyte)'x');
        Assert.Equal(new string('x', 20), Text(Module.StringCStr(&repeated)));
        std.d.iterator begin;
        Module.StringBegin(&repeated, &begin);
        Assert.True(Module.StringIteratorGet(&begin) == Module.StringData(&repeated));
        Module.StringCtor((std.j*)&repeated, 3u, (sbyte)'y');
        Assert.Equal("yyy", Text(Module.StringData((std.j*)&repeated)));
        Module.StringDtor(&small);
        Module.StringDtor(&large);
        Module.StringDtor((std.j*)&part);
        Module.StringDelete(&repeated, 0u);
        // After StringDelete with flag 0 the object is expected to report size 0.
        Assert.Equal(0u, Module.StringSize(&repeated));
    }

    [Fact]
    public void StreamStateInitClearAndSetstate()
    {
        var ios = (std.af*)Module.@new(52u);
        // Without a buffer, init sets state 4 instead of good.
        Module.IosInit(ios, null, false);
        Assert.Equal(4, Module.IosRdstate((std.ios_base*)ios));
        Module.IosDtor((std.ad*)ios);
        var buffer = BufferOver("");
        Module.IosInit((std.ad*)ios, buffer, false);
        Assert.True(Module.IosGood((std.ios_base*)ios));
        Assert.Equal((sbyte)' ', Module.IosFill(ios));
        Assert.Equal(0x201, Module.IosFlags((std.ios_base*)ios));
        Assert.Equal(6, *(int*)((byte*)ios + 20));
        Assert.True(Module.IosRdbuf(ios) == buffer);
        // clear replaces the whole state with 1; IosFail stays false, so 1 is not one of the fail
        // bits.
        Module.IosClear(ios, 1, false);
        Assert.Equal(1, Module.lu((std.ios_base*)ios));
        Assert.False(Module.IosFail((std.ios_base*)ios));
        // setstate ORs the new bit in: 1 | 2 = 3, and ORing 0 leaves 3 unchanged.
        Module.IosSetstate(ios, 2, false);
        Assert.Equal(3, Module.IosRdstate((std.ios_base*)ios));
        Assert.True(Module.IosNot((std.ios_base*)ios));
        Module.IosSetstate((std.ad*)ios, 0, false);
        Assert.Equal(3, Module.IosRdstate((std.ios_base*)ios));
        Module.IosClear((std.ad*)ios, 0, false);
        Assert.True(Module.lv((std.ios_base*)ios));
        Module.IosDtor((std.ad*)ios);
    }

    [Fact]
    public void StreamBufferReadsItsGetAreaToTheEnd()
    {
        var buffer = BufferOver("abc");
        Module.StreambufLock(buffer);
        Module.StreambufUnlock(buffer);
        // sgetc peeks without advancing; snextc advances first and then peeks, so it yields 'b'.
        Assert.Equal('a', Module.StreambufSgetc(buffer));
        Assert.Equal('b', Module.StreambufSnextc(buffer));
        Assert.Equal('c', Module.my(buffer));
        // Past the last character the get calls return -1 (EOF).
        Assert.Equal(-1, Module.StreambufSnextc(buffer));
        Assert.Equal(-1, Module.StreambufSbumpc(buffer));
        std.s position;
        Module.FposCtor(&position, 42);
        Assert.Equal(42, Module.FposToOffset(&position));
        // A seek on this buffer is expected to fail and give back offset -1.
        Module.StreambufSeekoff(buffer, &position, 3, 0, 1);
        Assert.Equal(-1, Module.FposToOffset(&position));
    }

    static std.ah* OpenFileBuffer(byte* memory, string path, out _iobuf* file)
    {
        // A non-null _iobuf means the open worked; a missing path yields null, as the next test
        // checks.
        file = Module.Fiopen(Ansi(path), 1, 64);
        Assert.True(file != null);
        var buffer = (std.ah*)memory;
        // The mutex at offset 4 is constructed before FilebufInit runs.
        Module.MutexCtor((std._Mutex*)(memory + 4));
        Module.FilebufInit(buffer, file, 1);
        return buffer;
    }

    [Fact]
    public void FileBufferInitSetbufImbueAndClose()
    {
        Assert.True(Module.Fiopen(Ansi(Path.GetTempFileName() + ".missing"), 1, 64) == null);
        byte* memory = (byte*)Module.@new(92u);
        var buffer = OpenFileBuffer(memory, TempFile("xyz"), out _iobuf* file);
        // After init, byte 84 reads 1 and the pointer at offset 16 points 8 bytes into the _iobuf.
        Assert.Equal(1, memory[84]);
        Assert.True(*(void**)(memory + 16) == (byte*)file + 8);
        Assert.True(Module.FilebufSetbuf(buffer, null, 4096) == buffer);
        Assert.True(Module.FilebufSetbuf(buffer, null, 0) == buffer);
        Assert.True(Module.nw(buffer, null, 1) == null);
        std.locale locale;
        Module.LocaleCtor(&locale);
        Module.FilebufImbue(buffer, &locale);
        Assert.Equal(0, *(int*)(memory + 60));
        // Close returns the buffer itself and zeroes the word at offset 88; after that, setbuf on
        // the closed buffer returns null.
        Assert.True(Module.FilebufClose(buffer) == buffer);
        Assert.Equal(0, *(int*)(memory + 88));
        Assert.True(Module.pt(buffer) == null);
        Module.rb(buffer, null, 0);
        Assert.True(Module.FilebufSetbuf(buffer, null, 0) == null);
    }

    [Fact]
    public void IstreamGetReadsTheFileAndTheDestructorClosesIt()
    {
        // Layout within 152 bytes: a pointer to an offset table at 0, the 92-byte filebuf at 8 (8
        // + 92 = 100), and the 52-byte stream state at 100 (100 + 52 = 152). The table's second
        // entry, 100, is that last offset.
        byte* stream = (byte*)Module.@new(152u);
        int* offsets = stackalloc int[] { 0, 100 };
        *(int**)stream = offsets;
        var buffer = OpenFileBuffer(stream + 8, TempFile("hi"), out _iobuf* file);
        Module.ungetc(Module.fgetc(file), file);
        var ios = (std.af*)(stream + 100);
        Module.IosInit(ios, (std.ag*)buffer, false);
        sbyte ch = 0;
        var read = new StringBuilder();
        for (int i = 0; i < 3; i++)
        {
            Module.IstreamGet((std.o*)stream, &ch);
            read.Append((char)ch);
        }
        // Only two characters exist; the third get fails and leaves ch at its last value, so the
        // text is "hii" and the state becomes 3.
        Assert.Equal("hii", read.ToString());
        Assert.Equal(3, Module.IosRdstate((std.ios_base*)ios));
        Assert.Equal(0, *(int*)(stream + 4));
        Assert.Equal(-1, Module.IstreamGet((std.o*)stream));
        // Destroying the stream closes its filebuf, shown by the word at offset 88 in the filebuf
        // going to 0.
        Module.StreamTVbaseDtor((std.t*)stream);
        Assert.Equal(0, *(int*)(stream + 8 + 88));

        // The output stream is 148 bytes: the filebuf at 4 (4 + 92 = 96) and the stream state at
        // 96 (96 + 52 = 148).
        byte* output = (byte*)Module.@new(148u);
        var outBuffer = OpenFileBuffer(output + 4, TempFile(""), out _iobuf* _);
        Module.IosInit((std.af*)(output + 96), (std.ag*)outBuffer, false);
        Module.StreamCaVbaseDtor((std.ca*)output);
        Assert.Equal(0, *(int*)(output + 4 + 88));
    }

    [Fact]
    public void IstreambufIteratorWalksToTheEndIterator()
    {
        std.cd iterator, end;
        Module.IstreambufIteratorCtor(&iterator, BufferOver("abc"));
        // An iterator made over a null buffer is the end iterator; the loop stops once the real
        // one has reached the end of its text and compares equal to it.
        Module.IstreambufIteratorCtor((std.ae*)&end, null);
        var read = new StringBuilder();
        while (!Module.IstreambufIteratorEqual(&iterator, &end))
        {
            read.Append((char)Module.IstreambufIteratorPeek(&iterator));
            Module.IstreambufIteratorInc(&iterator);
        }
        Assert.Equal("abc", read.ToString());
        Assert.True(Module.IstreambufIteratorEqual((std.ae*)&iterator, (std.ae*)&end));
        std.cb output;
        Module.OstreambufIteratorCtor(&output, BufferOver(""));
        Assert.False(Module.OstreambufIteratorFailed(&output));
        Assert.False(Module.OstreambufIteratorFailed((std.ab*)&output));
    }

    [Fact]
    public void FacetsAreMadeOnceAndConvertThroughTheCTables()
    {
        std.locale.facet* ctype = null;
        // Starting from a null pointer, the call creates the facet and returns category 2.
        Assert.Equal(2u, Module.CtypeGetcat(&ctype));
        std.locale.facet* first = ctype;
        Module.lj(&ctype);
        Assert.True(first == ctype && ctype != null);
        var facet = (std.i*)ctype;
        Assert.Equal((sbyte)'q', Module.CtypeToLower(facet, (sbyte)'Q'));
        Assert.Equal((sbyte)'7', Module.CtypeToUpper((std.o*)facet, (sbyte)'7'));
        sbyte* text = Ansi("MiXeD 9!");
        // Only the letters change; the space, the digit and '!' pass through. The lowercase call
        // covers only the first five characters.
        Module.CtypeToUpper(facet, text, text + 8);
        Assert.Equal("MIXED 9!", Text(text));
        Module.CtypeToLower((std.o*)facet, text, text + 5);
        Assert.Equal("mixed 9!", Text(text));
        Module.CtypeTidy(facet);

        std.locale.facet* codecvt = null, put = null, get = null;
        Assert.Equal(2u, Module.sx(&codecvt));
        Assert.True(Module.CodecvtAlwaysNoconv((std.codecvt_base*)codecvt));
        // Both number facets report category 4 and must come back non-null.
        Assert.Equal(4u, Module.NumPutGetcat(&put));
        Assert.Equal(4u, Module.sv(&get));
        Assert.True(put != null && get != null);

        // Six 4-byte slots match the 24-byte numpunct; slots 4 and 5 hold the false and true
        // names.
        int* numpunct = stackalloc int[6];
        numpunct[4] = (int)Ansi("false");
        numpunct[5] = (int)Ansi("true");
        std.d name;
        Module.NumpunctTruename((std.cf*)numpunct, &name);
        Assert.Equal("true", Text(Module.StringCStr(&name)));
        Module.NumpunctFalsename((std.ak*)numpunct, (std.j*)&name);
        Assert.Equal("false", Text(Module.StringCStr(&name)));

        std.locale locale, copy;
        Module.LocaleCtor(&locale);
        // A locale's only word points to a shared object whose reference count sits at offset 4;
        // copying adds one and shares the same pointer, so both locales find the same codecvt
        // facet.
        uint* refs = (uint*)(*(byte**)&locale + 4);
        uint before = *refs;
        Module.LocaleCtor(&copy, &locale);
        Assert.Equal(before + 1u, *refs);
        Assert.True(*(int*)&copy == *(int*)&locale);
        Assert.True(Module.UseCodecvtFacet(&locale) == Module.UseCodecvtFacet(&copy));
    }
}

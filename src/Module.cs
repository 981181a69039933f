/*
 * Gathers the process entry point and a set of helpers that read and write native objects at fixed
 * byte offsets: images, strings, streams, red-black set nodes, widgets, and the application's
 * document and UI objects. Native functions come in through DllImport, and small inline accessors
 * are written here as pointer arithmetic that stores pointers as 32-bit ints. main chooses between
 * a batch path and a windowed path. The windowed path builds a document and a UI object, links
 * each to the other, keeps them in the static doc and ui fields, shows the UI and runs the event
 * loop. Helpers share layouts: the image pixel and destroy helpers read the same offsets for every
 * image type, and every string helper that inspects storage treats a capacity word of 16 or more
 * as meaning a heap buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module
{
    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public extern static double floor(double p0);

    public static float fabsf(float _X)
    {
        return Math.Abs(_X);
    }

    /// <summary>
    /// Overload resolution sends the float argument to the float floor below, which widens it to
    /// double for the native floor and narrows the result back; floorf(-1.5f) gives -2.
    /// </summary>
    public static float floorf(float _X)
    {
        return floor(_X);
    }

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static uint strlen(sbyte* p0);

    public static float sqrtf(float _X)
    {
        return (float)Math.Sqrt(_X);
    }

    /// <summary>
    /// Despite the integer-style name, this takes and returns float, so abs(-2.5f) is 2.5 with no
    /// truncation.
    /// </summary>
    public static float abs(float _X)
    {
        return Math.Abs(_X);
    }

    /// <summary>
    /// Fl_Image fields are read at fixed offsets: width at 4, height at 8, depth at 12, count at 20
    /// and the data pointer array at 24. The object must have exactly this layout, or these reads
    /// return unrelated memory.
    /// </summary>
    public unsafe static int ImageWidth(Fl_Image* image)
    {
        return *(int*)((nint)image + 4);
    }

    public unsafe static int ImageHeight(Fl_Image* image)
    {
        return *(int*)((nint)image + 8);
    }

    public unsafe static int ImageDepth(Fl_Image* image)
    {
        return *(int*)((nint)image + 12);
    }

    public unsafe static int ImageCount(Fl_Image* image)
    {
        return *(int*)((nint)image + 20);
    }

    /// <summary>
    /// Reads a full pointer-sized value at offset 24, unlike most fields in this file, which are
    /// read as 32-bit ints.
    /// </summary>
    public unsafe static sbyte** ImageData(Fl_Image* image)
    {
        return *(sbyte***)((nint)image + 24);
    }

    public unsafe static void CharAssign(sbyte* left, sbyte* right)
    {
        *left = *right;
    }

    public unsafe static uint CharLength(sbyte* first)
    {
        return strlen(first);
    }

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void* memmove(void* p0, void* p1, uint p2);

    /// <summary>
    /// Delegates to the native memmove, so overlapping source and destination ranges are copied
    /// correctly; count is in bytes.
    /// </summary>
    public unsafe static sbyte* CharMove(sbyte* first1, sbyte* first2, uint count)
    {
        return (sbyte*)memmove(first1, first2, count);
    }

    /// <summary>
    /// Reads through byte rather than sbyte, so a character stored as -1 becomes 255 and cannot
    /// collide with the -1 that EndOfFile returns.
    /// </summary>
    public unsafe static int CharToInt(sbyte* ch)
    {
        return *(byte*)ch;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool IntEquals(int* left, int* right)
    {
        return *left == *right;
    }

    public static int EndOfFile()
    {
        return -1;
    }

    /// <summary>
    /// Placement form: no memory is allocated, size is ignored and the caller's address comes back,
    /// so the object is built in storage that something else already owns.
    /// </summary>
    public unsafe static void* @new(uint size, void* where)
    {
        return where;
    }

    /// <summary>
    /// Matching placement release; it frees nothing because the placement form allocated nothing.
    /// </summary>
    public unsafe static void delete(void* block, void* where)
    {
    }

    /// <summary>
    /// Returns target without touching either object, as if the type carried no data.
    /// </summary>
    public unsafe static std.nothrow_t* NothrowCopy(std.nothrow_t* target, std.nothrow_t* source)
    {
        return target;
    }

    /// <summary>
    /// The message string sits at offset 12 inside the error object, and StringData picks either
    /// its inline or its heap characters.
    /// </summary>
    public unsafe static sbyte* LogicErrorWhat(std.logic_error* error)
    {
        return StringData((std.basic_string*)((nint)error + 12));
    }

    /// <summary>
    /// Moves rather than copies: the int at offset 0 goes to target and source is zeroed, so only
    /// target holds the value afterward. TimevecAssign below does the same.
    /// </summary>
    public unsafe static std._Timevec* TimevecCopy(std._Timevec* target, std._Timevec* source)
    {
        *(int*)target = *(int*)source;
        *(int*)source = 0;
        return target;
    }

    public unsafe static std._Timevec* TimevecAssign(std._Timevec* target, std._Timevec* source)
    {
        *(int*)target = *(int*)source;
        *(int*)source = 0;
        return target;
    }

    /// <summary>
    /// The shared implementation is copied by pointer and given one more reference, so both locales
    /// may release it.
    /// </summary>
    public unsafe static std.locale* LocaleCopy(std.locale* target, std.locale* source)
    {
        int implementation = *(int*)source;
        *(int*)target = implementation;
        LocaleAddReference(implementation);
        return target;
    }

    /// <summary>
    /// The stream state word is at offset 8; IosGood, IosFail and IosSetState all read this same
    /// word.
    /// </summary>
    public unsafe static int IosState(std.ios_base* stream)
    {
        return *(int*)((nint)stream + 8);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool IosGood(std.ios_base* stream)
    {
        return *(int*)((nint)stream + 8) == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool IosFail(std.ios_base* stream)
    {
        // Tests only the bits worth 2 and 4. A state of 1 alone gives false here even though
        // IosGood also gives false, while a state of 3 makes this true.
        return (*(int*)((nint)stream + 8) & 6) != 0;
    }

    public unsafe static int IosFlags(std.ios_base* stream)
    {
        return *(int*)((nint)stream + 16);
    }

    public unsafe static int IosWidth(std.ios_base* stream)
    {
        return *(int*)((nint)stream + 24);
    }

    /// <summary>
    /// The setter form stores newWidth and returns the width it replaced, so a caller can restore
    /// it later; with width 8, IosWidth(s, 0) returns 8 and leaves 0.
    /// </summary>
    public unsafe static int IosWidth(std.ios_base* stream, int newWidth)
    {
        int oldWidth = *(int*)((nint)stream + 24);
        *(int*)((nint)stream + 24) = newWidth;
        return oldWidth;
    }

    /// <summary>
    /// Writes character 10, a newline, then flushes the same stream before returning it for
    /// chaining.
    /// </summary>
    public unsafe static std.basic_ostream* EndLine(std.basic_ostream* stream)
    {
        StreamPut(stream, 10);
        StreamFlush(stream);
        return stream;
    }

    /// <summary>
    /// Shape fields are width at offset 0, height at 4 and band count at 8. ShapeCreate(shape, 640,
    /// 480, 3) stores 640, 480 and 3, and the overload without sizes zeroes all three.
    /// </summary>
    public unsafe static CShape* ShapeCreate(CShape* shape, int w, int h, int nb)
    {
        *(int*)shape = w;
        *(int*)((nint)shape + 4) = h;
        *(int*)((nint)shape + 8) = nb;
        return shape;
    }

    public unsafe static CShape* ShapeCreate(CShape* shape)
    {
        *(int*)shape = 0;
        *(int*)((nint)shape + 4) = 0;
        *(int*)((nint)shape + 8) = 0;
        return shape;
    }

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void LockitDestroy(std._Lockit* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static std._Lockit* LockitCreate(std._Lockit* p0, int p1);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void RefCntMemRelease(CRefCntMem* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void IosClear(std.ios_base* p0, int p1, bool p2);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void MutexLock(std._Mutex* p0);

    /// <summary>
    /// This one-argument native release is distinct from the two-argument placement delete above,
    /// which does nothing. CharDeallocate, NodeDeallocate, StringTidy, SetErase and main all
    /// release through this one.
    /// </summary>
    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void delete(void* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void MutexUnlock(std._Mutex* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static CImage* ImageCreate(CImage* p0, CShape p1, type_info* p2, int p3);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void ImageReallocate(CImage* p0, CShape p1, type_info* p2, int p3, bool p4);

    /// <summary>
    /// Computes an address as x times the stride at 36, plus y times the stride at 40, plus band
    /// times the stride at 32, plus the base at 44, all as 32-bit ints. With strides 3, 300 and 1
    /// and base B, pixel (2, 1, 0) is at B + 306. FloatPixel, IntPixel and BytePixel repeat this
    /// formula and differ only in the pointer type they return, so the strides are byte counts, not
    /// element counts.
    /// </summary>
    public unsafe static void* ImagePixelAddress(CImage* image, int x, int y, int band)
    {
        return (void*)(x * *(int*)((nint)image + 36) + y * *(int*)((nint)image + 40) + band * *(int*)((nint)image + 32) + *(int*)((nint)image + 44));
    }

    /// <summary>
    /// Native allocation used by CharAllocate, NodeAllocate, AllocateNodes, AllocateChars and main;
    /// main checks the result for null before constructing into it.
    /// </summary>
    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void* @new(uint p0);

    /// <summary>
    /// Each image destroy helper releases only the ref-counted member at offset 48 and frees
    /// nothing else of the image object.
    /// </summary>
    public unsafe static void FloatImageDestroy(CFloatImage* image)
    {
        RefCntMemRelease((CRefCntMem*)((nint)image + 48));
    }

    public unsafe static void ImageDestroy(CImage* image)
    {
        RefCntMemRelease((CRefCntMem*)((nint)image + 48));
    }

    public unsafe static void IntImageDestroy(CIntImage* image)
    {
        RefCntMemRelease((CRefCntMem*)((nint)image + 48));
    }

    public unsafe static float* FloatPixel(CFloatImage* image, int x, int y, int band)
    {
        return (float*)(x * *(int*)((nint)image + 36) + y * *(int*)((nint)image + 40) + band * *(int*)((nint)image + 32) + *(int*)((nint)image + 44));
    }

    public unsafe static int* IntPixel(CIntImage* image, int x, int y, int band)
    {
        return (int*)(x * *(int*)((nint)image + 36) + y * *(int*)((nint)image + 40) + band * *(int*)((nint)image + 32) + *(int*)((nint)image + 44));
    }

    public unsafe static byte* BytePixel(CByteImage* image, int x, int y, int band)
    {
        return (byte*)(x * *(int*)((nint)image + 36) + y * *(int*)((nint)image + 40) + band * *(int*)((nint)image + 32) + *(int*)((nint)image + 44));
    }

    public unsafe static void ByteImageDestroy(CByteImage* image)
    {
        RefCntMemRelease((CRefCntMem*)((nint)image + 48));
    }

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static byte ByteImageMinimum(CByteImage* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static byte ByteImageMaximum(CByteImage* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static uint fwrite(void* p0, uint p1, uint p2, _iobuf* p3);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static int fclose(_iobuf* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void* malloc(uint p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static _iobuf* fopen(sbyte* p0, sbyte* p1);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void ov(std._String_base* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static int __CxxQueryExceptionSize();

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static int __CxxDetectRethrow(void* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    [return: MarshalAs(UnmanagedType.U1)]
    public extern static bool ow();

    /// <summary>
    /// This is the float overload that floorf reaches; the double result of the native floor is
    /// narrowed back to float.
    /// </summary>
    public static float floor(float _X)
    {
        return (float)floor((double)_X);
    }

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void oz(std._String_base* p0);

    public static float sqrt(float _X)
    {
        return (float)Math.Sqrt(_X);
    }

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void ExceptionDestroy(exception* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void pb(void* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public extern static void exit(int p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static exception* ExceptionCreate(exception* p0, exception* p1);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static exception* ExceptionCreate(exception* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void WidgetRedraw(Fl_Widget* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static Fl_Window* WindowCreate(Fl_Window* p0, int p1, int p2, int p3, int p4, sbyte* p5);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void DoubleWindowDestroy(Fl_Double_Window* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void GroupEnd(Fl_Group* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void WidgetShow(Fl_Widget* p0);

    /// <summary>
    /// Puts the target into the same empty inline state that StringTidy leaves: size 0, a
    /// terminator at offset 4, and a capacity word of 15, which StringData reads as using the
    /// inline buffer. StringAssign then copies strlen(chars) characters in.
    /// </summary>
    public unsafe static std.basic_string* StringCreate(std.basic_string* text, sbyte* chars)
    {
        *(int*)((nint)text + 24) = 15;
        *(int*)((nint)text + 20) = 0;
        *(sbyte*)((nint)text + 4) = 0;
        StringAssign(text, chars, strlen(chars));
        return text;
    }

    /// <summary>
    /// Starts from the same empty state as above, then assigns from source starting at position 0
    /// with the largest possible count.
    /// </summary>
    public unsafe static std.basic_string* StringCreate(std.basic_string* text, std.basic_string* source)
    {
        *(int*)((nint)text + 24) = 15;
        *(int*)((nint)text + 20) = 0;
        *(sbyte*)((nint)text + 4) = 0;
        StringAssign(text, source, 0u, uint.MaxValue);
        return text;
    }

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static Fl_Shared_Image* SharedImageGet(sbyte* p0, int p1, int p2);

    /// <summary>
    /// A capacity word of 16 or more means offset 4 holds a heap pointer, which must be freed
    /// before the reset below overwrites it; otherwise the characters are inline and nothing is
    /// freed. Afterward the string is empty and inline, so a second call frees nothing.
    /// </summary>
    public unsafe static void StringTidy(std.basic_string* text)
    {
        if (16u <= (uint)(*(int*)((nint)text + 24)))
        {
            delete((void*)(*(int*)((nint)text + 4)));
        }
        *(int*)((nint)text + 24) = 15;
        *(int*)((nint)text + 20) = 0;
        *(sbyte*)((nint)text + 4) = 0;
    }

    public unsafe static uint StringSize(std.basic_string* text)
    {
        return (uint)(*(int*)((nint)text + 20));
    }

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static int atoi(sbyte* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public extern static int FlRun();

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public extern static int FlVisual(int p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public extern static void fl_register_images();

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void SharedImageRelease(Fl_Shared_Image* p0);

    /// <summary>
    /// Returns the heap pointer stored at offset 4 when the capacity word is 16 or more, and
    /// otherwise the inline buffer that starts at offset 4 itself. Capacity 15 gives text + 4, and
    /// capacity 31 gives the stored pointer. StringText is identical.
    /// </summary>
    public unsafe static sbyte* StringData(std.basic_string* text)
    {
        return 16u <= (uint)(*(int*)((nint)text + 24)) ? (sbyte*)(*(int*)((nint)text + 4)) : (sbyte*)((nint)text + 4);
    }

    public unsafe static sbyte* StringText(std.basic_string* text)
    {
        return 16u <= (uint)(*(int*)((nint)text + 24)) ? (sbyte*)(*(int*)((nint)text + 4)) : (sbyte*)((nint)text + 4);
    }

    public unsafe static std.basic_string* StringAssign(std.basic_string* text, sbyte* chars)
    {
        return StringAssign(text, chars, strlen(chars));
    }

    public unsafe static uint StringMaxSize(std.basic_string* text)
    {
        return 4294967294u;
    }

    /// <summary>
    /// Tests the half-open range from the data start to data plus size. A pointer to the terminator
    /// at data + size counts as outside, and an empty string contains no pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool StringInside(std.basic_string* text, sbyte* chars)
    {
        sbyte* data = 16u <= (uint)(*(int*)((nint)text + 24)) ? (sbyte*)(*(int*)((nint)text + 4)) : (sbyte*)((nint)text + 4);
        return chars >= data && chars < data + *(int*)((nint)text + 20);
    }

    /// <summary>
    /// These construction and copy helpers return their first argument untouched, so the allocator
    /// and value objects passed through them are never written.
    /// </summary>
    public unsafe static std._String_val* StringValueCreate(std._String_val* value, std.char_allocator* allocator)
    {
        return value;
    }

    public unsafe static std.char_allocator* CharAllocatorCopy(std.char_allocator* allocator, std.char_allocator* source)
    {
        return allocator;
    }

    public unsafe static std.char_allocator* CharAllocatorCreate(std.char_allocator* allocator)
    {
        return allocator;
    }

    /// <summary>
    /// count is ignored, and the block goes to the one-argument native delete.
    /// </summary>
    public unsafe static void CharDeallocate(std.char_allocator* allocator, sbyte* chars, uint count)
    {
        delete(chars);
    }

    public unsafe static sbyte* CharAllocate(std.char_allocator* allocator, uint count)
    {
        return (sbyte*)@new(count);
    }

    public unsafe static uint CharAllocatorMaxSize(std.char_allocator* allocator)
    {
        return uint.MaxValue;
    }

    /// <summary>
    /// Does nothing for state 0. Otherwise it ORs the new bits into the current state at offset 8
    /// and, when the buffer pointer at offset 40 is null, also sets bit 4. With current state 0,
    /// state 2 and no buffer, IosClear receives 6; with a buffer it receives 2.
    /// </summary>
    public unsafe static void IosSetState(std.basic_ios* stream, int state, [MarshalAs(UnmanagedType.U1)] bool reraise)
    {
        if (state != 0)
        {
            int combined = *(int*)((nint)stream + 8) | state;
            IosClear((std.ios_base*)stream, *(int*)((nint)stream + 40) == 0 ? combined | 4 : combined, reraise);
        }
    }

    /// <summary>
    /// Unlike IosSetState, this replaces the whole state rather than adding to it, while still
    /// forcing bit 4 when the buffer pointer is null; IosClearState(s, 0, false) on a stream
    /// without a buffer leaves state 4.
    /// </summary>
    public unsafe static void IosClearState(std.basic_ios* stream, int state, [MarshalAs(UnmanagedType.U1)] bool reraise)
    {
        IosClear((std.ios_base*)stream, *(int*)((nint)stream + 40) == 0 ? state | 4 : state, reraise);
    }

    /// <summary>
    /// The buffer pointer at 40 and the tied stream at 44 are read as 32-bit ints, and the fill
    /// character at 48 as a single byte.
    /// </summary>
    public unsafe static std.basic_streambuf* IosBuffer(std.basic_ios* stream)
    {
        return (std.basic_streambuf*)(*(int*)((nint)stream + 40));
    }

    public unsafe static std.basic_ostream* IosTie(std.basic_ios* stream)
    {
        return (std.basic_ostream*)(*(int*)((nint)stream + 44));
    }

    public unsafe static sbyte IosFill(std.basic_ios* stream)
    {
        return *(sbyte*)((nint)stream + 48);
    }

    /// <summary>
    /// The buffer's mutex sits at offset 4, so each lock must be matched by StreamBufferUnlock on
    /// the same buffer.
    /// </summary>
    public unsafe static void StreamBufferLock(std.basic_streambuf* buffer)
    {
        MutexLock((std._Mutex*)((nint)buffer + 4));
    }

    public unsafe static void StreamBufferUnlock(std.basic_streambuf* buffer)
    {
        MutexUnlock((std._Mutex*)((nint)buffer + 4));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool SentryOk(std.basic_ostream.sentry* sentry)
    {
        return *(byte*)((nint)sentry + 4) != 0;
    }

    /// <summary>
    /// The end iterator is the head node pointer stored at offset 4 of the set; SetLeftmost,
    /// SetRoot and SetRightmost read fields of that same head node.
    /// </summary>
    public unsafe static std.set.iterator* SetEnd(std.set* set, std.set.iterator* iterator)
    {
        *(int*)iterator = *(int*)((nint)set + 4);
        return iterator;
    }

    public unsafe static std.set.iterator* SetFind(std.set* set, std.set.iterator* iterator, int* key)
    {
        *(std._Tree_nod._Node**)iterator = SetFindNode(set, key);
        return iterator;
    }

    /// <summary>
    /// Each pass recursively erases the right subtree at offset 8, reads the left link at offset 0,
    /// then deletes the current node. The left link must be read before the delete because it lives
    /// in the freed node. The walk stops at a node whose byte at 17 is nonzero; NodeCreate writes 0
    /// there, so every node it built is freed, and a subtree that starts at a flagged node frees
    /// nothing.
    /// </summary>
    public unsafe static void SetErase(std.set* set, std._Tree_nod._Node* root)
    {
        std._Tree_nod._Node* node = root;
        while (*(sbyte*)((nint)node + 17) == 0)
        {
            SetErase(set, (std._Tree_nod._Node*)(*(int*)((nint)node + 8)));
            node = (std._Tree_nod._Node*)(*(int*)node);
            delete(root);
            root = node;
        }
    }

    /// <summary>
    /// All three return the address of a field inside the head node: its left link at 0 for the
    /// leftmost, its parent link at 4 for the root, and its right link at 8 for the rightmost.
    /// </summary>
    public unsafe static std._Tree_nod._Node** SetLeftmost(std.set* set)
    {
        return (std._Tree_nod._Node**)(*(int*)((nint)set + 4));
    }

    public unsafe static std._Tree_nod._Node** SetRightmost(std.set* set)
    {
        return (std._Tree_nod._Node**)(*(int*)((nint)set + 4) + 8);
    }

    public unsafe static std._Tree_nod._Node** SetRoot(std.set* set)
    {
        return (std._Tree_nod._Node**)(*(int*)((nint)set + 4) + 4);
    }

    public unsafe static std._Tree_nod._Node** SetRootConst(std.set* set)
    {
        return (std._Tree_nod._Node**)(*(int*)((nint)set + 4) + 4);
    }

    public unsafe static uint SetMaxSize(std.set* set)
    {
        return 1073741823u;
    }

    /// <summary>
    /// Compares node pointers only, so two iterators are equal exactly when they stand on the same
    /// node.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool IteratorEquals(std.set.const_iterator* left, std.set.const_iterator* right)
    {
        return *(int*)left == *(int*)right;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool IteratorNotEquals(std.set.const_iterator* left, std.set.const_iterator* right)
    {
        return *(int*)left != *(int*)right;
    }

    public unsafe static std.set.iterator* IteratorCreate(std.set.iterator* iterator, std._Tree_nod._Node* node)
    {
        *(int*)iterator = (int)node;
        return iterator;
    }

    /// <summary>
    /// Stepping is done by the native IteratorStepForward and IteratorStepBack on the stored node
    /// pointer. The mutable iterator reuses the const one because both hold just that pointer.
    /// </summary>
    public unsafe static std.set.iterator* IteratorIncrement(std.set.iterator* iterator)
    {
        IteratorStepForward((std.set.const_iterator*)iterator);
        return iterator;
    }

    public unsafe static std.set.iterator* IteratorDecrement(std.set.iterator* iterator)
    {
        IteratorStepBack((std.set.const_iterator*)iterator);
        return iterator;
    }

    public unsafe static std._Tree_nod._Node* IteratorNode(std.set.const_iterator* iterator)
    {
        return (std._Tree_nod._Node*)(*(int*)iterator);
    }

    public unsafe static std.set.const_iterator* ConstIteratorCreate(std.set.const_iterator* iterator, std._Tree_nod._Node* node)
    {
        *(int*)iterator = (int)node;
        return iterator;
    }

    public unsafe static std.set.const_iterator* ConstIteratorIncrement(std.set.const_iterator* iterator)
    {
        IteratorStepForward(iterator);
        return iterator;
    }

    public unsafe static std.set.const_iterator* ConstIteratorDecrement(std.set.const_iterator* iterator)
    {
        IteratorStepBack(iterator);
        return iterator;
    }

    /// <summary>
    /// Node layout: left link at 0, parent at 4, right at 8, int value at 12, color byte at 16,
    /// flag byte at 17. NodeValue and NodeKey return the same address because KeyOf returns an
    /// element as its own key.
    /// </summary>
    public unsafe static sbyte* NodeIsNil(std._Tree_nod._Node* node)
    {
        return (sbyte*)((nint)node + 17);
    }

    public unsafe static int* NodeValue(std._Tree_nod._Node* node)
    {
        return (int*)((nint)node + 12);
    }

    public unsafe static std._Tree_nod._Node** NodeLeft(std._Tree_nod._Node* node)
    {
        return (std._Tree_nod._Node**)node;
    }

    public unsafe static std._Tree_nod._Node** NodeRight(std._Tree_nod._Node* node)
    {
        return (std._Tree_nod._Node**)((nint)node + 8);
    }

    public unsafe static sbyte* NodeColor(std._Tree_nod._Node* node)
    {
        return (sbyte*)((nint)node + 16);
    }

    public unsafe static std._Tree_nod._Node** NodeParent(std._Tree_nod._Node* node)
    {
        return (std._Tree_nod._Node**)((nint)node + 4);
    }

    public unsafe static int* NodeKey(std._Tree_nod._Node* node)
    {
        return (int*)((nint)node + 12);
    }

    /// <summary>
    /// Copies the value rather than keeping the pointer, and always clears the flag at 17, so
    /// SetErase treats every node built here as one to free.
    /// </summary>
    public unsafe static std._Tree_nod._Node* NodeCreate(std._Tree_nod._Node* node, std._Tree_nod._Node* left, std._Tree_nod._Node* parent, std._Tree_nod._Node* right, int* value, sbyte color)
    {
        *(int*)node = (int)left;
        *(int*)((nint)node + 4) = (int)parent;
        *(int*)((nint)node + 8) = (int)right;
        *(int*)((nint)node + 12) = *value;
        *(sbyte*)((nint)node + 16) = color;
        *(sbyte*)((nint)node + 17) = 0;
        return node;
    }

    public unsafe static int* KeyOf(int* value)
    {
        return value;
    }

    /// <summary>
    /// Strict less-than: two equal keys give false in both directions.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool IntLess(std.less* comparer, int* left, int* right)
    {
        return *left < *right;
    }

    public unsafe static std.int_allocator* NodeAllocatorCreate(std.int_allocator* allocator)
    {
        return allocator;
    }

    public unsafe static std.int_allocator* NodeAllocatorCreate(std.int_allocator* allocator, std.int_allocator* source)
    {
        return allocator;
    }

    public unsafe static uint NodeAllocatorMaxSize(std.int_allocator* allocator)
    {
        return 1073741823u;
    }

    public unsafe static std._Tree_val* TreeValueCreate(std._Tree_val* tree, std.less* comparer, std.int_allocator* allocator)
    {
        return tree;
    }

    public unsafe static std._Tree_ptr* TreePointerCreate(std._Tree_ptr* tree, std.less* comparer, std.int_allocator* allocator)
    {
        return tree;
    }

    public unsafe static std._Tree_nod* TreeNodeBaseCreate(std._Tree_nod* tree, std.less* comparer, std.int_allocator* allocator)
    {
        return tree;
    }

    public unsafe static std._Tset_traits* TraitsCreate(std._Tset_traits* traits, std.less comparer)
    {
        return traits;
    }

    public unsafe static void NodeDeallocate(std.node_allocator* allocator, std._Tree_nod._Node* node, uint count)
    {
        delete(node);
    }

    /// <summary>
    /// Destroying a node or a link does nothing, since the stored value is a plain int; memory goes
    /// back only through NodeDeallocate.
    /// </summary>
    public unsafe static void NodeDestroy(std.node_allocator* allocator, std._Tree_nod._Node* node)
    {
    }

    public unsafe static void NodePointerDestroy(std.node_pointer_allocator* allocator, std._Tree_nod._Node** link)
    {
    }

    /// <summary>
    /// Requests 20 bytes per node, enough for fields up to offset 17, so a count of 3 asks for 60
    /// bytes. AllocateNodes uses the same size.
    /// </summary>
    public unsafe static std._Tree_nod._Node* NodeAllocate(std.node_allocator* allocator, uint count)
    {
        return (std._Tree_nod._Node*)@new(count * 20u);
    }

    /// <summary>
    /// A null link is skipped silently; otherwise the node pointer is copied as a 32-bit int.
    /// ConstructNodeLink behaves the same.
    /// </summary>
    public unsafe static void NodePointerConstruct(std.node_pointer_allocator* allocator, std._Tree_nod._Node** link, std._Tree_nod._Node** value)
    {
        if (link != null)
        {
            *(int*)link = *(int*)value;
        }
    }

    public unsafe static void DestroyNodeAt(std._Tree_nod._Node* node)
    {
    }

    public unsafe static void DestroyNodeLinkAt(std._Tree_nod._Node** link)
    {
    }

    public unsafe static void SwapChars(sbyte* left, sbyte* right)
    {
        sbyte saved = *left;
        *left = *right;
        *right = saved;
    }

    public unsafe static std.node_pointer_allocator* NodePointerAllocatorCreate(std.node_pointer_allocator* allocator, std.int_allocator* source)
    {
        return allocator;
    }

    public unsafe static std._Tree_nod._Node* AllocateNodes(uint count, std._Tree_nod._Node* hint)
    {
        return (std._Tree_nod._Node*)@new(count * 20u);
    }

    public unsafe static sbyte* AllocateChars(uint count, sbyte* hint)
    {
        return (sbyte*)@new(count);
    }

    public unsafe static std.node_allocator* NodeAllocatorRebind(std.node_allocator* allocator, std.int_allocator* source)
    {
        return allocator;
    }

    public unsafe static void ConstructNodeLink(std._Tree_nod._Node** link, std._Tree_nod._Node** value)
    {
        if (link != null)
        {
            *(int*)link = *(int*)value;
        }
    }

    /// <summary>
    /// The widget type is a single byte at offset 56; only the low eight bits of any wider value
    /// fit there.
    /// </summary>
    public unsafe static void WidgetSetType(Fl_Widget* widget, byte type)
    {
        *(byte*)((nint)widget + 56) = type;
    }

    /// <summary>
    /// ImageView starts with its double window base, so the same pointer serves both destroy and
    /// show.
    /// </summary>
    public unsafe static void ImageViewDestroy(ImageView* view)
    {
        DoubleWindowDestroy((Fl_Double_Window*)view);
    }

    public unsafe static void ImageViewShow(ImageView* view)
    {
        WidgetShow((Fl_Widget*)view);
    }

    /// <summary>
    /// Stores the image pointer at offset 132; it neither releases any previous image nor calls
    /// WidgetRedraw.
    /// </summary>
    public unsafe static void ImageViewSetImage(ImageView* view, Fl_Image* image)
    {
        *(int*)((nint)view + 132) = (int)image;
    }

    public unsafe static int main(int argc, sbyte** argv)
    {
        // Image format handlers are registered before the argument count is checked, so they are
        // in place for both paths.
        fl_register_images();
        // Any extra command-line argument switches to the batch path, which never opens a window;
        // its result is the exit code.
        if (argc > 1)
        {
            return mainEdgeDetection(argc, argv);
        }
        else
        {
            // The document gets a raw 16-byte block. If DocCreate throws, docConstructed stays
            // false and the finally block frees the block. A null block skips construction and
            // leaves createdDoc null.
            PROJECT1Doc* docMemory = (PROJECT1Doc*)@new(16u);
            PROJECT1Doc* createdDoc;
            bool docConstructed = false;
            try
            {
                createdDoc = docMemory != null ? DocCreate(docMemory) : null;
                docConstructed = true;
            }
            finally
            {
                if (!docConstructed)
                {
                    delete(docMemory);
                }
            }
            // The static field keeps the document for the run of the event loop; the batch path
            // never sets it.
            doc = createdDoc;

            // The UI gets a 20-byte block with the same guarded construction.
            PROJECT1UI* uiMemory = (PROJECT1UI*)@new(20u);
            PROJECT1UI* createdUI;
            bool uiConstructed = false;
            try
            {
                createdUI = uiMemory != null ? UICreate(uiMemory) : null;
                uiConstructed = true;
            }
            finally
            {
                if (!uiConstructed)
                {
                    delete(uiMemory);
                }
            }
            ui = createdUI;

            // Links run both ways: the document pointer goes into the UI's offset 0, and the UI
            // pointer into the document's offset 12. Both links are in place before the windows
            // are shown and the loop starts.
            UISetDocument(createdUI, doc);
            DocSetUI(doc, ui);
            FlVisual(3);
            UIShow(ui);
            // The return value of FlRun becomes the process exit code for the windowed path.
            return FlRun();
        }
    }

    /// <summary>
    /// Zeroes the pointers at 0, 4 and 12 and sets the int at 8, which DocSetStep writes, to 4. A
    /// new document therefore starts at step 4 with no UI linked until DocSetUI.
    /// </summary>
    public unsafe static PROJECT1Doc* DocCreate(PROJECT1Doc* document)
    {
        *(int*)document = 0;
        *(int*)((nint)document + 4) = 0;
        *(int*)((nint)document + 12) = 0;
        *(int*)((nint)document + 8) = 4;
        return document;
    }

    public unsafe static void DocSetUI(PROJECT1Doc* document, PROJECT1UI* ui)
    {
        *(int*)((nint)document + 12) = (int)ui;
    }

    public unsafe static void DocSetStep(PROJECT1Doc* document, int step)
    {
        *(int*)((nint)document + 8) = step;
    }

    /// <summary>
    /// The parent pointer is read at offset 4, and x and y as 16-bit values at 16 and 18.
    /// </summary>
    public unsafe static Fl_Group* WidgetParent(Fl_Widget* widget)
    {
        return (Fl_Group*)(*(int*)((nint)widget + 4));
    }

    public unsafe static int WidgetX(Fl_Widget* widget)
    {
        // Reads 16 bits and sign-extends, so the coordinate ranges from -32768 to 32767.
        return *(short*)((nint)widget + 16);
    }

    public unsafe static int WidgetY(Fl_Widget* widget)
    {
        return *(short*)((nint)widget + 18);
    }

    /// <summary>
    /// The box value is truncated to a signed byte, so a value of 200 is stored as -56.
    /// </summary>
    public unsafe static void WidgetSetBox(Fl_Widget* widget, int box)
    {
        *(sbyte*)((nint)widget + 58) = (sbyte)box;
    }

    public unsafe static void* WidgetUserData(Fl_Widget* widget)
    {
        return (void*)(*(int*)((nint)widget + 12));
    }

    public unsafe static void WidgetUserData(Fl_Widget* widget, void* value)
    {
        *(int*)((nint)widget + 12) = (int)value;
    }

    /// <summary>
    /// ORs in bit 4 and leaves the other flag bits as they were.
    /// </summary>
    public unsafe static void WidgetSetOutput(Fl_Widget* widget)
    {
        *(int*)((nint)widget + 44) = *(int*)((nint)widget + 44) | 4;
    }

    public unsafe static void MenuBarDestroy(Fl_Menu_Bar* menuBar)
    {
        MenuDestroy((Fl_Menu_*)menuBar);
    }

    /// <summary>
    /// Shows the three widgets held at offsets 4, 12 and 16. The last two are the image views that
    /// UISetImages fills: the query image at 12 and the result image at 16.
    /// </summary>
    public unsafe static void UIShow(PROJECT1UI* ui)
    {
        WidgetShow((Fl_Widget*)(*(int*)((nint)ui + 4)));
        WidgetShow((Fl_Widget*)(*(int*)((nint)ui + 12)));
        WidgetShow((Fl_Widget*)(*(int*)((nint)ui + 16)));
    }

    public unsafe static void UISetDocument(PROJECT1UI* ui, PROJECT1Doc* document)
    {
        *(int*)ui = (int)document;
    }

    public unsafe static void UISetImages(PROJECT1UI* ui, Fl_Image* queryImage, Fl_Image* resultImage)
    {
        ImageViewSetImage((ImageView*)(*(int*)((nint)ui + 12)), queryImage);
        ImageViewSetImage((ImageView*)(*(int*)((nint)ui + 16)), resultImage);
    }

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static int system(sbyte* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static Fl_Menu_* MenuBarCreate(Fl_Menu_* p0, int p1, int p2, int p3, int p4, sbyte* p5);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void MenuSetItems(Fl_Menu_* p0, Fl_Menu_Item* p1);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static Fl_Window* WindowCreate(Fl_Window* p0, int p1, int p2, sbyte* p3);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static sbyte* fl_file_chooser(sbyte* p0, sbyte* p1, sbyte* p2, int p3);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void MenuDestroy(Fl_Menu_* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static uint _mainCRTStartup();

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static std.basic_string* StringAssign(std.basic_string* p0, sbyte* p1, uint p2);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static std.basic_string* StringAssign(std.basic_string* p0, std.basic_string* p1, uint p2, uint p3);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static std._Tree_nod._Node* SetFindNode(std.set* p0, int* p1);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void IteratorStepForward(std.set.const_iterator* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void IteratorStepBack(std.set.const_iterator* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void StreamPut(std.basic_ostream* p0, sbyte p1);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void StreamFlush(std.basic_ostream* p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void LocaleAddReference(int p0);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static Fl_RGB_Image* RGBImageCreate(Fl_RGB_Image* p0, byte* p1, int p2, int p3, int p4, int p5);

    [DllImport("*", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity()]
    public unsafe extern static void ImageDraw(Fl_Image* p0, int p1, int p2);

    /// <summary>
    /// Set by main's windowed path once construction succeeds; it keeps its default null when main
    /// takes the batch path.
    /// </summary>
    public unsafe static PROJECT1Doc* doc;

    /// <summary>
    /// Holds the UI that main created; DocSetUI also copies the same pointer into the document at
    /// offset 12.
    /// </summary>
    public unsafe static PROJECT1UI* ui;
}

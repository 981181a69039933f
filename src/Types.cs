using System.Runtime.InteropServices;

// The classes of the 32-bit program that src/Module.cs only reaches through pointers and fixed
// offsets: opaque, each with the size that its offsets imply (1 where the class is empty).

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct nothrow_t { }
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct basic_string { }
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct basic_ostream
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct sentry { }
    }
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct set
    {
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct iterator { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct const_iterator { }
    }
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct _Tree_nod
    {
        [StructLayout(LayoutKind.Sequential, Size = 20)] internal struct _Node { }
    }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct char_allocator { }
    [StructLayout(LayoutKind.Sequential, Size = 52)] internal struct basic_ios { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct basic_streambuf { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct int_allocator { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct less { }
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct _String_val { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct _Tree_val { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct node_allocator { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct node_pointer_allocator { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct _Tree_ptr { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Tset_traits { }
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct ios_base { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct locale { }
    [StructLayout(LayoutKind.Sequential, Size = 40)] internal struct logic_error { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Lockit { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Mutex { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _String_base { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Timevec { }
}

[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _iobuf { }
[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _s__ThrowInfo { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct exception { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct type_info { }

/// <summary>
/// Width, height and bands. Passed by value to ImageCreate, so it has real fields: a struct with
/// none is not passed in registers the way the native side expects.
/// </summary>
internal struct CShape
{
    private int width, height, bands;
}

[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CRefCntMem { }
[StructLayout(LayoutKind.Sequential, Size = 52)] internal struct CImage { }
[StructLayout(LayoutKind.Sequential, Size = 52)] internal struct CFloatImage { }
[StructLayout(LayoutKind.Sequential, Size = 52)] internal struct CIntImage { }
[StructLayout(LayoutKind.Sequential, Size = 52)] internal struct CByteImage { }

[StructLayout(LayoutKind.Sequential, Size = 60)] internal struct Fl_Widget { }
[StructLayout(LayoutKind.Sequential, Size = 60)] internal struct Fl_Group { }
[StructLayout(LayoutKind.Sequential, Size = 132)] internal struct Fl_Window { }
[StructLayout(LayoutKind.Sequential, Size = 132)] internal struct Fl_Double_Window { }
[StructLayout(LayoutKind.Sequential, Size = 60)] internal struct Fl_Menu_ { }
[StructLayout(LayoutKind.Sequential, Size = 60)] internal struct Fl_Menu_Bar { }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct Fl_Menu_Item { }
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct Fl_Image { }
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct Fl_Shared_Image { }
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct Fl_RGB_Image { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct PROJECT1Doc { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct PROJECT1UI { }
[StructLayout(LayoutKind.Sequential, Size = 136)] internal struct ImageView { }

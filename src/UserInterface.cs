using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module
{
    /// <summary>
    /// The UI's constructor: the main window (its user data is the UI, which the callbacks find
    /// through the menu bar's parent), the menu bar, and the query and result views side by side.
    /// </summary>
    public unsafe static PROJECT1UI* UICreate(PROJECT1UI* ui)
    {
        Fl_Window* window;
        fixed (byte* title = "Edge Detection\0"u8)
        {
            window = WindowCreate((Fl_Window*)@new(132u), 100, 100, 815, 435, (sbyte*)title);
        }
        *(int*)((nint)ui + 4) = (int)window;
        WidgetUserData((Fl_Widget*)window, ui);
        Fl_Menu_* menuBar = MenuBarCreate((Fl_Menu_*)@new(60u), 0, 0, 815, 25, null);
        *(int*)((nint)ui + 8) = (int)menuBar;

        Fl_Menu_Item* items = (Fl_Menu_Item*)@new(11u * 28u);
        MenuItemSet(items, 0, "&File", null, 0, 0x40);
        MenuItemSet(items, 1, "&Load Image...", &LoadImageChosen, 0, 0);
        MenuItemSet(items, 2, "E&xit", &ExitChosen, 0, 0);
        MenuItemSet(items, 4, "&Step", null, 0, 0x40);
        MenuItemSet(items, 5, "1 Smooth", &StepChosen, 1, 8);
        MenuItemSet(items, 6, "2 Gradient", &StepChosen, 2, 8);
        MenuItemSet(items, 7, "3 Thin", &StepChosen, 3, 8);
        MenuItemSet(items, 8, "4 Edges", &StepChosen, 4, 8 | 4);
        // Items 3, 9 and 10 stay zero: the ends of File, of Step and of the menu.
        MenuSetItems(menuBar, items);

        *(int*)((nint)ui + 12) = (int)ImageViewCreate((ImageView*)@new(136u), 5, 30, 400, 400);
        *(int*)((nint)ui + 16) = (int)ImageViewCreate((ImageView*)@new(136u), 410, 30, 400, 400);
        GroupEnd((Fl_Group*)window);
        return ui;
    }

    /// <summary>
    /// Text, callback, user data, flags and the normal label size (14); the other fields are
    /// left as new gives them, zero.
    /// </summary>
    public unsafe static void MenuItemSet(Fl_Menu_Item* items, int index, string text, delegate* unmanaged[Cdecl]<Fl_Widget*, void*, void> callback, int userData, int flags)
    {
        nint item = (nint)items + 28 * index;
        *(int*)item = (int)LowMemoryString(text);
        *(int*)(item + 8) = callback != null ? (int)NativeEntry(callback) : 0;
        *(int*)(item + 12) = userData;
        *(int*)(item + 16) = flags;
        *(byte*)(item + 22) = 14;
    }

    /// <summary>
    /// A copy of text in a block from new, so that its address fits a 32-bit field.
    /// </summary>
    public unsafe static sbyte* LowMemoryString(string text)
    {
        sbyte* copy = (sbyte*)@new((uint)text.Length + 1u);
        for (int index = 0; index < text.Length; index++)
        {
            copy[index] = (sbyte)text[index];
        }
        copy[text.Length] = 0;
        return copy;
    }

    /// <summary>
    /// How the native side gets a C# entry: a block from new that holds the function pointer.
    /// </summary>
    public unsafe static void** NativeEntry(void* function)
    {
        void** block = (void**)@new(8u);
        *block = function;
        return block;
    }

    /// <summary>
    /// An Fl_Double_Window with an empty image slot, whose vtable slot points at a table holding
    /// its draw().
    /// </summary>
    public unsafe static ImageView* ImageViewCreate(ImageView* view, int x, int y, int w, int h)
    {
        WindowCreate((Fl_Window*)view, x, y, w, h, null);
        WidgetSetType((Fl_Widget*)view, 0xF1);
        ImageViewSetImage(view, null);
        *(int*)view = (int)NativeEntry((delegate* unmanaged[Cdecl]<ImageView*, void>)&ImageViewDraw);
        GroupEnd((Fl_Group*)view);
        return view;
    }

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    public unsafe static void ImageViewDraw(ImageView* view)
    {
        Fl_Image* image = (Fl_Image*)(*(int*)((nint)view + 132));
        // A window draws in its own coordinates, so the image starts at its corner.
        if (image != null)
        {
            ImageDraw(image, 0, 0);
        }
    }

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    public unsafe static void LoadImageChosen(Fl_Widget* menu, void* data)
    {
        PROJECT1UI* owner = (PROJECT1UI*)WidgetUserData((Fl_Widget*)WidgetParent(menu));
        fixed (byte* title = "Load Image\0"u8, pattern = "Image Files (*.{png,jpg,jpeg,bmp,pbm,pgm,ppm,pnm,gif})\0"u8)
        {
            sbyte* name = fl_file_chooser((sbyte*)title, (sbyte*)pattern, null, 0);
            if (name != null)
            {
                DocLoadImage((PROJECT1Doc*)(*(int*)owner), name);
            }
        }
    }

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    public unsafe static void ExitChosen(Fl_Widget* menu, void* data)
    {
        exit(0);
    }

    /// <summary>
    /// The Step items' callback; the item's user data is its step.
    /// </summary>
    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    public unsafe static void StepChosen(Fl_Widget* menu, void* data)
    {
        PROJECT1UI* owner = (PROJECT1UI*)WidgetUserData((Fl_Widget*)WidgetParent(menu));
        PROJECT1Doc* document = (PROJECT1Doc*)(*(int*)owner);
        DocSetStep(document, (int)data);
        DocRecompute(document);
    }

    /// <summary>
    /// Makes the file the query image in place of the last one; a file FLTK can't read changes
    /// nothing.
    /// </summary>
    public unsafe static void DocLoadImage(PROJECT1Doc* document, sbyte* name)
    {
        Fl_Shared_Image* image = SharedImageGet(name, 0, 0);
        if (image == null)
        {
            return;
        }
        if (*(int*)document != 0)
        {
            SharedImageRelease((Fl_Shared_Image*)(*(int*)document));
        }
        *(int*)document = (int)image;
        DocRecompute(document);
    }

    /// <summary>
    /// The result at the document's step, as an RGB image in the block at offset 4 (made once,
    /// then given each new image), shown beside the query image.
    /// </summary>
    public unsafe static void DocRecompute(PROJECT1Doc* document)
    {
        Fl_Image* query = (Fl_Image*)(*(int*)document);
        if (query == null)
        {
            return;
        }
        CByteImage edges;
        EdgesCompute(&edges, query, *(int*)((nint)document + 8));
        Fl_RGB_Image* result = *(int*)((nint)document + 4) != 0 ? (Fl_RGB_Image*)(*(int*)((nint)document + 4)) : (Fl_RGB_Image*)@new(32u);
        RGBImageCreate(result, BytePixel(&edges, 0, 0, 0), ImageWidth(query), ImageHeight(query), 1, *(int*)((nint)(&edges) + 40));
        ByteImageDestroy(&edges);
        *(int*)((nint)document + 4) = (int)result;

        PROJECT1UI* owner = (PROJECT1UI*)(*(int*)((nint)document + 12));
        if (owner != null)
        {
            UISetImages(owner, query, (Fl_Image*)result);
            WidgetRedraw((Fl_Widget*)(*(int*)((nint)owner + 12)));
            WidgetRedraw((Fl_Widget*)(*(int*)((nint)owner + 16)));
        }
    }
}

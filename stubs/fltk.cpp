// Stand-in for FLTK 1.1 as the 32-bit program called it, handed on to FLTK 1.3. The program keeps
// its objects in 32-bit blocks from new (layouts in ../shared/DESIGN.md); each block it passes is
// backed by a real widget or image, found through a map, and the fields it reads are written back.
#include <FL/Fl.H>
#include <FL/Fl_Double_Window.H>
#include <FL/Fl_File_Chooser.H>
#include <FL/Fl_Menu_Bar.H>
#include <FL/Fl_Pixmap.H>
#include <FL/Fl_Shared_Image.H>
#include <map>
#include <stdint.h>
#include <string.h>

#define FIELD32(block, offset) (*(uint32_t *)((char *)(block) + (offset)))
#define FIELD16(block, offset) (*(int16_t *)((char *)(block) + (offset)))
#define FIELD8(block, offset) (*(uint8_t *)((char *)(block) + (offset)))
#define ADDRESS(value) ((void *)(uintptr_t)(value))

extern "C" void *new_block(unsigned int size) __asm__("new");
extern "C" void delete_block(void *block) __asm__("delete");

static std::map<void *, Fl_Widget *> widgetOfBlock;
static std::map<Fl_Widget *, void *> blockOfWidget;
static std::map<void *, Fl_Image *> imageOfBlock;  // what draw(x, y) draws
static std::map<void *, Fl_Image *> pixelsOfBlock; // an RGB copy of a pixmap (GIF, XPM), owned here

// Parent, position, size, type and box, as the program's inline accessors read them.
static void mirrorWidget(void *block, Fl_Widget *widget)
{
    FIELD32(block, 4) = (uint32_t)(uintptr_t)blockOfWidget[widget->parent()];
    FIELD16(block, 16) = (int16_t)widget->x();
    FIELD16(block, 18) = (int16_t)widget->y();
    FIELD16(block, 20) = (int16_t)widget->w();
    FIELD16(block, 22) = (int16_t)widget->h();
    FIELD8(block, 56) = widget->type();
    FIELD8(block, 58) = (uint8_t)widget->box();
}

static void backBlock(void *block, Fl_Widget *widget)
{
    widgetOfBlock[block] = widget;
    blockOfWidget[widget] = block;
    mirrorWidget(block, widget);
}

// w, h, d, ld and count as ints, and data() at 24 as a native pointer.
static void mirrorImage(void *block, Fl_Image *image)
{
    FIELD32(block, 4) = image->w();
    FIELD32(block, 8) = image->h();
    FIELD32(block, 12) = image->d();
    FIELD32(block, 16) = image->ld();
    FIELD32(block, 20) = image->count();
    *(const char *const **)((char *)block + 24) = image->data();
}

// A window whose draw() also calls the entry of the block's table at offset 0, if it has one:
// that is how ImageView's draw() runs.
class BlockWindow : public Fl_Double_Window {
public:
    BlockWindow(void *block, int x, int y, int w, int h, const char *label)
        : Fl_Double_Window(x, y, w, h), block(block)
    {
        copy_label(label);
        type(FL_WINDOW); // what the Fl_Window constructor sets; ImageView sets its own
    }
    void draw()
    {
        Fl_Double_Window::draw();
        uint32_t table = FIELD32(block, 0);
        if (table)
            (*(void (**)(void *))ADDRESS(table))(block);
    }

private:
    void *block;
};

// Every translated item with a callback comes here with its 28-byte original as user data; the
// original's callback field is a block holding the C# entry.
static void callMenuItem(Fl_Widget *menu, void *original)
{
    void (*entry)(void *, void *) = *(void (**)(void *, void *))ADDRESS(FIELD32(original, 8));
    entry(blockOfWidget[menu], ADDRESS(FIELD32(original, 12)));
}

extern "C" {

void register_images() __asm__("fl_register_images");
void register_images() { fl_register_images(); }

char *file_chooser(const char *message, const char *pattern, const char *name, int relative) __asm__("fl_file_chooser");
char *file_chooser(const char *message, const char *pattern, const char *name, int relative)
{
    return fl_file_chooser(message, pattern, name, relative);
}

void *WindowCreate(void *block, int x, int y, int w, int h, const char *label)
{
    backBlock(block, new BlockWindow(block, x, y, w, h, label));
    return block;
}

void *MenuBarCreate(void *block, int x, int y, int w, int h, const char *label)
{
    Fl_Menu_Bar *menu = new Fl_Menu_Bar(x, y, w, h);
    menu->copy_label(label);
    backBlock(block, menu);
    return block;
}

void MenuSetItems(void *block, char *items)
{
    int count = 0;
    for (int depth = 0;; count++) {
        char *item = items + 28 * count;
        if (FIELD32(item, 0) == 0 && depth-- == 0)
            break;
        if (FIELD32(item, 0) != 0 && (FIELD32(item, 16) & FL_SUBMENU))
            depth++;
    }
    Fl_Menu_Item *menu = new Fl_Menu_Item[count + 1]();
    for (int index = 0; index <= count; index++) {
        char *item = items + 28 * index;
        menu[index].text = (const char *)ADDRESS(FIELD32(item, 0));
        menu[index].shortcut_ = (int)FIELD32(item, 4);
        menu[index].callback_ = FIELD32(item, 8) ? callMenuItem : 0;
        menu[index].user_data_ = FIELD32(item, 8) ? (void *)item : ADDRESS(FIELD32(item, 12));
        menu[index].flags = (int)FIELD32(item, 16);
        menu[index].labeltype_ = FIELD8(item, 20);
        menu[index].labelfont_ = FIELD8(item, 21);
        menu[index].labelsize_ = FIELD8(item, 22);
        menu[index].labelcolor_ = FIELD32(item, 24);
    }
    ((Fl_Menu_ *)widgetOfBlock[block])->menu(menu);
}

void GroupEnd(void *block)
{
    Fl_Widget *group = widgetOfBlock[block];
    ((Fl_Group *)group)->end();
    mirrorWidget(block, group);
}

void WidgetShow(void *block)
{
    Fl_Widget *widget = widgetOfBlock[block];
    widget->type(FIELD8(block, 56));
    widget->box((Fl_Boxtype)FIELD8(block, 58));
    widget->show();
}

void WidgetRedraw(void *block) { widgetOfBlock[block]->redraw(); }

int FlRun() { return Fl::run(); }

int FlVisual(int mode) { return Fl::visual(mode); }

void *SharedImageGet(const char *name, int w, int h)
{
    Fl_Shared_Image *image = Fl_Shared_Image::get(name, w, h);
    if (!image)
        return 0;
    void *block = new_block(32);
    imageOfBlock[block] = image;
    Fl_Image *pixels = image;
    if (image->count() > 1) { // pixmap data is text: hand the program RGB pixels instead
        Fl_Pixmap pixmap(image->data());
        pixels = pixelsOfBlock[block] = new Fl_RGB_Image(&pixmap);
    }
    mirrorImage(block, pixels);
    return block;
}

void SharedImageRelease(void *block)
{
    ((Fl_Shared_Image *)imageOfBlock[block])->release();
    imageOfBlock.erase(block);
    delete pixelsOfBlock[block];
    pixelsOfBlock.erase(block);
    delete_block(block);
}

// Fl_RGB_Image(bits, w, h, d, ld) over a copy of the bits, so the image owns them. A block that
// already backs an image is given the new one in its place.
void *RGBImageCreate(void *block, const unsigned char *bits, int w, int h, int d, int ld)
{
    delete imageOfBlock[block];
    int lineSize = ld ? ld : w * d;
    unsigned char *copy = new unsigned char[w * d * h];
    for (int y = 0; y < h; y++)
        memcpy(copy + y * w * d, bits + y * lineSize, w * d);
    Fl_RGB_Image *image = new Fl_RGB_Image(copy, w, h, d);
    image->alloc_array = 1;
    imageOfBlock[block] = image;
    mirrorImage(block, image);
    return block;
}

void ImageDraw(void *block, int x, int y) { imageOfBlock[block]->draw(x, y); }
}

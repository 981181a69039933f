using System.IO;
using Xunit;

// Builds the document and the UI as main does, without showing them (no display is needed).
public unsafe class WindowTests
{
    private static PROJECT1UI* NewWindow()
    {
        Module.fl_register_images();
        PROJECT1Doc* document = Module.DocCreate((PROJECT1Doc*)Module.@new(16u));
        PROJECT1UI* ui = Module.UICreate((PROJECT1UI*)Module.@new(20u));
        Module.UISetDocument(ui, document);
        Module.DocSetUI(document, ui);
        return ui;
    }

    private static Fl_Image* ViewImage(PROJECT1UI* ui, int slot) => (Fl_Image*)(*(int*)(*(int*)((nint)ui + slot) + 132));

    private static void Load(PROJECT1UI* ui, string path)
    {
        fixed (byte* name = System.Text.Encoding.UTF8.GetBytes(path + "\0"))
        {
            Module.DocLoadImage((PROJECT1Doc*)(*(int*)ui), (sbyte*)name);
        }
    }

    private static string SquareImage() => EdgeTests.WriteImage("window.pgm", 20, 10, (5, 3, 15, 7, 200));

    [Fact]
    public void LoadingShowsTheImageAndItsEdgesSideBySide()
    {
        PROJECT1UI* ui = NewWindow();
        Assert.True(ViewImage(ui, 12) == null && ViewImage(ui, 16) == null);
        Load(ui, SquareImage());
        Fl_Image* query = ViewImage(ui, 12), result = ViewImage(ui, 16);
        // Left the document's query image, right its result.
        Assert.True(query != null && query == (Fl_Image*)(*(int*)(*(int*)ui)));
        Assert.Equal(20, Module.ImageWidth(query));
        Assert.Equal(20, Module.ImageWidth(result));
        Assert.Equal(10, Module.ImageHeight(result));

        // A file FLTK can't read changes nothing.
        Load(ui, Path.Combine(Path.GetTempPath(), "no-such-image.png"));
        Assert.True(ViewImage(ui, 12) == query && ViewImage(ui, 16) == result);
    }

    [Fact]
    public void ChoosingAStepRecomputesTheResult()
    {
        PROJECT1UI* ui = NewWindow();
        Load(ui, SquareImage());
        byte* pixels = (byte*)Module.ImageData(ViewImage(ui, 16))[0];
        byte[] edges = new System.ReadOnlySpan<byte>(pixels, 200).ToArray();

        // As FLTK calls the "2 Gradient" item: with the menu bar and the item's user data.
        delegate* unmanaged[Cdecl]<Fl_Widget*, void*, void> stepChosen = &Module.StepChosen;
        stepChosen((Fl_Widget*)(*(int*)((nint)ui + 8)), (void*)2);

        byte[] gradient = new System.ReadOnlySpan<byte>((byte*)Module.ImageData(ViewImage(ui, 16))[0], 200).ToArray();
        Assert.NotEqual(edges, gradient);
        Assert.Contains(gradient, value => value > 0 && value < 255);
    }
}

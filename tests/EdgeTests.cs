using System;
using System.IO;
using System.Linq;
using Xunit;

// The native side (FLTK, the low-memory region) is one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EdgeTests
{
    private static readonly string Folder = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// A binary PGM (a PPM, with the three channels alike, when the name says .ppm) of the given
    /// size, black but for rectangles of the given brightness.
    /// </summary>
    internal static string WriteImage(string name, int width, int height, params (int left, int top, int right, int bottom, byte value)[] rectangles)
    {
        var pixels = new byte[width * height];
        foreach (var (left, top, right, bottom, value) in rectangles)
        {
            for (int y = top; y < bottom; y++)
            {
                Array.Fill(pixels, value, y * width + left, right - left);
            }
        }
        string path = Path.Combine(Folder, name);
        bool colour = name.EndsWith(".ppm");
        byte[] header = System.Text.Encoding.ASCII.GetBytes($"P{(colour ? 6 : 5)}\n{width} {height}\n255\n");
        File.WriteAllBytes(path, header.Concat(colour ? pixels.SelectMany(value => new[] { value, value, value }) : pixels).ToArray());
        return path;
    }

    // The program's own start, which hands argv on to Module.main.
    private static int RunMain(params string[] args) => Program.Main(args);

    /// <summary>Runs the batch job and returns the PGM's pixels, rows of 24.</summary>
    private static byte[] Edges(string input, string step)
    {
        string output = Path.Combine(Folder, "edges" + step + ".pgm");
        Assert.Equal(0, RunMain(input, output, step));
        byte[] file = File.ReadAllBytes(output);
        Assert.Equal("P5\n24 24\n255\n", System.Text.Encoding.ASCII.GetString(file, 0, 13));
        return file[13..];
    }

    [Fact]
    public void BatchJobWritesTheSquaresOutline()
    {
        string input = WriteImage("square.ppm", 24, 24, (8, 8, 16, 16, 255));
        string output = Path.Combine(Folder, "square-edges.pgm");
        Assert.Equal(0, RunMain(input, output));
        byte[] pixels = File.ReadAllBytes(output)[13..];
        // Each side of the square, across its middle, is marked on one of the two pixels at its border.
        Assert.Equal(255, Math.Max(pixels[11 * 24 + 7], pixels[11 * 24 + 8]));
        Assert.Equal(255, Math.Max(pixels[11 * 24 + 15], pixels[11 * 24 + 16]));
        Assert.Equal(255, Math.Max(pixels[7 * 24 + 11], pixels[8 * 24 + 11]));
        Assert.Equal(255, Math.Max(pixels[15 * 24 + 11], pixels[16 * 24 + 11]));
        Assert.Equal(0, pixels[0]);
        Assert.Equal(0, pixels[11 * 24 + 11]);
    }

    [Fact]
    public void BatchJobRefusesWhatItCannotDo()
    {
        string input = WriteImage("refused.pgm", 24, 24, (8, 8, 16, 16, 255));
        Assert.Equal(1, RunMain(input));
        Assert.Equal(1, RunMain(input, Path.Combine(Folder, "never.pgm"), "5"));
        File.WriteAllText(Path.Combine(Folder, "text.png"), "not an image");
        Assert.Equal(1, RunMain(Path.Combine(Folder, "text.png"), Path.Combine(Folder, "never.pgm")));
        Assert.Equal(1, RunMain(input, Path.Combine(Folder, "no-such-folder", "never.pgm")));
        Assert.False(File.Exists(Path.Combine(Folder, "never.pgm")));
    }

    [Fact]
    public void EachStepWritesItsStage()
    {
        // Below, a ramp from 255 to 25 left to right, whose top edge fades from strong to weak;
        // above, a dim square whose edges are weak throughout.
        var ramp = Enumerable.Range(0, 24).Select(x => (x, 12, x + 1, 24, (byte)(255 - 10 * x)));
        string input = WriteImage("ramp.pgm", 24, 24, ramp.Append((14, 1, 21, 7, (byte)40)).ToArray());
        byte[] smoothed = Edges(input, "1"), gradient = Edges(input, "2"), thin = Edges(input, "3"), edges = Edges(input, "4");
        Assert.Equal(40, smoothed[3 * 24 + 17]);
        Assert.Contains(smoothed, value => value > 0 && value < 255);
        Assert.Equal(255, gradient.Max());
        Assert.True(thin.Count(value => value > 0) < gradient.Count(value => value > 0) / 2);
        Assert.All(edges, value => Assert.True(value == 0 || value == 255));
        // Hysteresis: the ramp's edge stays to its weak end, joined to the strong part; the
        // square's is dropped, though thinning kept it.
        Assert.InRange(Math.Max(thin[11 * 24 + 22], thin[12 * 24 + 22]), 25, 59);
        Assert.Equal(255, Math.Max(edges[11 * 24 + 22], edges[12 * 24 + 22]));
        Assert.Equal(255, Math.Max(edges[11 * 24], edges[12 * 24]));
        Assert.Contains(thin.Take(9 * 24), value => value > 0);
        Assert.All(edges.Take(9 * 24), value => Assert.Equal(0, value));
    }
}

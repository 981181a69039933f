using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

// The native side (FLTK, the low-memory region) is one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class EdgeTests
{
    private static readonly string Folder = Directory.CreateTempSubdirectory().FullName;

    /// <summary>A binary PGM of the given size, black but for squares of the given brightness.</summary>
    private static string WriteImage(string name, int width, int height, params (int left, int top, int size, byte value)[] squares)
    {
        var pixels = new byte[width * height];
        foreach (var (left, top, size, value) in squares)
        {
            for (int y = top; y < top + size; y++)
            {
                Array.Fill(pixels, value, y * width + left, size);
            }
        }
        string path = Path.Combine(Folder, name);
        File.WriteAllBytes(path, System.Text.Encoding.ASCII.GetBytes($"P5\n{width} {height}\n255\n").Concat(pixels).ToArray());
        return path;
    }

    private static int RunMain(params string[] args)
    {
        sbyte** argv = stackalloc sbyte*[args.Length + 2];
        argv[0] = (sbyte*)Marshal.StringToCoTaskMemUTF8("Program");
        for (int index = 0; index < args.Length; index++)
        {
            argv[index + 1] = (sbyte*)Marshal.StringToCoTaskMemUTF8(args[index]);
        }
        return Module.main(args.Length + 1, argv);
    }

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
        string input = WriteImage("square.pgm", 24, 24, (8, 8, 8, 255));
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
        string input = WriteImage("refused.pgm", 24, 24, (8, 8, 8, 255));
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
        // A bright square, and a dim one whose edges stay below the strong threshold.
        string input = WriteImage("two.pgm", 24, 24, (2, 2, 8, 255), (14, 14, 8, 40));
        byte[] smoothed = Edges(input, "1"), gradient = Edges(input, "2"), thin = Edges(input, "3"), edges = Edges(input, "4");
        Assert.Equal(255, smoothed[5 * 24 + 5]);
        Assert.Contains(smoothed, value => value > 0 && value < 255);
        Assert.Equal(255, gradient.Max());
        Assert.True(thin.Count(value => value > 0) < gradient.Count(value => value > 0) / 2);
        Assert.All(edges, value => Assert.True(value == 0 || value == 255));
        // Hysteresis: the bright square's outline stays, the dim one's is dropped though thinning kept it.
        Assert.Equal(255, Math.Max(edges[5 * 24 + 1], edges[5 * 24 + 2]));
        Assert.True(thin.Skip(12 * 24).Any(value => value > 0));
        Assert.All(edges.Skip(12 * 24), value => Assert.Equal(0, value));
    }
}

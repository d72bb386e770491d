// Tests of the face tool example, FaceTool's detection on Debian's OpenCV and dlib, LandmarkUtil's smoothing rule.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OpenCVForUnity;
using UnityEngine;
using Xunit;
using Rect = UnityEngine.Rect;

/// <summary>
/// Each test starts from StandIn.Reset and runs detection on the same astronaut photo, found from
/// the solution folder.
/// </summary>
public class FaceTests
{
    public FaceTests()
    {
        StandIn.Reset();
    }

    internal static string FacePhoto()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "RainbowLensSelfie.sln")))
        {
            // TrimEnd drops the trailing slash so GetDirectoryName moves up a level instead of
            // only removing the slash; if no ancestor holds the solution, the walk reaches the
            // root, GetDirectoryName gives null and Path.Combine throws.
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        }
        return Path.Combine(dir, "tests", "data", "astronaut.png");
    }

    static Texture2D Load(string path)
    {
        // LoadImage replaces the 2 by 2 size with the file's own size.
        var t = new Texture2D(2, 2);
        t.LoadImage(File.ReadAllBytes(path));
        return t;
    }

    static Mat FaceMat()
    {
        Texture2D t = Load(FacePhoto());
        // Rows take the image height and columns its width, with four 8-bit channels for the
        // texture's RGBA.
        var m = new Mat(t.height, t.width, CvType.CV_8UC4);
        OpenCVForUnity.Utils.texture2DToMat(t, m);
        return m;
    }

    static void InitTool()
    {
        FaceTool.Init(OpenCVForUnity.Utils.getFilePath(C.CASCADE_FILE), DlibFaceLandmarkDetector.Utils.getFilePath(C.LANDMARK_FILE_NAME));
    }

    internal static string RunExample(Texture2D image)
    {
        // Removed first so the no-face test can tell that the example wrote nothing.
        File.Delete("test.png");
        var ex = new GameObject("Example").AddComponent<example>();
        ex.inputImage = image;
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // The example's console output is captured and returned; finally restores the real console
        // even if a frame throws.
        Console.SetOut(log);
        try
        {
            // The two GUI clicks go into separate frames, so the tool is initialised before
            // detection.
            StandIn.GuiClicks.Add("Init Tool");
            StandIn.Frame();
            StandIn.GuiClicks.Add("Detect Face LandeMark");
            StandIn.Frame();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Empty(StandIn.Exceptions);
        return log.ToString();
    }

    [Fact]
    public void ExampleMarksTheLandmarksGreenAndWritesTestPng()
    {
        InitTool();
        List<Vector2> points = FaceTool.DetectFaceLandmark(FaceMat()).Single();
        Texture2D image = Load(FacePhoto());
        string[] lines = RunExample(image).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        // The log holds 68 on its first line and 69 non-empty lines in all.
        Assert.Equal("68", lines[0].Trim());
        Assert.Equal(69, lines.Length);
        foreach (Vector2 p in points)
        {
            // GetPixel counts rows from the bottom, so landmark y is flipped against the image
            // height.
            Assert.Equal(Color.green, image.GetPixel((int)p.x, image.height - (int)p.y));
        }
        Texture2D written = Load("test.png");
        Assert.Equal(Color.green, written.GetPixel((int)points[30].x, image.height - (int)points[30].y));
    }

    [Fact]
    public void ExampleOnAnImageWithoutAFaceLogsNotDetectFace()
    {
        Assert.Contains("not detect face", RunExample(new Texture2D(256, 256)));
        Assert.False(File.Exists("test.png"));
    }

    [Fact]
    public void HaarPathFindsTheFaceMovedDownByATenth()
    {
        InitTool();
        Mat mat = FaceMat();
        Rect face = FaceTool.DetectFace(mat, false).Single();
        var cascade = new CascadeClassifier(OpenCVForUnity.Utils.getFilePath(C.CASCADE_FILE));
        using Mat gray = new Mat(), eq = new Mat();
        using var found = new MatOfRect();
        Imgproc.cvtColor(mat, gray, Imgproc.COLOR_RGBA2GRAY);
        Imgproc.equalizeHist(gray, eq);
        // Repeats the Haar pass by hand: grayscale, equalised histogram, scale step 1.1, two
        // neighbours and a smallest face of 15% of 512, that is 76.8 pixels.
        cascade.detectMultiScale(eq, found, 1.1, 2, Objdetect.CASCADE_SCALE_IMAGE, new Size(512 * 0.15, 512 * 0.15), new Size());
        OpenCVForUnity.Rect raw = found.toList().Single();
        // The expected rect is the raw hit moved down by a tenth of its height, truncated: a
        // 100-high hit moves down 10.
        Assert.Equal(new Rect(raw.x, raw.y + (int)(raw.height * 0.1f), raw.width, raw.height), face);
        Assert.True(face.Contains(new Vector2(225, 125)), face.ToString());
    }

    [Fact]
    public void DlibPathFindsTheFace()
    {
        InitTool();
        Rect face = FaceTool.DetectFace(FaceMat(), true).Single();
        Assert.True(face.Contains(new Vector2(225, 125)) && face.width > 60 && face.width < 140, face.ToString());
    }

    [Fact]
    public void DetectFaceLandmarkGives68PointsInsideTheFace()
    {
        InitTool();
        Mat mat = FaceMat();
        Rect face = FaceTool.DetectFace(mat, false).Single();
        List<Vector2> points = FaceTool.DetectFaceLandmark(mat).Single();
        Assert.Equal(68, points.Count);
        float m = face.height * 0.1f;
        // The face rect grown by a tenth of its height on every side.
        var box = new Rect(face.x - m, face.y - m, face.width + 2 * m, face.height + 2 * m);
        Assert.All(points, p => Assert.True(box.Contains(p), p + " outside " + box));
        // In the usual 68-point layout 8 is the chin, 30 the nose tip and 0 and 16 the jaw ends,
        // so the chin lies below the nose and the jaw's right end lies right of its left end.
        Assert.True(points[8].y > points[30].y && points[16].x > points[0].x);
    }

    [Fact]
    public void SmoothLandmarkWeighsTheLastFourFramesOfOneFace()
    {
        // A random key keeps history from other runs out of face a; b is a second face whose calls
        // are interleaved with a's.
        int a = Guid.NewGuid().GetHashCode(), b = a + 1;
        float[] xs = { 10, 20, 40, 80, 160 };
        // Weights 1, 0.5, 0.3 and 0.2 go newest first over at most four frames, divided by the sum
        // of the weights used; the fifth frame drops 10: (160 + 40 + 12 + 4) / 2 = 108.
        float[][] expected =
        {
            new[] { 10f },
            new[] { (20 * 1f + 10 * .5f) / 1.5f },
            new[] { (40 * 1f + 20 * .5f + 10 * .3f) / 1.8f },
            new[] { (80 * 1f + 40 * .5f + 20 * .3f + 10 * .2f) / 2f },
            new[] { (160 * 1f + 80 * .5f + 40 * .3f + 20 * .2f) / 2f },
        };
        for (int i = 0; i < xs.Length; i++)
        {
            Vector2 got = LandmarkUtil.SmoothLandmark(a, new List<Vector2> { new Vector2(xs[i], 1) }).Single();
            Assert.Equal(expected[i][0], got.x, 3);
            Assert.Equal(1f, got.y, 3);
            // Face b always gets 7 back, so a's history never mixes into b's, and b's calls leave
            // a's sequence intact.
            Assert.Equal(7f, LandmarkUtil.SmoothLandmark(b, new List<Vector2> { new Vector2(7, 7) }).Single().x, 3);
        }
    }
}

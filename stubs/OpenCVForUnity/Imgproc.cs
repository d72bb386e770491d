// Replacement of OpenCVForUnity's Imgproc, Objdetect and CascadeClassifier handing the work to Debian's OpenCV through stubs/native.
using System;

namespace OpenCVForUnity
{
    public static class Imgproc
    {
        public const int COLOR_RGBA2GRAY = 11;

        public static void cvtColor(Mat src, Mat dst, int code)
        {
            byte[] output = new byte[src.rows() * src.cols() * 4];
            int channels = Native.Check(Native.rls_cvt_color(src.pixels, src.rows(), src.cols(), src.channels(), code, output, output.Length));
            Array.Resize(ref output, src.rows() * src.cols() * channels);
            dst.create(src.rows(), src.cols(), channels);
            dst.pixels = output;
        }

        public static void equalizeHist(Mat src, Mat dst)
        {
            byte[] output = new byte[src.rows() * src.cols()];
            Native.Check(Native.rls_equalize_hist(src.pixels, src.rows(), src.cols(), src.channels(), output));
            dst.create(src.rows(), src.cols(), 1);
            dst.pixels = output;
        }
    }

    public static class Objdetect
    {
        public const int CASCADE_SCALE_IMAGE = 2;
    }

    public class CascadeClassifier
    {
        IntPtr handle;

        public CascadeClassifier(string filename)
        {
            // A file that fails to load throws here, unlike OpenCV, whose constructor leaves the
            // classifier empty so that empty() returns true.
            handle = Native.Check(Native.rls_cascade_load(filename), "CascadeClassifier cannot load " + filename);
        }

        ~CascadeClassifier()
        {
            Native.rls_cascade_free(handle);
        }

        public void detectMultiScale(Mat image, MatOfRect objects, double scaleFactor, int minNeighbors, int flags, Size minSize, Size maxSize)
        {
            // At most 256 rects are kept here; OpenCV's detectMultiScale returns them all.
            int[] found = new int[4 * 256];
            int n = Native.Check(Native.rls_cascade_detect(handle, image.pixels, image.rows(), image.cols(), scaleFactor, minNeighbors, flags,
                (int)minSize.width, (int)minSize.height, (int)maxSize.width, (int)maxSize.height, found, 256));
            objects.rects.Clear();
            for (int i = 0; i < Math.Min(n, 256); i++)
            {
                objects.rects.Add(new Rect(found[i * 4], found[i * 4 + 1], found[i * 4 + 2], found[i * 4 + 3]));
            }
        }
    }
}

// Replacement of OpenCVForUnity's Mat, MatOfRect, CvType, Size and Rect: 8-bit pixels in managed memory, top row first, channels interleaved.
using System;
using System.Collections.Generic;

namespace OpenCVForUnity
{
    public class Mat : IDisposable
    {
        int nRows, nCols, nChannels = 1;
        public byte[] pixels = new byte[0];

        public Mat()
        {
        }

        public Mat(int rows, int cols, int type)
        {
            // The depth bits of type are dropped, so every Mat here holds bytes. The channel count
            // follows OpenCV's packing: for example, CV_8UC4 = 24 gives (24 >> 3) + 1 = 4
            // channels.
            create(rows, cols, (type >> 3) + 1);
        }

        public int rows()
        {
            return nRows;
        }

        public int cols()
        {
            return nCols;
        }

        public int channels()
        {
            return nChannels;
        }

        internal void create(int rows, int cols, int channels)
        {
            if (pixels.Length != rows * cols * channels)
            {
                pixels = new byte[rows * cols * channels];
            }
            nRows = rows;
            nCols = cols;
            nChannels = channels;
        }

        public void Dispose()
        {
            pixels = new byte[0];
            nRows = nCols = 0;
        }
    }

    public class MatOfRect : IDisposable
    {
        internal List<Rect> rects = new List<Rect>();

        public List<Rect> toList()
        {
            return new List<Rect>(rects);
        }

        public void Dispose()
        {
            rects.Clear();
        }
    }

    public static class CvType
    {
        public const int CV_8UC1 = 0;
        public const int CV_8UC4 = 24;
    }

    public class Size
    {
        public double width, height;

        public Size()
        {
        }

        public Size(double width, double height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Rect
    {
        public int x, y, width, height;

        public Rect(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}

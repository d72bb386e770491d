// Replacement of OpenCVForUnity and DlibFaceLandmarkDetector: the calls into stubs/native (librlsnative.so, built next to the assembly).
using System;
using System.Runtime.InteropServices;

namespace OpenCVForUnity
{
    internal static class Native
    {
        const string Lib = "rlsnative";

        [DllImport(Lib)] static extern IntPtr rls_last_error();
        [DllImport(Lib)] internal static extern int rls_cvt_color(byte[] src, int rows, int cols, int cn, int code, byte[] dst, int dstSize);
        [DllImport(Lib)] internal static extern int rls_equalize_hist(byte[] src, int rows, int cols, int cn, byte[] dst);
        [DllImport(Lib)] internal static extern IntPtr rls_cascade_load(string path);
        [DllImport(Lib)] internal static extern void rls_cascade_free(IntPtr c);
        [DllImport(Lib)] internal static extern int rls_cascade_detect(IntPtr c, byte[] gray, int rows, int cols, double scale, int neighbours,
            int flags, int minW, int minH, int maxW, int maxH, int[] rects, int max);
        [DllImport(Lib)] internal static extern IntPtr rls_landmark_load(string path);
        [DllImport(Lib)] internal static extern void rls_landmark_free(IntPtr l);
        [DllImport(Lib)] internal static extern int rls_landmark_faces(IntPtr l, byte[] px, int rows, int cols, int cn, int[] boxes, int max);
        [DllImport(Lib)] internal static extern int rls_landmark_points(IntPtr l, byte[] px, int rows, int cols, int cn, int x, int y, int w, int h,
            float[] points, int max);

        internal static int Check(int rc)
        {
            if (rc < 0)
            {
                throw new Exception(Marshal.PtrToStringUTF8(rls_last_error()));
            }
            return rc;
        }

        internal static IntPtr Check(IntPtr handle, string what)
        {
            if (handle == IntPtr.Zero)
            {
                throw new Exception(what + ": " + Marshal.PtrToStringUTF8(rls_last_error()));
            }
            return handle;
        }
    }
}

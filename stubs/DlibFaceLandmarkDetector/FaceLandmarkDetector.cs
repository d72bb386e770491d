// Replacement of DlibFaceLandmarkDetector handing the work to Debian's dlib (frontal face detector, shape predictor) through stubs/native.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Native = OpenCVForUnity.Native;

namespace DlibFaceLandmarkDetector
{
    public class FaceLandmarkDetector
    {
        const long ModelBytes = 100 << 20;
        IntPtr handle;
        byte[] image = new byte[0];
        int width, height, bytesPerPixel = 1;

        public FaceLandmarkDetector(string shapePredictorFilePath)
        {
            handle = Native.Check(Native.rls_landmark_load(shapePredictorFilePath), "FaceLandmarkDetector cannot load " + shapePredictorFilePath);
            GC.AddMemoryPressure(ModelBytes);
        }

        ~FaceLandmarkDetector()
        {
            if (handle != IntPtr.Zero)
            {
                Native.rls_landmark_free(handle);
                GC.RemoveMemoryPressure(ModelBytes);
            }
        }

        public void SetImage(byte[] pixels, int width, int height, int bytesPerPixel)
        {
            image = pixels;
            this.width = width;
            this.height = height;
            this.bytesPerPixel = bytesPerPixel;
        }

        public List<Rect> Detect()
        {
            // At most 256 faces come back here; DlibFaceLandmarkDetector's Detect returns every
            // face dlib finds.
            int[] found = new int[4 * 256];
            int n = Native.Check(Native.rls_landmark_faces(handle, image, height, width, bytesPerPixel, found, 256));
            List<Rect> faces = new List<Rect>();
            for (int i = 0; i < Math.Min(n, 256); i++)
            {
                faces.Add(new Rect(found[i * 4], found[i * 4 + 1], found[i * 4 + 2], found[i * 4 + 3]));
            }
            return faces;
        }

        public List<Vector2> DetectLandmark(Rect rect)
        {
            // At most 68 points come back here; the library returns every part the shape predictor
            // model defines.
            float[] xy = new float[2 * 68];
            int n = Native.Check(Native.rls_landmark_points(handle, image, height, width, bytesPerPixel,
                (int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height, xy, 68));
            List<Vector2> points = new List<Vector2>();
            for (int i = 0; i < Math.Min(n, 68); i++)
            {
                points.Add(new Vector2(xy[i * 2], xy[i * 2 + 1]));
            }
            return points;
        }
    }

    public static class Utils
    {
        public static string getFilePath(string filepath, bool refresh = false)
        {
            string path = Path.Combine(Application.streamingAssetsPath, filepath);
            return File.Exists(path) ? path : "";
        }
    }
}

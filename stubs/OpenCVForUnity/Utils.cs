// Replacement of OpenCVForUnity's Utils: files in StreamingAssets, and a texture's pixels into an RGBA Mat (rows flipped: textures are bottom-up).
using System;
using System.IO;
using UnityEngine;

namespace OpenCVForUnity
{
    public static class Utils
    {
        public static string getFilePath(string filepath, bool refresh = false)
        {
            string path = Path.Combine(Application.streamingAssetsPath, filepath);
            return File.Exists(path) ? path : "";
        }

        public static void texture2DToMat(Texture2D texture2D, Mat mat)
        {
            // Only 4-channel Mats pass here and rows always flip; OpenCVForUnity also takes 1- and
            // 3-channel Mats and makes flipping optional.
            if (mat.rows() != texture2D.height || mat.cols() != texture2D.width || mat.channels() != 4)
            {
                throw new ArgumentException("texture2DToMat: the Mat must have the texture's size and 4 channels");
            }
            Color32[] colors = texture2D.GetPixels32();
            int i = 0;
            for (int r = 0; r < mat.rows(); r++)
            {
                for (int c = 0; c < mat.cols(); c++)
                {
                    Color32 p = colors[(mat.rows() - 1 - r) * mat.cols() + c];
                    mat.pixels[i++] = p.r;
                    mat.pixels[i++] = p.g;
                    mat.pixels[i++] = p.b;
                    mat.pixels[i++] = p.a;
                }
            }
        }
    }
}

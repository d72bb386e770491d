// Stand-in of the camera helper WebCamTextureToMatHelper (a device): every frame is the image CAMERA_IMAGE names, a blank 640x480 frame when unset.
using System;
using System.IO;
using OpenCVForUnity;
using UnityEngine;
using UnityEngine.Events;

namespace Pelbezo.Utility
{
    public class WebCamTextureToMatHelper : MonoBehaviour
    {
        public bool requestedIsFrontFacing;
        public UnityEvent onInitialized = new UnityEvent();
        Texture2D frame;
        Mat rgbaMat;
        byte[] framePixels;
        bool inited, playing;

        public void Init()
        {
            string file = Environment.GetEnvironmentVariable("CAMERA_IMAGE");
            if (string.IsNullOrEmpty(file))
            {
                frame = new Texture2D(640, 480);
            }
            else
            {
                frame = new Texture2D(2, 2);
                frame.LoadImage(File.ReadAllBytes(file));
            }
            rgbaMat = new Mat(frame.height, frame.width, CvType.CV_8UC4);
            Utils.texture2DToMat(frame, rgbaMat);
            framePixels = (byte[])rgbaMat.pixels.Clone();
            inited = playing = true;
            onInitialized.Invoke();
        }

        public void Play()
        {
            playing = inited;
        }

        public void Pause()
        {
            playing = false;
        }

        public bool IsInited()
        {
            return inited;
        }

        public bool IsPlaying()
        {
            return playing;
        }

        /// <summary>
        /// True on every frame while playing, since the image never changes; a helper on a camera
        /// answers true only on frames where WebCamTexture brought a new image.
        /// </summary>
        public bool DidUpdateThisFrame()
        {
            return playing;
        }

        public Mat GetMat()
        {
            Array.Copy(framePixels, rgbaMat.pixels, framePixels.Length);
            return rgbaMat;
        }

        public Texture2D GetWebCamTexture()
        {
            return frame;
        }
    }
}

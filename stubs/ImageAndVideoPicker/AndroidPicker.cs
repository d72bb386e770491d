// Stand-in of the gallery picker plug-in (a device's gallery: the picked image is the file GALLERY_IMAGE names).
using System;
using System.IO;
using UnityEngine;

namespace ImageAndVideoPicker
{
    public enum ImageOrientation
    {
        Up,
        Up2,
        Left,
        Left2,
        Right,
        Right2,
        UpMirrored,
        DownMirrored
    }

    public class PickerEventListener : MonoBehaviour
    {
        public static Action<string, ImageOrientation> onImageSelect;
        public static Action<string, Texture2D, ImageOrientation> onImageLoad;
        public static Action<string> onVideoSelect;
        public static Action<string> onError;
        public static Action onCancel;

        static PickerEventListener()
        {
            StandIn.Resetting += () =>
            {
                onImageSelect = null;
                onImageLoad = null;
                onCancel = null;
            };
        }
    }

    public class AndroidPicker
    {
        public static void BrowseImage(bool cropping, int aspectX, int aspectY)
        {
            string path = Environment.GetEnvironmentVariable("GALLERY_IMAGE");
            if (string.IsNullOrEmpty(path))
            {
                PickerEventListener.onCancel?.Invoke();
                return;
            }
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            PickerEventListener.onImageSelect?.Invoke(path, ImageOrientation.Up);
            PickerEventListener.onImageLoad?.Invoke(path, texture, ImageOrientation.Up);
        }
    }
}

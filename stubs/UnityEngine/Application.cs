// Stand-in of Unity's Application, RuntimePlatform, Screen, SystemInfo, QualitySettings and Handheld (plain Android device; OpenURL, Quit and movies recorded; Java statics fed by tests).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        public static List<string> OpenedUrls = new List<string>();
        public static bool QuitCalled;

        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                {
                    p = Path.Combine(AppContext.BaseDirectory, "persistent");
                }
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            QuitCalled = true;
            foreach (MonoBehaviour b in StandIn.s_Behaviours.ToArray())
            {
                if (b.Live)
                {
                    b.Send("OnApplicationQuit");
                }
            }
        }

        public static void CaptureScreenshot(string filename)
        {
            // Nothing is drawn: a blank PNG of the screen's size; on a phone the name is taken under persistentDataPath.
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false).EncodeToPNG());
        }

        internal static void ResetRecords()
        {
            OpenedUrls.Clear();
            QuitCalled = false;
            targetFrameRate = -1;
            Screen.s_Width = 1080;
            Screen.s_Height = 1920;
            QualitySettings.antiAliasing = 2;
            Input.multiTouchEnabled = true;
            Handheld.PlayedMovies.Clear();
            AndroidJavaObject.Statics.Clear();
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11
    }

    public sealed class Screen
    {
        internal static int s_Width = 1080, s_Height = 1920;

        public static int width => s_Width;

        public static int height => s_Height;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
        }
    }

    public sealed class SystemInfo
    {
        public static string deviceModel => "Stand-in Android device";
    }

    public sealed class QualitySettings
    {
        public static int antiAliasing { get; set; } = 2;
    }

    public class Handheld
    {
        public static List<string> PlayedMovies = new List<string>();

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            PlayedMovies.Add(path);
            return true;
        }
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3
    }

    public class AndroidJavaObject
    {
        public static Dictionary<(string className, string fieldName), object> Statics = new Dictionary<(string, string), object>();
        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Statics.TryGetValue((m_ClassName, fieldName), out object value) ? (FieldType)value : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

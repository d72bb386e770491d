// Stand-in of Unity's Application, RuntimePlatform, Screen, SystemInfo, QualitySettings and Handheld (plain Android device; OpenURL and Quit recorded; Java statics fed by tests).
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

        public static int targetFrameRate { get; set; }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            QuitCalled = true;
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
            QualitySettings.antiAliasing = 2;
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
        /// <summary>
        /// The size is fixed at 1080 by 1920 here, where Unity reports the size of the current
        /// screen or window.
        /// </summary>
        public static int width => 1080;

        public static int height => 1920;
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
        /// <summary>
        /// Nothing plays here and the result is always true. In Unity, the movie plays before this
        /// call returns.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            return true;
        }
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0
    }

    public enum FullScreenMovieScalingMode
    {
        AspectFill = 2
    }

    public class AndroidJavaObject
    {
        public static Dictionary<(string className, string fieldName), object> Statics = new Dictionary<(string, string), object>();
        readonly string m_ClassName;

        public AndroidJavaObject(string className)
        {
            m_ClassName = className;
        }

        /// <summary>
        /// The value is read from the Statics table, and default comes back when none was fed.
        /// Unity reads the Java field through JNI.
        /// </summary>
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

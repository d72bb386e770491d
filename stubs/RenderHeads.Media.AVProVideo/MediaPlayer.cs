// Stand-in of AVPro Video (plain player: opens a file that exists, plays nothing on screen).
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation
        {
            AbsolutePathOrURL
        }

        public string VideoPath;
        public bool IsPlaying;

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            VideoPath = path;
            IsPlaying = autoPlay;
            return true;
        }

        public void Play()
        {
            IsPlaying = VideoPath != null;
        }
    }

    /// <summary>
    /// Empty here; AVPro's DisplayUGUI shows the player's video frames in the UI.
    /// </summary>
    public class DisplayUGUI : MaskableGraphic
    {
    }
}

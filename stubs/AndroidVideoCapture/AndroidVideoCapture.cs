// Stand-in of the Android screen recorder plug-in (a device: no encoder; a placeholder file is at the path once capturing stops).
using System.IO;
using UnityEngine;

public class AndroidVideoCapture : MonoBehaviour
{
    public string CapturePath;

    public void StartCapturing(int width, int height, int frameRate, int bitRate, string path)
    {
        CapturePath = path;
    }

    public void StopCapturing()
    {
        if (CapturePath != null)
        {
            File.WriteAllBytes(CapturePath, new byte[0]);
            CapturePath = null;
        }
    }
}

/*
 * Static capture helpers: grab a screen rectangle or a camera rendering into a Texture2D,
 * optionally encode it as PNG or JPG and write it to disk, then hand the texture to a callback.
 */
using System;
using System.IO;
using UnityEngine;

public class Screenshot
{
    public enum ScreenShotImageType
    {
        None,
        PNG,
        JPG,
    }

    public Screenshot()
    {
    }

    public static void ShotByUnity(string path)
    {
        // Unity writes the file itself; nothing is returned.
        Application.CaptureScreenshot(path);
    }

    /// <summary>
    /// ReadPixels copies from the active render target, so this captures the screen only when no
    /// RenderTexture is active. The rect uses that target's pixel coordinates, and its size is
    /// truncated to whole pixels.
    /// </summary>
    public static void ShotByRect(Rect rect,string path,Action<Texture2D> callBack = null, TextureFormat format = TextureFormat.RGB24, ScreenShotImageType imageType = ScreenShotImageType.PNG)
    {
        Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, format, false);
        tex.ReadPixels(rect, 0, 0);
        tex.Apply();
        byte[] bytes = new byte[0];

        if (imageType == ScreenShotImageType.JPG)
        {
            bytes = tex.EncodeToJPG(100);
        }
        else if (imageType == ScreenShotImageType.PNG)
        {
            bytes = tex.EncodeToPNG();
        }

        if (!string.IsNullOrEmpty(path))
        {
            File.WriteAllBytes(path, bytes);

            Debug.Log(string.Format("Screenshot: {0}", path));
        }

        if (null != callBack)
        {
            callBack(tex);
        }
    }

    /// <summary>
    /// 摄像机截图
    /// </summary>
    /// <param name="camera">摄像机</param>
    /// <param name="rect">截图范围</param>
    /// <param name="path">保存路径</param>
    /// <param name="callBack">回调（Texture2D）</param>
    /// <param name="format">Texture格式</param>
    /// <returns></returns>
    public static Texture2D ShotVByCamera(Camera camera, Rect rect, string path, Action<Texture2D> callBack = null, TextureFormat format = TextureFormat.RGB24, ScreenShotImageType imageType = ScreenShotImageType.JPG)
    {
        // The camera renders into a screen-sized target, so rect must fit within Screen.width by
        // Screen.height.
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);
        camera.targetTexture = rt;
        camera.Render();
        RenderTexture.active = rt;
        Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, format, false);
        tex.ReadPixels(rect, 0, 0);
        tex.Apply();
        // Clearing both targets restores normal camera output and the default read source before
        // the temporary target is destroyed.
        camera.targetTexture = null;
        RenderTexture.active = null;
        GameObject.Destroy(rt);
        // With None no file is written, but the texture still goes to the callback and is
        // returned.
        if (imageType != ScreenShotImageType.None)
        {
            byte[] bytes = new byte[0];

            if (imageType == ScreenShotImageType.JPG)
            {
                // Quality 100 here and in ShotByRect; the JPG case in SaveTexture uses the
                // encoder's default quality.
                bytes = tex.EncodeToJPG(100);
            }
            else if (imageType == ScreenShotImageType.PNG)
            {
                bytes = tex.EncodeToPNG();
            }

            if (!string.IsNullOrEmpty(path))
            {
                File.WriteAllBytes(path, bytes);

                Debug.Log(string.Format("Screenshot: {0}", path));
            }
        }


        if (null != callBack)
        {
            callBack(tex);
        }

        return tex;
    }

    /// <summary>  
    /// 保存贴图  
    /// </summary>  
    /// <param name="tex">贴图</param>  
    /// <param name="path">保存路径</param>  
    /// <param name="format">图片格式</param>  
    public static void SaveTexture(Texture2D tex, string path, ScreenShotImageType format = ScreenShotImageType.PNG)
    {
        byte[] bytes = new byte[0];
        // The log line runs before the write, so it appears even if the write throws.
        switch (format)
        {
            case ScreenShotImageType.PNG:
                bytes = tex.EncodeToPNG();
                break;
            case ScreenShotImageType.JPG:
                bytes = tex.EncodeToJPG();
                break;
        }
        Debug.Log(string.Format("Screenshot: {0}", path));
        File.WriteAllBytes(path, bytes);
    }
}

/*
 * Loads image files or byte arrays into Texture2D objects, naming each texture after its file or a
 * random GUID.
 */
using System;
using System.IO;
using UnityEngine;

public class TextureUtils
{
    public TextureUtils()
    {
    }
    public static Texture2D LoadFromPath(string path)
    {
        // An empty path yields a 2x2 placeholder named Error_ plus a GUID instead of null; a
        // missing file, by contrast, throws out of ReadAllBytes.
        if (string.IsNullOrEmpty(path))
        {
            return new Texture2D(2, 2)
            {
                name = "Error_" + Guid.NewGuid()
            };
        }
        string filePath = path;
        byte[] pngBytes = File.ReadAllBytes(filePath);
        Texture2D tex = LoadFromBytes(pngBytes);
        tex.name = Path.GetFileName(filePath);
        return tex;
    }
    public static Texture2D LoadFromStreamingPath(string path)
    {
        // Unlike LoadFromPath, read failures are logged and return null.
        var filePath = GeneralUtils.getFilePath(path, false);
        try
        {
            byte[] pngBytes = File.ReadAllBytes(filePath);
            Texture2D tex = LoadFromBytes(pngBytes);
            tex.name = Path.GetFileName(filePath);
            return tex;
        }
        catch (Exception e)
        {
            Log.d(filePath + "  " + e.Message + "\n" + e.StackTrace + string.Empty);
        }
        return null;
    }

    public static Texture2D LoadFromBytes(byte[] bytes)
    {
        // The 2x2 size is only a starting point; LoadImage resizes the texture to the decoded
        // image.
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(bytes);
        tex.name = "bytes_" + Guid.NewGuid();
        return tex;
    }
}

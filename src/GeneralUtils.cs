using System;
using System.IO;
using UnityEngine;

public static class GeneralUtils
{
    /// <summary>
    /// The file's path in StreamingAssets. The files lie on disk there, so there is nothing to
    /// copy out first, whatever refresh says.
    /// </summary>
    public static string getFilePath(string path, bool refresh = false)
    {
        return Path.Combine(Application.streamingAssetsPath, path);
    }

    /// <summary>
    /// Milliseconds since 1970-01-01 UTC.
    /// </summary>
    public static long CurrentMiliseconds
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
    }
}

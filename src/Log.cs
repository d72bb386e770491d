/*
 * Static logging with a global on/off switch; null messages are dropped, and e forwards the rest
 * to Unity's error log.
 */
using UnityEngine;

public class Log
{
    public static bool isLogEnable = true;
    public Log()
    {
    }
    public static void d(object msg)
    {
        if (msg == null) return;
        if (isLogEnable)
        {
        }
    }

    public static void e(object msg)
    {
        if (msg == null) return;
        if (isLogEnable)
        {
            Debug.LogError(msg);
        }
    }
}

// Stand-in of Unity's Debug (console) and GUI (Button answers the StandIn.GuiClicks feed; nothing is drawn).
using System;

namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message ?? "Null");
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message ?? "Null");
        }
    }

    public class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return StandIn.GuiClicks.Remove(text);
        }
    }
}

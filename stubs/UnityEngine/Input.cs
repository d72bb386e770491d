// Stand-in of Unity's Input, Touch, TouchPhase and KeyCode (plain: read from the StandIn feeds; down edges against the previous frame).
namespace UnityEngine
{
    public class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition => StandIn.MousePosition;

        public static int touchCount => StandIn.Touches.Count;

        public static Touch[] touches => StandIn.Touches.ToArray();

        public static Touch GetTouch(int index)
        {
            return StandIn.Touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return StandIn.Keys.Contains(key) && !StandIn.s_PrevKeys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return StandIn.MouseButtons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return StandIn.MouseButtons[button] && !StandIn.s_PrevMouse[button];
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        /// <summary>
        /// Unity also has Ended and Canceled phases, which this stub cannot report.
        /// </summary>
        Began = 0,
        Moved = 1,
        Stationary = 2
    }

    public enum KeyCode
    {
        Escape = 27
    }
}

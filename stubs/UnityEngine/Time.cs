// Stand-in of Unity's Time (plain: follows StandIn.Frame's fixed step).
namespace UnityEngine
{
    public class Time
    {
        public static float time => (float)StandIn.s_Time;

        public static float deltaTime => StandIn.Step;

        public static float unscaledDeltaTime => StandIn.Step;

        public static float fixedTime => (float)StandIn.s_Time;

        public static int frameCount => StandIn.s_Frame;
    }
}

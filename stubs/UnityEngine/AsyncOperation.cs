// Stand-in of Unity's AsyncOperation (plain: scene loads advance it from StandIn.Frame).
namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }
}

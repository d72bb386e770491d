// Stand-in of Unity's Shader (plain: a named placeholder, nothing is drawn).
namespace UnityEngine
{
    public class Shader : Object
    {
        internal Shader() { }

        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }
}

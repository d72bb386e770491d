// Stand-in of Unity's RenderTexture (plain: nothing is drawn into it, so it stays blank).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        static RenderTexture s_Active;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active
        {
            get { return s_Active; }
            set { s_Active = value; }
        }
    }
}

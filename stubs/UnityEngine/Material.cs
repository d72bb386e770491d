// Stand-in of Unity's Material (plain: keeps its shader, textures and texture offsets, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        internal Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Texture GetTexture(string name) { return m_Textures.TryGetValue(name, out var t) ? t : null; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        /// <summary>
        /// SetColor, SetFloat and SetTextureScale discard their values here, unlike Unity, where
        /// the material keeps them.
        /// </summary>
        public void SetColor(string name, Color value) { }
        public void SetFloat(string name, float value) { }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
        public void SetTextureScale(string name, Vector2 value) { }
    }
}

// Stand-in of Unity's Material (plain: keeps its shader and properties, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

        internal Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Texture GetTexture(string name) { return m_Textures.TryGetValue(name, out var t) ? t : null; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Color GetColor(string name) { return m_Colors.TryGetValue(name, out var c) ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var f) ? f : 0f; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public Vector2 GetTextureOffset(string name) { return m_Offsets.TryGetValue(name, out var v) ? v : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
        public Vector2 GetTextureScale(string name) { return m_Scales.TryGetValue(name, out var v) ? v : Vector2.one; }
        public void SetTextureScale(string name, Vector2 value) { m_Scales[name] = value; }
    }
}

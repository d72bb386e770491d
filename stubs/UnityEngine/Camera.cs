// Stand-in of Unity's Camera (plain: an orthographic view centred on the camera, nothing is rendered).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled)
                    {
                        continue;
                    }
                    string n = c.gameObject.name;
                    // Unity picks by the MainCamera tag, not by name, and gives null rather than
                    // another camera when none is tagged.
                    if (n == "Main Camera" || n == "MainCamera")
                    {
                        return c;
                    }
                    first = first ?? c;
                }
                return first;
            }
        }

        int PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public float aspect { get { return (float)PixelWidth / PixelHeight; } }

        public void Render() { }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2f * orthographicSize / PixelHeight;
            Vector3 local = new Vector3((position.x - PixelWidth / 2f) * unit, (position.y - PixelHeight / 2f) * unit, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}

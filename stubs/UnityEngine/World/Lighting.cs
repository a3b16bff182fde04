// Stand-in for UnityEngine.Light, LightShadows, RenderSettings, ReflectionProbe, GL (Unity engine): lighting values kept, immediate drawing ignored.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public sealed class Light : Behaviour
    {
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
    }

    public sealed class RenderSettings : Object
    {
        public static Material skybox { get; set; }
    }

    public sealed class ReflectionProbe : Behaviour
    {
        int mRenders;

        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);

        public int RenderProbe()
        {
            return ++mRenders;
        }
    }

    public static class GL
    {
        public const int LINES = 1;
        public const int TRIANGLES = 4;
        public const int QUADS = 7;

        /// <summary>
        /// These GL calls are empty in this stub and draw nothing, unlike Unity's immediate-mode
        /// drawing.
        /// </summary>
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
    }
}

// Stand-in for UnityEngine.GUIText (Unity engine): a screen text component that keeps its values; nothing is drawn.
namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        public string text { get; set; }
        public Vector2 pixelOffset { get; set; }
    }
}

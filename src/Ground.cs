// The ground of the scene (a scene object): its look changes between the outdoor view and the inside of a building.
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// The most recently woken Ground becomes Instance, so the scene is expected to hold one.
    /// </summary>
    public class Ground : MonoBehaviour
    {
        public static Ground Instance { get; private set; }

        private static readonly Color OutsideColor = new Color(0.45f, 0.6f, 0.35f);
        private static readonly Color InsideColor = new Color(0.75f, 0.75f, 0.75f);

        void Awake()
        {
            Instance = this;
        }

        public void ChangeInside()
        {
            SetColor(InsideColor);
        }

        public void ChangeOutside()
        {
            SetColor(OutsideColor);
        }

        private void SetColor(Color color)
        {
            Renderer r = GetComponent<Renderer>();
            if (r != null && r.material != null)
            {
                // Reading material gives this renderer its own copy, so recolouring leaves other
                // users of the shared material unchanged.
                r.material.color = color;
            }
        }
    }
}

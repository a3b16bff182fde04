/*
 * Draws a screen-space crosshair through a given pixel position after the camera renders, using
 * Unity's GL immediate-mode calls. Show stores the point and turns drawing on or off. OnPostRender
 * then draws four lines from the point outward, up, down, right and left, in the color that Start
 * also assigns to the material.
 */
using UnityEngine;

namespace Dranonor
{
    public class Cross : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so if several Cross components exist, the last one to wake becomes the
        /// shared instance.
        /// </summary>
        public static Cross Instance { get; private set; }
        public Material mat;

        public Color color = Color.red;

        public Vector3 pos1 = new Vector3(10, 0, 10);
        public Vector3 pos2;

        public bool isReady;
        private Vector3 showPos;
        void Awake()
        {
            Instance = this;
        }
        // Use this for initialization
        void Start()
        {
            mat.color = color;
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// flag is kept in isReady and pos in showPos; nothing is drawn until the next
        /// OnPostRender.
        /// </summary>
        public void Show(bool flag, Vector3 pos)
        {
            showPos = pos;
            isReady = flag;
        }
        /// <summary>
        /// Unity calls OnPostRender on scripts attached to a camera, after that camera has
        /// rendered.
        /// </summary>
        void OnPostRender()
        {
            if (isReady)
            {

                GL.PushMatrix();
                mat.SetPass(0);
                GL.LoadOrtho();
                GL.Begin(GL.LINES);
                GL.Color(color);
                // GL.LoadOrtho maps 0..1 onto the screen, so pixel coordinates are divided by
                // Screen.width and Screen.height. For example, (960, 540) on a 1920x1080 screen
                // becomes (0.5, 0.5). The far ends at float.MaxValue and float.MinValue lie beyond
                // the screen edges.
                GL.Vertex3(showPos.x / Screen.width, showPos.y / Screen.height, showPos.z);
                GL.Vertex3(showPos.x / Screen.width, float.MaxValue, showPos.z);

                GL.Vertex3(showPos.x / Screen.width, showPos.y / Screen.height, showPos.z);
                GL.Vertex3(showPos.x / Screen.width, float.MinValue, showPos.z);

                GL.Vertex3(showPos.x / Screen.width, showPos.y / Screen.height, showPos.z);
                GL.Vertex3(float.MaxValue, showPos.y / Screen.height, showPos.z);

                GL.Vertex3(showPos.x / Screen.width, showPos.y / Screen.height, showPos.z);
                GL.Vertex3(float.MinValue, showPos.y / Screen.height, showPos.z);
                GL.End();
                GL.PopMatrix();
            }
        }
    }
}

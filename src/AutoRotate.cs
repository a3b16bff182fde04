// Turns its object about the world up axis each frame (CmdAutoRotate adds it with a speed in degrees per second).
using UnityEngine;

namespace Dranonor
{
    public class AutoRotate : MonoBehaviour
    {
        public float speed = 0f;

        void Update()
        {
            // Scaling by deltaTime makes speed a rate per second; a negative speed turns the other
            // way.
            transform.Rotate(Vector3.up, speed * Time.deltaTime, Space.World);
        }
    }
}

/*
 * Registers itself in the static Instance property on Awake, so the last awakened instance is the
 * one returned; its enable, disable and update handlers do nothing.
 */
using UnityEngine;

namespace Dranonor
{
    public class MobileState : MonoBehaviour
    {
        public  static MobileState Instance { private set; get; }

        void Awake()
        {
            Instance = this;
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        void Update()
        {
        }
    }
}

/*
 * Moves static curScan up from 0 at scanSpeed per second and resets it to 0 after it passes 1;
 * with 0.2 one cycle lasts about five seconds.
 */
using UnityEngine;

namespace Dranonor
{
    public class TimerManager : MonoBehaviour
    {
        public static TimerManager Instance { get; private set; }
        private void Awake()
        {
            Instance = this;
        }

        public static float curScan = 0;
        public float scanSpeed = 0.2f;
        private void Update()
        {
            curScan += Time.deltaTime * scanSpeed;
            if (curScan > 1.0f)
            {
                curScan = 0f;
            }
        }
    }

}

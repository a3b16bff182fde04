// Event parameters used by TestConfigManager: a position.
using UnityEngine;

namespace Dranonor
{
    public class EventParamsTest : EventParams
    {
        public Vector3 pos;

        public EventParamsTest(Vector3 p)
        {
            pos = p;
            // Boxes a copy of p; later changes to pos don't reach result.
            result = p;
        }
    }
}

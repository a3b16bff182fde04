// What StateUtil.UpdatePickPos found under the mouse: snapped and raw hit point, hit normal and object.
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// A struct, so assignment copies the vectors. PickedObj still refers to the same object.
    /// </summary>
    public struct PickedInfo
    {
        public Vector3 PickedPos;
        public Vector3 PickedOrgPos;
        public Vector3 PickedNormal;
        public BaseObject PickedObj;
    }
}

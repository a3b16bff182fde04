/*
 * Carries the BaseObject that an event about a floor plan change concerns.
 */
using UnityEngine;
namespace Dranonor
{
    public class EventParamsChangeFloorPlan : EventParams
    {
        public BaseObject baseObject;
        public EventParamsChangeFloorPlan(BaseObject bo)
        {
            baseObject = bo;
        }
    }

}

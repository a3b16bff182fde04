/*
 * Carries the BaseObject that an event about going from outside to inside concerns.
 */
using UnityEngine;
namespace Dranonor
{
    public class EventParamsFromOutsideToInside : EventParams
    {
        public BaseObject baseObject;
        public EventParamsFromOutsideToInside(BaseObject bo)
        {
            baseObject = bo;
        }
    }

}

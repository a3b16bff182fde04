/*
 * Carries the BaseObject that an event about going from inside to outside concerns.
 */
using UnityEngine;
namespace Dranonor
{
    public class EventParamsFromInsideToOutside : EventParams
    {
        public BaseObject baseObject;
        public EventParamsFromInsideToOutside(BaseObject bo)
        {
            baseObject = bo;
        }
    }

}

/*
 * Defines an event payload that carries one BaseObject, set once through its constructor.
 */
using UnityEngine;

namespace Dranonor
{
    public class EventParamsVideoProbeEmpty : EventParams
    {
        public BaseObject baseObject;
        public EventParamsVideoProbeEmpty(BaseObject bo)
        {
            baseObject = bo;
        }
    }
}

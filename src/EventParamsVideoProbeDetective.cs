/*
 * Defines an event payload that carries one BaseObject, set once through its constructor.
 */
using UnityEngine;

namespace Dranonor
{
    public class EventParamsVideoProbeDetective : EventParams
    {
        public BaseObject baseObject;
        public EventParamsVideoProbeDetective(BaseObject bo)
        {
            baseObject = bo;
        }

    }
}

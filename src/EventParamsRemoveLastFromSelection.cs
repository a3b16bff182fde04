/*
 * Event payload carrying one BaseObject for a remove-last-from-selection event.
 */
namespace Dranonor
{
    public class EventParamsRemoveLastFromSelection : EventParams
    {
        public BaseObject baseObject = null;

        public EventParamsRemoveLastFromSelection(BaseObject bo)
        {
            baseObject = bo;

        }
    }
}

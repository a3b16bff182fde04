/*
 * Event payload carrying one BaseObject for a remove-from-selection event.
 */
namespace Dranonor
{
    public class EventParamsRemoveFromSelection : EventParams
    {
        public BaseObject baseObject = null;

        public EventParamsRemoveFromSelection(BaseObject bo)
        {
            baseObject = bo;

        }
    }
}

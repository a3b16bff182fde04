/*
 * Event payload carrying one BaseObject for an add-to-selection event.
 */
namespace Dranonor
{
    public class EventParamsAddToSelection : EventParams
    {
        public BaseObject baseObject = null;

        public EventParamsAddToSelection(BaseObject bo)
        {
            baseObject = bo;
        }
    }
}

// Base of the parameters handed to event handlers by EventManager.FireEvent.
namespace Dranonor
{
    public class EventParams
    {
        public object result;

        public EventParams()
        {
        }

        /// <summary>
        /// Returns result, which derived params fill in, as EventParamsTest does.
        /// </summary>
        public virtual object getParams()
        {
            return result;
        }
    }
}

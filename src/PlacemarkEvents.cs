/*
 * Event parameter types for a placemark's mouse-enter and mouse-leave events; both constructors
 * take the placemark but store nothing.
 */
using UnityEngine;

namespace Dranonor
{
    ///<summary>
    /// 事件参数 -占位符对象
    ///</summary>
    public class EventPlacemarkOnMouseEnter : EventParams
    {
        public EventPlacemarkOnMouseEnter(Placemark pm)
        {
            
        }
    }

    ///<summary>
    /// 事件参数 -占位符对象
    ///</summary>
    public class EventPlacemarkOnMouseLeave : EventParams
    {
        public EventPlacemarkOnMouseLeave(Placemark pm)
        {
        }
    }
}

/*
 * Forwards drags of UI handles named "pivot", "start" or "end" to the matching SetMapInfoState
 * handler with the pointer's screen position; other names do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Dranonor
{
    public class DragImage : MonoBehaviour, IDragHandler
    {
        public void OnDrag(PointerEventData eventData)
        {
            if (SetMapInfoState.Instance != null)
            {
                // The dragged object's name picks the handler, so renaming a handle stops its
                // drag.
                if (eventData.pointerDrag.name == "pivot")
                {
                    SetMapInfoState.Instance.OnDragPivot(eventData.position);
                }
                else if (eventData.pointerDrag.name == "start")
                {
                    SetMapInfoState.Instance.OnDragStart(eventData.position);
                }
                else if (eventData.pointerDrag.name == "end")
                {
                    SetMapInfoState.Instance.OnDragEnd(eventData.position);
                }
            }
        }
    }
}

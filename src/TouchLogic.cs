/*
 * Each frame, turns this object toward targetobj while the orbit camera is in perspective. It then
 * forwards each touch's phase to this object's components with SendMessage. A Began touch also
 * recomputes touchSpeed from the camera distance, and closes the floor picker when the touch is
 * not over the GUI. A Moved touch hides the building info button. currTouch holds the index of the
 * touch being dispatched so that receivers can read it.
 */
using UnityEngine;

namespace Dranonor
{
    public class TouchLogic : MonoBehaviour
    {
        public static int currTouch = 0;

        public GameObject targetobj;
        public OrbitCamera orbit;
        public float initDistance;
        public float currDistance;
        public float touchSpeed;

        void Awake()
        {
            orbit = Camera.main.GetComponent <OrbitCamera>();
            initDistance = 200f;
            currDistance = 0f;
            touchSpeed = 1f;
        }

        void Update()
        {
            if (orbit && orbit.cam.orthographic == false)
            {
                this.transform.LookAt(targetobj.transform.position);
            }

            if (Input.touches.Length <= 0)
            {
                return;
            }
            else
            {
                for (int i = 0; i < Input.touchCount; ++i)
                {
                    currTouch = i;

                    if (Input.GetTouch(i).phase == TouchPhase.Began)
                    {
                        // touchSpeed grows with distance measured against 200: at 300 units
                        // currDistance is 0.5 and touchSpeed is 1.5, and at 200 it is 1.
                        currDistance = (Vector3.Distance(targetobj.transform.position,Camera.main.transform.position) - initDistance) / initDistance;
                        touchSpeed = 1f + currDistance;

                        if (!GUIManager.Instance.isMouseOverAny())
                        {
                            ScroolPicker.Instance.setPickerEnable(false);
                        }

                        // SendMessage requires a receiver by default, so Unity logs an error when
                        // no component on this object has the method.
                        SendMessage("onTouchBeganAnywhere");
                    }
                    if (Input.GetTouch(i).phase == TouchPhase.Moved)
                    {
                        BuildingInfoPanel.Instance.hiddenInfoPanel();
                        SendMessage("onTouchMovedAnywhere");
                    }
                    if (Input.GetTouch(i).phase == TouchPhase.Ended)
                    {
                        SendMessage("onTouchEndedAnywhere");
                    }
                    if(Input.GetTouch(i).phase == TouchPhase.Stationary)
                    {
                        SendMessage("onTouchStayAnywhere");
                    }
                }
            }
        }
    }
}

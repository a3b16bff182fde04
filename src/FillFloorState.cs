/*
 * Runs the floor-fill tool. While it is enabled, each frame casts a ray from the mouse and keeps
 * the nearest hit tagged Floor, Ceiling or Roof. That surface gets the highlight colour when its
 * texture bundle differs from the active bundle, and on left-button release a fill command is
 * executed for it. OnEnable reads the active bundle from the state parameter and turns the
 * selector off, and OnDisable undoes this. pickFloor is the one surface currently tinted, and
 * every path that drops or replaces it first restores the default colour.
 */
using UnityEngine;
using System;

namespace Dranonor
{
    public class FillFloorState : MonoBehaviour
    {
        protected Vector3 pickedPos = Vector3.zero;

        /// <summary>
        /// These hold the result of the latest pick. PickFloor clears both to null at the start of
        /// every frame, so they stay null when no floor-like surface is under the mouse.
        /// </summary>
        protected GameObject pickedObj = null;
        protected GameObject pickedParentObj = null;

        /// <summary>
        /// This is the triangle index of the hit, copied from the raycast together with the
        /// position.
        /// </summary>
        protected int pickedTriangleIdx = -1;

        private bool pressed = false;

        private OrbitCamera orbit;

        /// <summary>
        /// pickFloor is kept so its colour can be restored later: when the pick moves to another
        /// surface, when the mouse goes over a panel, or when the state is disabled.
        /// </summary>
        private Floor pickFloor = null;//选中的地板
        private BundleObj bundleObj;

        /// <summary>
        /// This colour marks a surface that a click would actually change, meaning its bundle
        /// differs from the active one.
        /// </summary>
        private Color highLightColor = new Color(0.2f, 0.9f, 0.5f);

        private void Awake()
        {
            orbit = Camera.main.GetComponent<OrbitCamera>();
        }

        private void OnEnable()
        {
            // The parameter is split on ';' and the second element is used as the bundle id, so
            // "x;abc" looks up "abc". The parameter must therefore contain at least one ';'.
            object param = StateManager.Instance.Param;
            //从材质组id中截取出材质组id和参数，目前参数没用
            string[] argArray = param.ToString().Split(';');
            //找到当前使用的材质组
            bundleObj = BundleLibrary.Instance.FindBundleObj(argArray[1]);
            // The selection is cleared and the selector disabled so left clicks fill surfaces
            // instead of selecting objects. OnDisable turns the selector back on.
            Selector.Instance.ClearSelection();
            // This lets the dragged bundle icon follow the mouse outside panels.
            DragIcon.Instance.AllowedIconOutside = true;
            DragIcon.Instance.ShowIcon(true, bundleObj);
            Selector.Instance.enabled = false;
        }

        private void OnDisable()
        {
            DragIcon.Instance.ShowIcon(false);
            PuttingCursor.Instance.Show(false);
            Selector.Instance.enabled = true;

            // Without this reset, the last hovered surface would keep its highlight after leaving
            // the tool.
            if (pickFloor != null)
            {
                pickFloor.SetColor(Floor.DefaultColor);
                pickFloor = null;
            }
        }

        private void UpdateCursor()
        {
            PuttingCursor.Instance.Show(false);
        }

        private void Update()
        {
            //检查UI面板有没有被激活，如果是返回
            if (GUIManager.Instance.isMouseOverAny())
            {
                // The tint is dropped before returning, so no surface stays highlighted behind a
                // panel, and picking and filling are skipped for this frame.
                if (pickFloor != null)
                {
                    pickFloor.SetColor(Floor.DefaultColor);
                    pickFloor = null;
                }

                return;
            }

            _Update();

            //检查选中状态并返回
            if (StateUtil.CheckReturnSelectState())
            {
                return;
            }
        }

        protected void _Update()
        {
            //选中地板
            PickFloor();

            //高亮选中选中地板
            HighLightPick();


            if (Input.GetMouseButtonDown(0))
            {
                //鼠标左键按下
                pressed = true;
            }


            // A press is cancelled while the orbit camera is being dragged.
            if (orbit.isControlling)
            {
                pressed = false;
            }

            //鼠标样式，填充显示填充图标，否则是禁止符号
            if (bundleObj != null && pickedParentObj && (pickedParentObj.CompareTag(typeof(Room).Name) || pickedParentObj.CompareTag(typeof(Ceiling).Name)))
                PuttingCursor.Instance.Show(true, CursorType.FILL, pickedPos);
            else
                PuttingCursor.Instance.Show(true, CursorType.UNFILL, pickedPos);

            // Filling happens on release, not on press, and uses the surface picked in this same
            // frame.
            if (Input.GetMouseButtonUp(0))
            {
                UpdateStuff();
            }
        }

        /// <summary>
        /// This is a single-ray pick that takes only the first hit. pickedParentObj is set only
        /// when the hit has a parent whose tag is not "Untagged".
        /// </summary>
        private void Pick()
        {
            Vector3 p = Input.mousePosition;
            p.z = 0;

            Ray ray = Camera.main.ScreenPointToRay(p);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
            {
                Transform pickTransform = hit.transform;
                pickedObj = pickTransform.gameObject;
                pickedPos = hit.point;
                pickedTriangleIdx = hit.triangleIndex;

                Transform parentTransform = pickedObj.transform.parent;
                if (parentTransform != null && !parentTransform.CompareTag("Untagged"))
                {
                    pickedParentObj = parentTransform.gameObject;
                }
                else
                {
                    pickedParentObj = null;
                }
            }
            else
            {
                pickedObj = null;
                pickedParentObj = null;
            }
        }

        //选中的地板
        private void PickFloor()
        {
            Vector3 p = Input.mousePosition;
            p.z = 0;

            Ray ray = Camera.main.ScreenPointToRay(p);
            // Hits are compared by distance instead of taking the first one. If floor-like hits
            // lie at 7 and 3 units, the 3-unit one wins. Hits with other tags are skipped, so a
            // wall in front does not hide the floor behind it.
            RaycastHit[] allhits = Physics.RaycastAll(ray, float.PositiveInfinity);
            pickedObj = null;
            pickedParentObj = null;

            // This is the nearest-so-far bound, so a floor-like hit farther than this distance is
            // never picked.
            float distance = 1000000;

            for (int i = 0; i < allhits.Length; i++)
            {
                RaycastHit hit = allhits[i];
                GameObject obj = hit.transform.gameObject;
                if (obj.CompareTag(typeof(Floor).Name) || obj.CompareTag(typeof(Ceiling).Name) || obj.CompareTag(typeof(Roof).Name))
                {
                    if (hit.distance < distance)
                    {
                        distance = hit.distance;
                        pickedObj = obj;
                        pickedPos = hit.point;
                        pickedTriangleIdx = hit.triangleIndex;
                        // Every floor-like object is expected to have a parent transform.
                        pickedParentObj = pickedObj.transform.parent.gameObject;
                    }
                }
            }
        }

        //高亮选中地板
        private void HighLightPick()
        {
            if (pickedObj)
            {
                if (pickedObj.CompareTag(typeof(Floor).Name) || pickedObj.CompareTag(typeof(Ceiling).Name) || pickedObj.CompareTag(typeof(Roof).Name))
                {
                    // Ceiling and Roof objects must also carry a Floor component, because the
                    // result is used here without a null check.
                    Floor floor = pickedObj.GetComponent<Floor>();

                    //如果之前附近不为空，并且选中的地板改变，取消之前选中设置为正常颜色
                    if ((floor != pickFloor) && (pickFloor != null))
                    {
                        pickFloor.SetColor(Floor.DefaultColor);
                    }

                    pickFloor = floor;
                    //如果选中的地板的材质组Id和当前选中的材质组Id不想同，设置颜色为高亮颜色
                    if (bundleObj != null && pickFloor.TextureBundleID != bundleObj.id)
                        pickFloor.SetColor(highLightColor);
                    //如果选中的地板的材质组Id已经被设置了，设置推出颜色（设置颜色为初始颜色，没有高亮）
                    else
                        pickFloor.SetColor(Floor.DefaultColor);
                }
                else
                {
                    //取消之前选中的地板颜色设置
                    if (pickFloor != null)
                    {
                        pickFloor.SetColor(Floor.DefaultColor);
                        pickFloor = null;
                    }
                }
            }
            else
            {
                //取消之前选中的地板颜色设置
                if (pickFloor != null)
                {
                    pickFloor.SetColor(Floor.DefaultColor);
                    pickFloor = null;
                }
            }
        }

        //填充材质后刷新
        protected void UpdateStuff()
        {
            // With no active bundle there is nothing to fill, so a click does nothing.
            if (bundleObj == null)
            {
                return;
            }

            GameObject clickedObj = pickedObj;

            //如果选中的是地板，保存选中的地板为新的材质
            if (clickedObj != null)
            {
                if (clickedObj.CompareTag(typeof(Floor).Name) || clickedObj.CompareTag(typeof(Ceiling).Name) || clickedObj.CompareTag(typeof(Roof).Name))
                {
                    Floor floor = clickedObj.GetComponent<Floor>();
                    // The change goes through the command manager as a command instead of editing
                    // the floor directly.
                    CmdFloorFillMaterial cmd = new CmdFloorFillMaterial(floor, bundleObj.id);
                    CommandManager.Instance.Execute(cmd);
                }

                // The drag icon is hidden once a surface has been clicked.
                DragIcon.Instance.ShowIcon(false);
            }
        }

    }
}

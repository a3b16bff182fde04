/*
 * Lays out a row of copies of one placed object along a mouse drag, and turns them into real
 * objects when the state ends. OnEnable reads the object's ID from the state parameter, measures
 * its footprint and hides it. Each Update projects the mouse onto the floor plane, works out how
 * many copies fit between the object's original position and the cursor, resizes a list of preview
 * clones to that count and positions them. Any mouse press in OnGUI switches to SelectState, which
 * disables this component. OnDisable's ApplyBatch then either clones the source at every preview
 * position in one command group, or discards the previews and shows the source again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dranonor
{
    public class BatchObjectState : MonoBehaviour
    {
        /// <summary>
        /// Last point where the mouse ray met the floor plane; Pick refreshes it and the picked
        /// flag at the start of every Update.
        /// </summary>
        private Vector3 pickedPos = Vector3.zero;
        private bool picked = false;
        /// <summary>
        /// Number of copies the current drag needs; it stays -1 until the first picked frame, which
        /// keeps the count tooltip hidden.
        /// </summary>
        private int objNum = -1;
        /// <summary>
        /// OnGUI sets this before the state change, true for a left click and false for a right
        /// click; ApplyBatch reads it to choose between committing and discarding.
        /// </summary>
        private bool applyDrag = false;
        /// <summary>
        /// Preview clones, parented to this component, in their order along the row.
        /// </summary>
        private List<GameObject> dragObjList = new List<GameObject>();
        private bool dragStraight = false;
        private BaseObject sourceObj = null;
        /// <summary>
        /// Row origin: the source object's world position when the state was entered.
        /// </summary>
        private Vector3 dragStartPos = new Vector3();
        private Collider sourceCollider = null;

        /// <summary>
        /// Footprint of one copy, taken from the box collider or the object's bounds; objInterval
        /// multiplies it, and 1 means copies are spaced by exactly their own size.
        /// </summary>
        Vector3 objSize = Vector3.one;
        float objInterval = 1;
        /// <summary>
        /// Extra yaw in degrees from the arrow keys, changed in steps of 90.
        /// </summary>
        private float increaseRotation = 0;
        /// <summary>
        /// Spacing along the row for the two rotation cases; Update recomputes both from objSize
        /// and objInterval every frame, so the values set in OnEnable only last until then.
        /// </summary>
        private float prefabLenX = 1, prefabLenZ = 1;
        void OnEnable()
        {
            // The state parameter must be the ID string of the object to repeat.
            object param = StateManager.Instance.Param;
            string id = string.Empty;
            if (param == null)
            {
                Debug.LogError("BatchObjectState param error");
                return;
            }
            id = param as string;
            this.sourceObj = ObjectManager.Instance.FindObject(id);
            dragStartPos = this.sourceObj.transform.position;
            // For a Placement the first child carries the collider; a box collider with zero X
            // size falls back to computed bounds, and other collider types leave objSize at one.
            if (this.sourceObj.CompareTag("Placement"))
            {
                this.sourceCollider = this.sourceObj.transform.GetChild(0).gameObject.GetComponent<Collider>();
                if (this.sourceCollider.GetType() == typeof(BoxCollider))
                {
                    BoxCollider boxC = this.sourceCollider as BoxCollider;
                    if (boxC.size.x != 0)
                    {
                        objSize = boxC.size;
                    }
                    else
                    {
                        Bounds localBounds = ObjectUtil.CalculateBounds(sourceObj.gameObject);
                        objSize = localBounds.size;
                    }
                    prefabLenX = objSize.x;
                    prefabLenZ = objSize.y;
                }
            }
            else
            {
                Bounds localBounds = ObjectUtil.CalculateBounds(sourceObj.gameObject);
                objSize = localBounds.size;
                prefabLenX = objSize.x;
                prefabLenZ = objSize.y;
            }
            increaseRotation = 0;
            objInterval = 1;

            // The source stays hidden while the previews stand in for it; ApplyBatch later
            // destroys it or reactivates it.
            this.sourceObj.gameObject.SetActive(false);

            // Shows the controls for ten seconds: Ctrl plus wheel changes spacing, arrow keys
            // rotate.
            PromptPanel.Instance.ShowInfo("Ctrl+滚轮：调整间距。方向键：旋转物体。",10f);
        }

        void OnDisable()
        {
            // Leaving the state is what commits or cancels the batch, so every exit goes through
            // ApplyBatch.
            ApplyBatch();
        }
        /// <summary>
        /// Snaps pos onto whichever axis line through refPos it is nearer to, ignoring height;
        /// distX actually holds the Z offset and distZ the X offset. Example: pos (3,5,1) and
        /// refPos (0,0,0) give distX 1 and distZ 3, so z is snapped and the result is (3,5,0). The
        /// result keeps pos's original y because straightPos is copied before y is zeroed.
        /// </summary>
        public Vector3 StraightPosition(Vector3 pos, Vector3 refPos)
        {
            Vector3 straightPos = pos;
            pos.y = 0;
            refPos.y = 0;
            float distX = Vector3.Distance(new Vector3(refPos.x, pos.y, pos.z), refPos);
            float distZ = Vector3.Distance(new Vector3(pos.x, pos.y, refPos.z), refPos);
            if (distX > distZ)
            {
                straightPos.x = refPos.x;
            }
            else
            {
                straightPos.z = refPos.z;
            }
            return straightPos;
        }

        void Update()
        {
            Pick();
            // Keyboard and wheel input is skipped while the pointer is over the GUI or an IMGUI
            // control holds the mouse, though Pick has already run.
            if ((GUIManager.Instance.isMouseOverAny() || GUIUtility.hotControl != 0))
            {
                return;
            }
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            // Ctrl plus wheel changes spacing and turns camera zoom off, so the same scroll does
            // not also zoom; without Ctrl, zoom is turned back on.
            if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && wheel != 0)
            {
                OrbitCamera.Instance.enableZoom = false;
                objInterval = objInterval + wheel;
            }
            else
            {
                OrbitCamera.Instance.enableZoom = true;
            }
            // The spacing factor is kept between 1 and 1000, so copies never come closer than
            // their own size.
            objInterval = Mathf.Clamp(objInterval, 1, 1000);
            prefabLenX = objSize.x * objInterval;
            prefabLenZ = objSize.z * objInterval;

            // Holding Shift locks the row to the X or Z axis through the start point.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                dragStraight = true;
            }
            else
            {
                dragStraight = false;
            }
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                increaseRotation += 90;
            }
            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                increaseRotation -= 90;
            }
            if (picked)
            {
                Vector3 controlPos = pickedPos;
                if (dragStraight)
                {
                    controlPos = StraightPosition(controlPos, dragStartPos);
                }
                Vector3 adjustEndPos = controlPos;
                adjustEndPos.y = 0f;
                Vector3 adjustStartPos = dragStartPos;
                adjustStartPos.y = 0f;
                // Length and direction are measured on the flat XZ plane; with the cursor on the
                // start point the direction is zero and the count becomes 0.
                float len = Vector3.Distance(adjustEndPos, adjustStartPos);
                Vector3 direction = Vector3.Normalize(adjustEndPos - adjustStartPos);
                float objLenX = sourceObj.transform.localScale.x;
                float objLenZ = sourceObj.transform.localScale.z;
                // At an extra yaw of 0, 180, -180, 360 and so on the X length is used, otherwise
                // the Z length, each scaled by the source's local scale. Negative angles work
                // because -90 % 180 is -90, not 0.
                float prefabLen = (increaseRotation % 180 == 0) ? (prefabLenX * objLenX) : (prefabLenZ * objLenZ);
                float sourceNum = len / prefabLen;
                // Rounding up makes the row reach at least to the cursor. Example: len 7 and
                // prefabLen 2 give 3.5, so 4 copies, pushLen 8, and changeEndPos lies 8 units from
                // the start.
                this.objNum = Mathf.CeilToInt(sourceNum);
                float pushLen = this.objNum * prefabLen ;
                Vector3 changeEndPos = this.dragStartPos + direction * pushLen;

                // The preview list is resized to objNum by appending clones at the end or removing
                // them from the front; the positions are reassigned below in either case.
                if (objNum > dragObjList.Count)
                {
                    IncreaseObjList(objNum - dragObjList.Count, dragObjList, dragStartPos);

                }
                else if (objNum < dragObjList.Count)
                {
                    DecreaseObjList(dragObjList.Count - objNum, dragObjList);
                }
                // right is horizontal and perpendicular to the row, so LookRotation turns each
                // copy across the row before the extra yaw is applied; a zero direction keeps the
                // identity rotation.
                Vector3 right = Vector3.Cross(direction, Vector3.up);
                right.Normalize();
                Quaternion rotation = Quaternion.identity;
                if (!right.Equals(Vector3.zero))
                {
                    rotation = Quaternion.LookRotation(right, Vector3.up) * Quaternion.AngleAxis(increaseRotation, Vector3.up);
                }
                float count = 0;
                Vector3 vec = rotation * new Vector3(count, 0, 0);
                for (int i = 0; i < dragObjList.Count; i++)
                {
                    GameObject obj = dragObjList[i];
                    // t steps by 1/count and never reaches 1. In the example above the 4 copies
                    // sit 0, 2, 4 and 6 units from the start, the last one prefabLen short of
                    // changeEndPos.
                    float t = (float)(i) / (float)dragObjList.Count;
                    Vector3 firstOffset = Vector3.Lerp(dragStartPos, changeEndPos, t);
                    Vector3 finalPos = vec + firstOffset;
                    // Every copy takes the source's height rather than the floor-plane height.
                    finalPos.y = sourceObj.transform.position.y;
                    obj.transform.position = finalPos;
                    obj.transform.rotation = rotation;
                }
            }
        }

        void OnGUI()
        {
            Event ev = Event.current;
            // Any mouse press ends the state. applyDrag must be set before ChangeState, because
            // the change runs OnDisable and ApplyBatch; the middle button only consumes the event.
            if (ev.isMouse && ev.type == UnityEngine.EventType.MouseDown)
            {
                if (ev.button == 0)
                {
                    applyDrag = true;
                    StateManager.Instance.ChangeState(typeof(SelectState).Name);
                }
                else if (ev.button == 1)
                {
                    applyDrag = false;
                    StateManager.Instance.ChangeState(typeof(SelectState).Name);
                }
                else if (ev.button == 2)
                {
                }
                ev.Use();
            }
            // Shows the current copy count as a tooltip while a floor point is picked.
            if (picked && objNum >= 0)
            {
                TooltipPanel.Instance.ToolTip = "数量：" + objNum.ToString();
            }
        }
        void ApplyBatch()
        {
            // Commits only after a left click with at least one preview; all the clones, the
            // source's destruction and the new selection go into one command group named Apply
            // Batch.
            if (applyDrag && dragObjList.Count > 0)
            {
                // Clones are created under the source's parent, so world positions and rotations
                // are converted into that parent's space.
                BaseObject parentObj = ObjectManager.Instance.FindObject(sourceObj.ParentObject.ID);
                CommandManager.Instance.Begin("Apply Batch");
                int first = dragObjList.Count - 1;
                float bias = dragObjList[0].transform.position.x - dragObjList[first].transform.position.x;
                List<GameObject> cloneResult = new List<GameObject>();
                for (int i = 0; i < dragObjList.Count; i++)
                {
                    GameObject obj = dragObjList[i];
                    Vector3 pos = obj.transform.position;
                    pos.y = sourceObj.transform.position.y;
                    Quaternion rotate = obj.transform.rotation;
                    Vector3 localPos = parentObj.transform.InverseTransformPoint(pos);
                    Quaternion quaternion = rotate * Quaternion.Inverse(parentObj.transform.rotation);
                    Vector3 localScale = sourceObj.transform.localScale;
                    // Only Placement and PlacementGroup sources are cloned; a preview with any
                    // other tag is destroyed without a clone.
                    if (sourceObj.CompareTag("Placement"))
                    {
                        Placement plac = (sourceObj as Placement);
                        CmdClonePlacement cmd = new CmdClonePlacement(plac, localPos, quaternion, localScale, FloorPlan.current);
                        CommandManager.Instance.Execute(cmd);
                        Placement result = cmd.GetResult();
                        Selector.Instance.AddCandidate(result.gameObject);
                        cloneResult.Add(result.gameObject);
                    }
                    else if (sourceObj.CompareTag("PlacementGroup"))
                    {
                        PlacementGroup placGroup = (sourceObj as PlacementGroup);

                        CmdCloneGroup cmd = new CmdCloneGroup(placGroup, localPos, quaternion, localScale);
                        CommandManager.Instance.Execute(cmd);
                        BaseObject result = cmd.GetResult();
                        Selector.Instance.AddCandidate(result.gameObject);
                        cloneResult.Add(result.gameObject);
                    }
                    GameObject.Destroy(obj);
                }
                this.dragObjList.Clear();
                // destroy source placement
                CommandManager.Instance.Execute(new CmdDestroyObject(this.sourceObj));

                //add new placements (select)
                CommandManager.Instance.Execute(new CmdSelectList(cloneResult));
                CommandManager.Instance.Commit();
            }
            else
            {
                // For a cancelled or empty batch, the hidden source is shown again and all
                // previews are destroyed.
                this.sourceObj.gameObject.SetActive(true);
                for (int i = 0; i < dragObjList.Count; i++)
                {
                    GameObject obj = dragObjList[i];
                    GameObject.Destroy(obj);
                }
                dragObjList.Clear();
            }
        }
        /// <summary>
        /// Appends addObjNum active copies of the source at the row origin. Each keeps the source's
        /// tag, goes on Ignore Raycast so physics raycasts pass through it, and is parented to this
        /// component.
        /// </summary>
        private void IncreaseObjList(int addObjNum, List<GameObject> dragObjList, Vector3 dragStartPos)
        {
            for (int i = 0; i < addObjNum; i++)
            {
                //生成临时物体
                GameObject go = Instantiate(sourceObj.gameObject, dragStartPos, Quaternion.identity) as GameObject;
                go.SetActive(true);
                go.name = "TempObject";
                go.tag = sourceObj.tag;
                ObjectUtil.SetLayerRecursively(go, "Ignore Raycast");
                go.transform.parent = transform;
                dragObjList.Add(go);
            }
        }
        /// <summary>
        /// Destroys the first removeObjNum previews and removes them from the front of the list;
        /// the loop stops early if the list is shorter, and the next Update repositions the
        /// remaining previews.
        /// </summary>
        private void DecreaseObjList(int removeObjNum, List<GameObject> dragObjList)
        {
            for (int i = 0; i < removeObjNum; i++)
            {
                if (i >= dragObjList.Count)
                {
                    break;
                }
                GameObject obj = dragObjList[i];
                obj.transform.parent = null;
                GameObject.Destroy(obj);
            }
            dragObjList.RemoveRange(0, removeObjNum);
        }
        /// <summary>
        /// Intersects the mouse ray with a horizontal plane at y = 0, or at the current floor
        /// plan's Offset height (normal up, distance -Offset), and records the hit; a ray parallel
        /// to the plane or pointing away from it leaves picked false.
        /// </summary>
        private bool Pick()
        {
            //hack
            Vector3 pos = Input.mousePosition;
            pos.z = 0;
            Ray ray = Camera.main.ScreenPointToRay(pos);
            Plane pickPlane = new Plane(Vector3.up, 0.0f);
            if (FloorPlan.current)
            {
                pickPlane = new Plane(Vector3.up, -FloorPlan.current.Offset);
            }
            float enter = 0.0f;
            if (pickPlane.Raycast(ray, out enter))
            {
                this.pickedPos = ray.GetPoint(enter);
                picked = true;
            }
            else
            {
                picked = false;
            }
            return picked;
        }
    }
}

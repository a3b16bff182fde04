/*
 * Lets the user pick an item in the catalog panel and drop it onto the ground as a placement.
 * While the component is enabled it listens to the panel's ClickSpecies event. Each click records
 * the bundle, class info and icon, and builds a preview object through CreatePlacement when the
 * prefab name changes. Each frame, Update hides the preview while the mouse is over any GUI.
 * Otherwise it raycasts the mouse onto the y = 0 plane and moves the preview to the snapped hit;
 * on left release it issues a CmdCreatePlacement inside one command transaction and returns to the
 * previous state. OnGUI draws the item's icon beside the cursor while the cursor is over the
 * catalog panel.
 */
using UnityEngine;

namespace Dranonor
{
    public class DragBuildingState : MonoBehaviour
    {

        /// <summary>
        /// Preview placement that follows the cursor. It is destroyed through ObjectManager when a
        /// different item is clicked or the component is disabled, so at most one exists.
        /// </summary>
        private GameObject puttingObject;
        /// <summary>
        /// Set by Pick each frame: true when the mouse ray hit the ground plane, and pickedPos then
        /// holds the hit point; on a miss pickedPos keeps its last value.
        /// </summary>
        private bool picked;
        private Vector3 pickedPos = Vector3.zero;
        BundleObj bundleObj;
        string prefabName;
        public bool drawIconGUIOnly = true;
        bool dragIcon = false;
        Texture curTexture;
        Dranonor.ClassInfo curClrInfo;

        /// <summary>
        /// Handler for the catalog's ClickSpecies event. Comparing prefab names means clicking the
        /// same item again keeps the current preview. A different item destroys the old preview
        /// before building a new one.
        /// </summary>
        private void Callback(Dranonor.ClassInfo clrInfo, BundleObj obj)
        {
            this.bundleObj = obj;
            this.curClrInfo = clrInfo;

            dragIcon = true;
            string name = this.bundleObj.prefabName;
            this.curTexture = obj.texture;
            if (this.prefabName != name)
            {
                this.prefabName = name;
                if (this.puttingObject)
                {
                    ObjectManager.Instance.DestroyObject(this.puttingObject.GetComponent<BaseObject>());
                    this.puttingObject = null;
                }
                GameObject puttingObject = CreatePlacement();
                this.puttingObject = puttingObject;
            }
        }
        private void OnEnable()
        {

            puttingObject = null;
            // Paired with the unsubscribe in OnDisable so one handler is attached per enable
            // cycle.
            CatalogPanel.Instance.ClickSpecies += Callback;
        }

        /// <summary>
        /// Builds the preview at the floor plan origin with no rotation; UpdateCursor overwrites
        /// its position every frame. It reads curClrInfo, which Callback sets before calling it.
        /// </summary>
        public GameObject CreatePlacement()
        {
            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            string id = ObjectManager.Instance.GenObjectID();
            Placement p = ObjectManager.Instance.CreateObject<Placement>(id, FloorPlan.current);
            p.transform.localPosition = pos;
            p.transform.localRotation = rot;
            p.BuildParam(this.name, this.curClrInfo.id);
            return p.gameObject;
        }

        void OnDisable()
        {
            if(puttingObject)
            {
                ObjectManager.Instance.DestroyObject(puttingObject.GetComponent<BaseObject>());
                puttingObject = null;
            }
            CatalogPanel.Instance.ClickSpecies -= Callback;

            // Clearing the prefab name makes the first click after re-enabling always build a new
            // preview, even for the item clicked last time.
            this.prefabName = string.Empty;
            this.dragIcon = false;
        }
        void Update()
        {
            // Over GUI the preview is hidden and no picking happens. A left release there leaves
            // for the previous state without creating anything.
            if (GUIManager.Instance.isMouseOverAny())
            {
                if (puttingObject)
                {
                    puttingObject.SetActive(false);
                    if (Input.GetMouseButtonUp(0))
                    {
                        StateManager.Instance.ChangePrevState();
                    }
                }
            }
            else
            {
                if (puttingObject)
                {
                    puttingObject.SetActive(true);
                }
                // Pick must run first so UpdateCursor and PutStuff use this frame's hit point.
                Pick();
                UpdateCursor();
                if (Input.GetMouseButtonUp(0))
                {
                    PutStuff();
                }
            }
        }

        /// <summary>
        /// Casts the mouse ray onto the horizontal plane through the world origin (normal up,
        /// distance 0). A ray parallel to or pointing away from that plane misses, and picked
        /// becomes false.
        /// </summary>
        private void Pick()
        {

            Vector3 point = Input.mousePosition;
            point.z = 0;
            Ray ray = Camera.main.ScreenPointToRay(point);
            Plane plane = new Plane(Vector3.up, 0);
            float distance = 0F;

            if (plane.Raycast(ray, out distance))
            {
                pickedPos = ray.GetPoint(distance);
                picked = true;
            }
            else
            {
                picked = false;
            }
        }


        /// <summary>
        /// Shows the preview only when the last pick hit. The snapped position is applied either
        /// way, so on a miss the hidden preview sits at the last hit point.
        /// </summary>
        private void UpdateCursor()
        {
            if (puttingObject == null) return;
            if (picked)
            {
                puttingObject.SetActive(true);
            }
            else
            {
                puttingObject.SetActive(false);
            }
            Vector3 pos = SnapPanel.Instance.SnapPosition(pickedPos);
            puttingObject.transform.position = pos;
        }

        /// <summary>
        /// Wraps the creation in a Begin/Execute/Commit transaction so it forms one command. The
        /// position is made relative to the current floor plan when one exists, otherwise to the
        /// world: a preview at (5, 0, 3) with the floor plan at (0, 2, 0) stores (5, -2, 3).
        /// </summary>
        private void PutStuff()
        {

            if (picked == false || puttingObject == null) return;
            CommandManager.Instance.Begin("CreatePlacement");

            Vector3 pos = puttingObject.transform.position - World.current.transform.position;
            if (FloorPlan.current)
            {
                pos = puttingObject.transform.position - FloorPlan.current.transform.position;
            }
            // Uses the preview's rotation, unit scale and the default placement name; the class id
            // comes from the last catalog click.
            CmdCreatePlacement cmdCreate = new CmdCreatePlacement(Placement.DefaultName, this.curClrInfo.id, pos, puttingObject.transform.rotation, Vector3.one, FloorPlan.current);
            CommandManager.Instance.Execute(cmdCreate);
            CommandManager.Instance.Commit();
            StateManager.Instance.ChangePrevState();
            
        }


        /// <summary>
        /// GUI coordinates grow downward, so mouse y is flipped against Screen.height. Square icons
        /// draw at 64 x 64 and others at one sixth of their size: a 384 x 192 texture draws at 64 x
        /// 32.
        /// </summary>
        private void OnGUI()
        {
            GUI.depth = 0;
            Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

            if (dragIcon)
            {
                bool isOverPanel = CatalogPanel.Instance.isPointOver(mousePos);
                if (isOverPanel && bundleObj != null && curTexture != null)
                {
                    int w = 64;
                    int h = 64;
                    if (curTexture.width != curTexture.height)
                    {
                        w = curTexture.width / 6;
                        h = curTexture.height / 6;
                    }
                    Rect rect = new Rect(mousePos.x, mousePos.y, w, h);
                    GUI.DrawTexture(rect, curTexture);
                }
            }
        }
    }
}

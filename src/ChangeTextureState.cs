/*
 * Lets the user drop a texture bundle onto a shape placement or a loft under the mouse. Each
 * frame, Pick raycasts into the scene and finds the first Placement or Loft on the way up from the
 * hit object, and ProcessPickLoft highlights a hovered loft. The cursor shows whether a bundle is
 * being carried. On left-button release, UpdateStuff applies the bundle through a command. While
 * the state is enabled the selector is off and the drag icon may leave its panel.
 */
using UnityEngine;
namespace Dranonor
{
    public class ChangeTextureState : MonoBehaviour
    {
        protected Vector3 pickedPos = Vector3.zero;
        protected int pickedTriangleIdx = -1;
        protected GameObject pickedObj, pickedParentObj;
        private bool pressed = false;
        private OrbitCamera orbit;
        private BundleObj bundleObj = null;
        /// <summary>
        /// Loft highlighted by hover, kept so it can be deselected when the pointer leaves it.
        /// </summary>
        private Loft lastPickedLoft;

        void Awake()
        {
            orbit = Camera.main.GetComponent<OrbitCamera>(); ;
        }
        void OnEnable()
        {
            object param = StateManager.Instance.Param;
            // The state parameter is expected to be a BundleObj; anything else leaves bundleObj
            // null, and then UpdateStuff applies nothing.
            bundleObj = param as BundleObj;

            DragIcon.Instance.AllowedIconOutside = true;
            DragIcon.Instance.ShowIcon(true, bundleObj);

            // The selector is disabled so clicks apply textures instead of changing the selection;
            // OnDisable turns it back on.
            Selector.Instance.enabled = false;
        }

        void OnDisable()
        {
            DragIcon.Instance.ShowIcon(false);
            PuttingCursor.Instance.Show(false);
            Selector.Instance.enabled = true;
        }
        void UpdateCursor()
        {
            PuttingCursor.Instance.Show(false);
        }
        void Update()
        {
            this.Pick();
            ProcessPickLoft();

            if (Input.GetMouseButtonDown(0))
            {
                pressed = true;
            }
            if (orbit.isControlling)
            {
                pressed = false;
            }
            // Shows a FILL cursor when a bundle is carried and an UNFILL cursor otherwise.
            if (bundleObj != null)
            {
                PuttingCursor.Instance.Show(true, CursorType.FILL, pickedPos);
            }
            else
            {
                PuttingCursor.Instance.Show(true, CursorType.UNFILL, pickedPos);
            }

            if (pressed)
            {
            }

            // The texture is applied on release, so the drag icon is dropped onto whatever is
            // under the pointer at that moment.
            if (Input.GetMouseButtonUp(0))
            {
                UpdateStuff();
                 
            }
            if (StateUtil.CheckReturnSelectState())
            {
                return;
            }
        }
        /// <summary>
        /// A hovered loft is deselected and selected again on each frame, with its control points
        /// hidden; when the pointer is off every loft, the last one is deselected and forgotten.
        /// </summary>
        void ProcessPickLoft()
        {
            if (pickedObj != null && pickedObj.CompareTag("Loft"))
            {
                if (lastPickedLoft != null)
                {
                    lastPickedLoft.OnDeselect();
                }
                lastPickedLoft = pickedObj.GetComponent<Loft>();
                lastPickedLoft.OnSelect();
                lastPickedLoft.ShowLoftPoints(false);
            }
            else if (lastPickedLoft != null)
            {
                lastPickedLoft.OnDeselect();
                lastPickedLoft = null;
            }
        }
        private void Pick()
        {
            Vector3 pos = Input.mousePosition;
            pos.z = 0;
            Ray ray = Camera.main.ScreenPointToRay(pos);

            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                // Walks from the hit object up through its parents and stops at the first
                // Placement or Loft. A Placement whose bundle is not a Shape clears the pick
                // instead of searching further up, and pickedPos is updated only for shape
                // placements.
                for (Transform t = hit.transform; t; t = t.parent)
                {
                    if (t.CompareTag("Placement"))
                    {
                        Placement plac = t.GetComponent<Placement>();
                        BundleObj obj = BundleLibrary.Instance.FindBundleObj(plac.BundleId);
                        if (obj.type == BundleType.Shape)
                        {
                            pickedObj = t.gameObject;
                            pickedPos = hit.point;
                        }
                        else
                        {
                            pickedObj = null;
                        }

                        return;
                    }
                    else if (t.CompareTag("Loft"))
                    {
                        pickedObj = t.gameObject;
                        return;
                    }
                }
            }

            pickedObj = null;
        }

        protected void UpdateStuff()
        {
            if (bundleObj == null)
            {
                return;
            }
            //hack
            if (pickedObj != null)
            {
                if (pickedObj.CompareTag("Loft"))
                {
                    Loft loft = pickedObj.GetComponent<Loft>();
                    // The loft gets a white tint, a texture bundle ID derived from the carried
                    // bundle and its existing section radius, so only its texture changes.
                    string texId = Util.GetCustomTexBundleId(bundleObj.id);
                    LoftDecorateParam param = new LoftDecorateParam();
                    param.Color = Color.white;
                    param.TexBundleID = texId;
                    param.SectionRadius = loft.SectionRadius;
                    CommandManager.Instance.Execute(new CmdChangeLoftDeceroteParam(loft.ID, param));
                }
                else
                {
                    Placement plac = pickedObj.GetComponent<Placement>();
                    CommandManager.Instance.Execute(new CmdCustomTexture(plac.ID, bundleObj.id));
                }
                // The drag icon is hidden once a texture has been applied.
                DragIcon.Instance.ShowIcon(false);
            }



        }
    }
}

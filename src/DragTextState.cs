/*
 * Places a 3D text object where the user releases the left button. OnEnable reads the BundleObj
 * from Param, disables the selector and shows the drag icon. Each Update takes the snapped pick
 * position from StateUtil; when the mouse is off the GUI, a left release runs CmdCreateText3D
 * there and switches to SelectState. OnDisable reverses the enable steps.
 */
using UnityEngine;

namespace Dranonor
{
    public class DragTextState : MonoBehaviour
    {
        Vector3 mHitNormal;
        OrbitCamera orbit;
        private PickedInfo mPickedInfo;
        private Vector3 mPickedPos;
        private BaseObject mPickedObj;
        private Vector3 mPickedOrgPos;
        private BundleObj bundleObj;

        private void Awake()
        {
            this.orbit = Camera.main.GetComponent<OrbitCamera>();
        }
        void OnEnable()
        {
            object param = StateManager.Instance.Param;
            this.bundleObj = param as BundleObj;

            Selector.Instance.ClearSelection();
            // The selector stays off for the whole state so clicks place text instead of
            // selecting; OnDisable turns it back on.
            Selector.Instance.enabled = false;

            DragIcon.Instance.AllowedIconOutside = true;
            DragIcon.Instance.ShowIcon(true, this.bundleObj);

            StateUtil.InitRegisterEvent();
        }

        void OnDisable()
        {

            DragIcon.Instance.ShowIcon(false);
            this.bundleObj = null;
            PuttingCursor.Instance.Show(false);
            Selector.Instance.enabled = true;
            PromptPanel.Instance.HidePanel();
            StateUtil.ClearRegisterEvent();
        }

        void Update()
        {
            // Pick info is refreshed every frame, even over GUI, so mPickedPos is current when a
            // release is handled.
            StateUtil.UpdatePickPos(FloorPlan.current, out this.mPickedInfo);
            this.mPickedPos = this.mPickedInfo.PickedPos;
            this.mPickedOrgPos = this.mPickedInfo.PickedOrgPos;
            this.mPickedObj = this.mPickedInfo.PickedObj;
            this.mHitNormal = this.mPickedInfo.PickedNormal;

            this.mPickedPos = SnapPanel.Instance.SnapPosition(this.mPickedPos);

            bool _isMouseOverAny = GUIManager.Instance.isMouseOverAny();

            if (_isMouseOverAny == false)
            {
                this._Update();
            }
            else
            {
                // Over GUI the alignment guides and placing cursor are cleared, and releases are
                // ignored.
                StateUtil.ClearAlign();
                PuttingCursor.Instance.Show(false);
            }
            if (StateUtil.CheckReturnSelectState()) return;
        }

        protected void _Update()
        {
            if (Input.GetMouseButtonUp(0))
            {
                UpdateStuff();
            }
        }

        /// <summary>
        /// Without a bundle the release is ignored and the state stays active. The bundle only
        /// gates creation, because the command receives just the snapped position and floor plan.
        /// </summary>
        protected void UpdateStuff()
        {
            if (this.bundleObj == null) return;
            CommandManager.Instance.Execute(new CmdCreateText3D(this.mPickedPos, FloorPlan.current));
            StateManager.Instance.ChangeState(typeof(SelectState).Name);
        }
    }
}

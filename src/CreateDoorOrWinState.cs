/*
 * Inserts a door or window into a wall. The state parameter names the bundle and says whether it
 * is a window. Each Update picks and snaps a floor position and looks for a visible wall near it.
 * Once a wall is found, a preview DoorOrWindow is created on it; the preview follows the cursor
 * and moves to another wall when the cursor does. A left click released without a camera orbit in
 * between removes the preview, creates the real object on the wall in one command group, selects
 * it and returns to SelectState.
 */
using UnityEngine;


namespace Dranonor
{
    public class CreateDoorOrWinState : MonoBehaviour
    {

        private string mBundleID = null;
        private bool mIsWindow = false;
        private bool pressed = false;
        PickedInfo mPickedInfo;
        private Vector3 mPickedPos, mPickedOrgPos;
        private Wall mAdsorbWall = null;
        private Vector3 mHitNormal;

        private OrbitCamera orbit;
        /// <summary>
        /// Preview object, created when the first wall is found and destroyed by
        /// ClearDragDoorOrWin.
        /// </summary>
        private DoorOrWindow mDragDoorOrWin = null;

        void Awake()
        {
            orbit = Camera.main.GetComponent<OrbitCamera>();
        }
        void OnEnable()
        {
            object param = StateManager.Instance.Param;

            Selector.Instance.enabled = false ;

            // The parameter format is "bundleId;isWindow", for example "abc;true"; a missing
            // second part fails on the index, and anything other than true or false fails in
            // bool.Parse.
            string[] pm = param.ToString().Split(';');
            mBundleID = pm[0];
            mIsWindow = bool.Parse(pm[1]);

            BundleObj bundleObj = BundleLibrary.Instance.FindBundleObj(mBundleID);

            DragIcon.Instance.AllowedIconOutside = true;
            DragIcon.Instance.ShowIcon(true, bundleObj);

            // Events registered here are cleared again in OnDisable.
            StateUtil.InitRegisterEvent();
        }
        void OnDisable()
        {
            StateUtil.ClearRegisterEvent();
            Selector.Instance.enabled = true ;
            DragIcon.Instance.ShowIcon(false);

            ClearDragDoorOrWin();

            StateUtil.ResetAdsorbWall();


        }
        private void ClearDragDoorOrWin()
        {
            if (mDragDoorOrWin != null)
            {
                mDragDoorOrWin.transform.parent = null;
                ObjectManager.Instance.DestroyObject(mDragDoorOrWin);
            }
        }
        void Update()
        {
            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);

            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;
            mHitNormal = mPickedInfo.PickedNormal;
            mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);

            // Walls that are not shown count as absent, so a hidden wall never takes the preview.
            mAdsorbWall = StateUtil.GetAdsorbWall(mPickedPos);
            if (mAdsorbWall != null)
            {
                if (!mAdsorbWall.IsShown)
                {
                    mAdsorbWall = null;
                }
            }

            bool overGUI = GUIManager.Instance.isMouseOverAny();
            if (!overGUI)
            {
                _Update();
            }
            else
            {
                // Over the GUI, alignment hints, the cursor and the wall highlight are cleared and
                // no placement input is handled.
                StateUtil.ClearAlign();
                PuttingCursor.Instance.Show(false);
                StateUtil.ResetAdsorbWall();
            }
        }

        /// <summary>
        /// In perspective view the preview is pushed half the wall thickness along the hit normal,
        /// onto the face the ray hit; in orthographic view it stays on the projected point. With no
        /// wall under the cursor, the preview keeps sliding along its current parent wall.
        /// </summary>
        void UpdateDoorOrWinPos()
        {
            if (mDragDoorOrWin != null)
            {
                Vector3 targetPos;
                if (mAdsorbWall != null)
                {
                    // hack
                    if (Global.mainCamera.orthographic)
                    {
                        targetPos = mAdsorbWall.Project(mPickedPos);
                    }
                    else
                    {
                        targetPos = mAdsorbWall.Project(mPickedPos) + mHitNormal * (mAdsorbWall.Thick / 2);
                    }
                }
                else if (mDragDoorOrWin.ParentObject != null)
                {
                    Wall wall = mDragDoorOrWin.ParentObject as Wall;
                    targetPos = wall.Project(mPickedPos);
                }
                else
                {
                    targetPos = mPickedPos;
                }
                mDragDoorOrWin.Position = targetPos;
            }
        }

        protected void _Update()
        {
            // If CheckReturnSelectState leaves the state, nothing else runs this frame.
            if (StateUtil.CheckReturnSelectState())
            {
                return;
            }
            if (Input.GetMouseButton(0))
            {
                pressed = true;
            }
            if (mAdsorbWall != null)
            {
                // The preview is created once, on the first wall found: it is built with picking
                // disabled, and the drag icon is hidden in its place.
                if (mDragDoorOrWin == null)
                {
                    mDragDoorOrWin = ObjectManager.Instance.CreateObject<DoorOrWindow>(ObjectManager.Instance.GenObjectID(), mAdsorbWall);
                    mDragDoorOrWin.Position = mAdsorbWall.Project(mPickedPos);
                    mDragDoorOrWin.BundleID = mBundleID;
                    mDragDoorOrWin.IsWindow = mIsWindow;
                    mDragDoorOrWin.Build();
                    mDragDoorOrWin.PickEnabled = false;
                    DragIcon.Instance.ShowIcon(false);
                }
                else if (!mDragDoorOrWin.ParentObject.ID.Equals(mAdsorbWall.ID))
                {
                    mDragDoorOrWin.ParentObject = mAdsorbWall;
                }

            }
            UpdateDoorOrWinPos();

            // A camera orbit clears pressed, so releasing the button after orbiting places
            // nothing.
            if (orbit.isControlling)
            {
                pressed = false;
            }

            if (Input.GetMouseButtonUp(0) && pressed)
            {
                UpdateStuff();
                StateManager.Instance.ChangeState(typeof(SelectState).Name);

            }
        }

        protected void UpdateStuff()
        {
            ClearDragDoorOrWin();

            if (mDragDoorOrWin != null && mDragDoorOrWin.ParentObject != null)
            {
                Wall wall =  mDragDoorOrWin.ParentObject as Wall;
                // Add hole to wall and create doorOrWin
                CommandManager.Instance.Begin("Create DoorOrWin");
                // The position is the picked point projected onto the wall, and the new object
                // then replaces the current selection.
                CmdCreateDoorOrWin cmdCreateDoorOrWin = new CmdCreateDoorOrWin("doorOrWin", mBundleID, wall.Project(mPickedPos), mIsWindow, wall);
                CommandManager.Instance.Execute(cmdCreateDoorOrWin);
                DoorOrWindow doorOrWin = cmdCreateDoorOrWin.GetResult();
                CommandManager.Instance.Execute(new CmdChangeSelection(Selector.Instance.SelectedList,doorOrWin.gameObject));
            
                CommandManager.Instance.Commit();
            }
        }


    }
}

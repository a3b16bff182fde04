/*
 * Context menu for a selected wall corner, offering removal or deletion through the command
 * system. Show stores the WallCorner component of the given object, and the parameter panel
 * follows the same language and toggle pattern as the other menus but has no input fields.
 * OnRemove and OnDelete each wrap their corner command and a regeneration of every room on the
 * current floor plan in one named Begin/Commit group, so a single undo reverts both.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.EventSystems;



namespace Dranonor

{
    public class CornerMenu : BaseMenu
    {
        
        public GameObject panelParam_cn;
        public GameObject panelParam_en;
        public GameObject panelParam;
        public Toggle toggleParam;
        
        /// <summary>
        /// Set by Show on open and cleared on close; both actions do nothing while it is null.
        /// </summary>
        private WallCorner corner = null;

        protected override void Init()
        {
            base.Init();

            menuTag = "WallCorner";
            // pannel param
            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
            }
            else
            {
                panelParam = panelParam_en;
            }
        }

        // Use this for initialization
        void Start()
        {
            panelParam.SetActive(false);
        }
        
        /// <summary>
        /// Closes the panel first, then swaps the target. Returns the requested flag even when no
        /// WallCorner is found.
        /// </summary>
        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);
            CloseParamPanel();
            if (show)
            {
                corner = obj.GetComponent<WallCorner>();
                if (corner == null)
                {
                    Debug.Log("corner == null");
                }
            }
            else
            {
                corner = null;
            }
            return show;
        }

        private void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }
        private void AcceptModify()
        {
            if (corner == null)
                return;
        }

        #region listener
        public void OnParam(Toggle toggle)
        {
            
            if (toggle.isOn)
            {
                panelParam.SetActive(true);
            }
            else
            {
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }

        /// <summary>
        /// A corner joining exactly two walls is undocked; any other wall count (one, three or
        /// more) is handed to OnDelete instead.
        /// </summary>
        public void OnRemove()
        {
            CloseParamPanel();
            if (corner != null)
            {
                if (corner.Walls.Count == 2)
                {
                    CommandManager.Instance.Begin("RemoveCorner");
                    // Rooms are regenerated after the corner change, so they are built from the
                    // changed walls.
                    CommandManager.Instance.Execute(new CmdUnDockWallCorner(corner));
                    CommandManager.Instance.Execute(new CmdGenerateAllRooms(FloorPlan.current));
                    CommandManager.Instance.Commit();
                }
                else
                {
                    OnDelete();
                }
            }
        }

        /// <summary>
        /// Destroys the corner and regenerates all rooms of FloorPlan.current as one undo group.
        /// </summary>
        public void OnDelete()
        {
            CloseParamPanel();
            if (corner != null)
            {
                CommandManager.Instance.Begin("DelCorner");
                CommandManager.Instance.Execute(new CmdDestroyWallCorner(corner));
                CommandManager.Instance.Execute(new CmdGenerateAllRooms(FloorPlan.current));
                CommandManager.Instance.Commit();
            }
        }
        #endregion
    }
}

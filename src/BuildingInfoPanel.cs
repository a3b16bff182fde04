/*
 * Shows a single "go to room" button over a building when the selection settles on exactly one
 * object tagged Building, and hides it otherwise. Start subscribes onChangeSelection to the
 * Selector's completion event. That handler records the building, projects the centre of its
 * bounds to screen space and places the button there. goRoomAction sets the toolbar level title
 * from the building's last chosen plan, then asks LevelController to move inside. Awake sets the
 * static Instance so other scripts, such as the touch handler, can hide the button.
 */
using UnityEngine;


namespace Dranonor
{
    /// <summary>
    /// 建筑物信息窗体
    /// </summary>
    public class BuildingInfoPanel : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it stays null for any script that reads it before this component has
        /// awoken.
        /// </summary>
        public static BuildingInfoPanel Instance { get; private set; }

        GameObject target;
		Vector3 buildPos;
        private Vector2 showPos = Vector2.zero;
        public GameObject goRoomBtn= null;
        /// <summary>
        /// Set only when a Building is selected and never cleared on hide, so goRoomAction acts on
        /// the last building the button was shown for.
        /// </summary>
        public Building currBuilding = null;

        private bool infoPanelShowStatus = false;
        
        private void Awake()
        {
            Instance = this;
        }
        // Use this for initialization
        void Start()
        {
            // Subscribing in Start requires Selector.Instance to exist by then.
            Selector.Instance.OnSelectedComplete += onChangeSelection;
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void onChangeSelection()
        {
            // Any count other than one, including an empty or multiple selection, hides the
            // button.
            if (Selector.Instance.SelectedList.Count == 1)
            {
                GameObject tmp  = Selector.Instance.SelectedList[0];
                target = tmp;
                if(target.tag == "Building")
                {
                    Building build = target.GetComponent<Building>();
                    buildPos = build.GetBounds().center;
                    // WorldToScreenPoint returns pixels measured from the bottom-left corner, and
                    // they are used unchanged as anchoredPosition, so the button lands over the
                    // building when its anchor is the bottom-left of a full-screen parent.
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(buildPos);
                    showPos = new Vector2(screenPos.x, screenPos.y);
                    currBuilding = build;

                    showInfoPanel();
                }
                else
                {
                    hiddenInfoPanel();
                }   
            }
            else
            {
                hiddenInfoPanel();
            }
        }

        public void showInfoPanel()
        {
            goRoomBtn.gameObject.SetActive(true);
            RectTransform tr = goRoomBtn.GetComponent<RectTransform>();
            if(tr != null)
            {
                tr.anchoredPosition = showPos;
            }
        }

        public void hiddenInfoPanel()
        {
            goRoomBtn.gameObject.SetActive(false);
        }

        public void goRoomAction()
        {
            if (currBuilding != null)
            {
                // The title is the 1-based index of the plan whose ID matches lastChangePlanId: a
                // match at index 2 gives "3", shown as "F3". With no match the title is left as it
                // was.
                if (currBuilding.lastChangePlanId != null)
                {
                    for (int i = 0; i < currBuilding.planList.Count; ++i)
                    {
                        if (currBuilding.planList[i].ID == currBuilding.lastChangePlanId)
                        {
                            ToolBarAction.Instance.setLevelBtnTitle((i + 1).ToString());
                            break;
                        }
                    }
                }
                else
                {
                    // No plan has been chosen yet, so the first floor is shown.
                    ToolBarAction.Instance.setLevelBtnTitle("1");
                }
                
                LevelController.Instance.FromOutsideToInside(currBuilding);
            }
            // Runs whether or not a building is set, so the button always closes after the action.
            hiddenInfoPanel();
        }
    }
}

/*
 * Builds one floor-selection button per floor plan and handles its clicks. The constructor
 * instantiates the prefab, names and labels it by 1-based floor number and plan name, and stacks
 * it below earlier items. It colours the item green when its plan is the building's last chosen
 * one, or when it is the first floor and no plan has been chosen yet. A click calls changeLevel,
 * which colours the clicked title green and every other item in ScroolPicker's list white. It then
 * switches LevelController to that plan and updates the toolbar title.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class pickerItem : MonoBehaviour
    {
        private FloorPlan fp;
        private Button btn;
        private Text btnTitle;
        private GameObject parent;
        private int order = 0;

        public pickerItem(FloorPlan fp, GameObject parent,int i,GameObject pf)
        {
            this.fp = fp;
            this.parent = parent;
            // order is 1-based, matching the floor number shown in the label and the toolbar.
            this.order = i + 1;
            GameObject btnObj = (GameObject)GameObject.Instantiate(pf);
            btnObj.name = "btnChangeLevel" + (i+1).ToString();
            btnTitle = btnObj.GetComponentsInChildren<Text>()[0];
            btnTitle.text =" F" + (i + 1).ToString() + "    " + fp.name.ToString();
            if(Building.current.lastChangePlanId != null)
            {
                if(fp.ID == Building.current.lastChangePlanId)
                {
                    btnTitle.color = new Color(127.0f/255,250f/255f,102f/255f,1f);
                }
            }
            else
            {
                if(i == 0)
                {
                    btnTitle.color = new Color(127.0f / 255, 250f / 255f, 102f / 255f, 1f);
                }
            }
            btnObj.transform.SetParent(parent.transform);
            RectTransform rectTform = btnObj.GetComponent<RectTransform>();
            rectTform.localScale = new Vector3(1f, 1f, 1f);
            // Items stack downward by their own height: with a height of 60, index 2 gets y = -30
            // - 120 = -150, and x is half the width.
            rectTform.anchoredPosition = new Vector3(rectTform.rect.width / 2, -rectTform.rect.height / 2 + (-i * rectTform.rect.height), 0);

            //item btn action
            btnObj.GetComponent<Button>().onClick.AddListener(() => { changeLevel(this); });
        }

        /// <summary>
        /// Colours only the given title and leaves the other items' colours unchanged.
        /// </summary>
        public void changeLevel(FloorPlan fp,Text title,int order)
        {
            title.color =new Color(127.0f/255,250f/255f,102f/255f,1f);
            LevelController.Instance.ChangeFloorPlan(fp);
            
            ToolBarAction.Instance.setLevelBtnTitle(order.ToString());
        }

        public void changeLevel(pickerItem pi)
        {
            pi.btnTitle.color = new Color(127.0f / 255, 250f / 255f, 102f / 255f, 1f);
            for(int i = 0; i< ScroolPicker.Instance.piList.Count; i++)
            {
                // Items are told apart by their order number, so every item except the clicked one
                // is reset to white.
                if(ScroolPicker.Instance.piList[i].order != pi.order)
                {
                    ScroolPicker.Instance.piList[i].btnTitle.color = Color.white;
                }
            }
            LevelController.Instance.ChangeFloorPlan(pi.fp);

            ToolBarAction.Instance.setLevelBtnTitle(pi.order.ToString());
        }
    }
}

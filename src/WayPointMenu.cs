/*
 * Context menu for a way point. Show binds the menu to the selected object's WayPoint. The rename
 * toggle opens a panel filled with the current name, and each edit renames the way point at once
 * unless another way point already has that name, in which case a hint is shown. Delete runs a
 * command that removes the way point from the current floor plan.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class WayPointMenu : BaseMenu
    {
        public GameObject rename_cn;
        public GameObject rename_en;

        public GameObject panelRename;

        public Toggle toggleRename;

        protected WayPoint wayPoint;

        InputField txtName;

        GameObject hints;

        protected override void Init()
        {
            base.Init();

            // Both language panels start hidden before one is chosen as panelRename.
            rename_cn.SetActive(false);
            rename_en.SetActive(false);

            menuTag = "WayPoint";

            if (Language.language == "cn")
            {
                panelRename = rename_cn;
            }
            else
            {
                panelRename = rename_en;
            }

            txtName = panelRename.transform.FindChild("InputField").GetComponent<InputField>();

            hints = panelRename.transform.FindChild("Hints").gameObject;

            hints.SetActive(false);

            txtName.onValueChange.AddListener(OnChangeName);
        }

        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);

            CloseRenamePanel();

            this.show = show;
            if (show)
            {
                wayPoint = obj.GetComponent<WayPoint>();
                if (wayPoint == null)
                {
                    Debug.LogError("WayPoint == null");
                }
            }
            else
            {
                wayPoint = null;
            }

            return show;
        }

        public override Vector3 GetWorldPos()
        {
            if (wayPoint == null)
            {
                return base.GetWorldPos();
            }
            // Places the menu one unit above the way point.
            return wayPoint.transform.position + new Vector3(0, 1f, 0);

        }

        void CloseRenamePanel()
        {
            // Unity's bool conversion treats a missing or destroyed panel as false.
            if (panelRename && panelRename.activeSelf)
            {
                toggleRename.isOn = false;
            }
        }


        void AcceptModify()
        {
            if (wayPoint == null)
            {
                return;
            }
        }

        public void OnRename(Toggle toggle)
        {
            if (toggle.isOn)
            {
                panelRename.SetActive(true);
                // Setting the text fires OnChangeName with the same name, and it returns without
                // changing anything.
                txtName.text = wayPoint.name;

            }
            else
            {
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelRename));
            }
        }

        public void OnDelect()
        {
            CommandManager.Instance.Execute(new CmdDeleteWayPoint(wayPoint, FloorPlan.current));

        }


        public void OnChangeName(string input)
        {
            string name = input;

            // Empty input is ignored and leaves the hint as it was.
            if (string.IsNullOrEmpty(name) || wayPoint == null)
            {
                return;
            }
            if (name != wayPoint.name)
            {
                // A duplicate name only shows the hint; the way point keeps its previous name.
                if (WayPointManager.Instance.CheckSameName(name))
                {
                    hints.SetActive(true);
                }
                else
                {
                    wayPoint.SetName(name);
                    hints.SetActive(false);
                }
            }

        }
    }
}

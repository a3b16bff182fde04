/*
 * Lets the user type a new name for a GameObject. showRenamePanel enables the component and stores
 * the target object and starting name, and DrawGUI then draws a text field with confirm and cancel
 * buttons. Confirm accepts the name only when UniqueNames does not contain it; that list is kept
 * by addUniqueName and removeUniqueName.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Dranonor
{
    public class RenamePanel : GUIPanel
    {
        public const string DefaultTitle = "Untitled";

        /// <summary>
        /// When false, DrawGUI drops the pending object and name on its next pass.
        /// </summary>
        private bool isDrawGUI = false;
        GameObject curObj = null;
        string curObjName = string.Empty;

        public static RenamePanel Instance { get; private set; }

        [HideInInspector]
        public List<string> UniqueNames = new List<string>();

        void Awake()
        {
            Instance = this;
            panelWidth = 200;
            panelHeight = 200;
        }
        public override void CalculateRect()
        {
            // Offsets by the full panel size rather than half, e.g. 1920x1080 gives (760, 340).
            int x = Screen.width / 2 - panelWidth;
            int y = Screen.height / 2 - this.PanelHeight;

            rcPanel = new Rect(x, y, panelWidth, panelHeight);
        }

        public void showRenamePanel(GameObject obj, string sname)
        {
            this.enabled = true;
            this.isDrawGUI = true;
            curObj = obj;
            curObjName = sname;
        }

        public override void DrawGUI()
        {
            if (!isDrawGUI)
            {
                curObjName = string.Empty;
                curObj = null;
                return;
            }

            int x = 0;
            int y = 0;
            curObjName = GUI.TextField(new Rect(x, y, 100, 20), curObjName);
            x += 100;
            if (GUI.Button(new Rect(x, y, 50, 20), "确定"))
            {
                // A name already in UniqueNames is refused and the panel stays open.
                if (!UniqueNames.Contains(curObjName))
                {
                    curObj.name = curObjName;
                    Debug.LogError("未实现");
                    this.isDrawGUI = false;
                }
                else
                {
                    print("名称已经存在!");
                }
            }
            x += 50;
            if (GUI.Button(new Rect(x, y, 50, 20), "取消"))
            {
                // Cancel stops drawing and also disables the component.
                this.isDrawGUI = false;
                this.enabled = false;
            }
        }

        public void addUniqueName(string checkName)
        {
            // "Placement" and DefaultTitle are never recorded, so any number of objects may share
            // them.
            if (checkName.CompareTo("Placement") == 0 || checkName.CompareTo(DefaultTitle) == 0)
            {
                return;
            }
            if (!UniqueNames.Contains(checkName))
            {
                UniqueNames.Add(checkName);
            }
        }

        public void removeUniqueName(string checkName)
        {
            // Removing a name that is not listed only logs it.
            if (UniqueNames.Contains(checkName))
            {
                UniqueNames.Remove(checkName);
            }
            else
            {
                Debug.Log("删除的物品不存在! [" + checkName + "]");
            }
        }
    }
}

/*
 * Runs one context menu beside the current selection. It listens for the Selector's
 * selection-complete event and picks a BaseMenu child whose CheckType matches the selected object,
 * or the "MuiltItem" menu when several objects are selected. Each frame it places that menu at the
 * screen projection of worldPos. The fields target, curMenu, worldPos, showPos and show are shared
 * state. GetTargetCalback, SetCurrentMenu and CloseMenu replace that state, while Update only
 * reads it to reposition, hide or re-show the panel. Each path that swaps in a new menu first
 * resets the 3D handles and hides the previous panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

namespace Dranonor
{
    /// <summary>
    /// 物体选中右键菜单逻辑
    /// </summary>
    public class MiniMenu : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake. Menus such as PlacementGroupMenu reach this object through it, for
        /// example to call Show(false).
        /// </summary>
        public static MiniMenu Instance { get; private set; }

        /// <summary>
        /// 当前选中对象
        /// </summary>
        GameObject target;

        /// <summary>
        /// 当前菜单面板
        /// </summary>
        BaseMenu curMenu;

        /// <summary>
        /// 菜单对应物体三维坐标
        /// </summary>
        Vector3 worldPos;

        /// <summary>
        /// 所有菜单面板
        /// </summary>
        List<BaseMenu> subMenus = new List<BaseMenu>();

        /// <summary>
        /// 菜单显示位置 
        /// </summary>
        Vector2 showPos = Vector2.zero;

        /// <summary>
        /// While false, Update hides the menu every frame. CloseMenu, GetTargetCalback and
        /// SetCurrentMenu set it back to true whenever they show or drop a menu.
        /// </summary>
        bool show = true;

        public Vector3 WorldPos
        {
            get
            {
                return worldPos;
            }
            set
            {
                worldPos = value;
            }
        }

        /// <summary>
        /// Re-reads the anchor from the active menu and moves the SimpleHandle center there. With
        /// no menu, the handle is moved to the last stored worldPos.
        /// </summary>
        public void UpdateWorldPos()
        {
            if (curMenu != null)
            {
                worldPos = curMenu.GetWorldPos();
            }
            if (SimpleHandle.Instance != null)
            {
                SimpleHandle.Instance.SetCenterPos(worldPos);
            }
        }

        /// <summary>
        /// Show(false) hides the menu at once. Show(true) only sets the flag, and on the next
        /// Update the still-inactive panel is re-shown because curMenu is kept.
        /// </summary>
        public void Show(bool show)
        {
            this.show = show;
            if (!this.show)
            {
                HideCurMenu();
            }
        }


        public void ReShow()
        {
        }

        /// <summary>
        /// The panel is activated only when the menu's own Show returns true. Update passes false
        /// because it has already set the position that frame.
        /// </summary>
        void ShowCurMenu(bool updatePos)
        {
            if (curMenu == null)
            {
                return;
            }
            if (curMenu.Show(true, target))
            {
                if (updatePos)
                {
                    worldPos = curMenu.GetWorldPos();
                    // worldPos is refreshed first so that GetShowPos projects the menu's current
                    // anchor, not the previous one.
                    curMenu.SetPos(GetShowPos());
                }
                curMenu.gameObject.SetActive(true);
            }
        }

        void HideCurMenu()
        {
            if (curMenu != null)
            {
                curMenu.Show(false, target);
                // The menu is told to hide now, but its GameObject is deactivated only after the
                // frame has rendered, through the coroutine below.
                StartCoroutine(CloseMenuOnEndFrame(curMenu.gameObject));
                
                Tooltips.Instance.HideTooltip();
            }
        }

        IEnumerator CloseMenuOnEndFrame(GameObject bo)
        {
            yield return new WaitForEndOfFrame();
            bo.SetActive(false);
        }

        /// <summary>
        /// 重置菜单栏目标对象3D编辑状态
        /// </summary>
        void ResetHandleState()
        {
            // Clears every 3D editing aid, so a newly chosen menu does not inherit handles from
            // the previous target. Each singleton is checked for null because any of them may be
            // absent.
            if (SimpleHandle.Instance != null)
                SimpleHandle.Instance.Hide();

            if (CtrlHandle.Instance != null)
                CtrlHandle.Instance.Show(false);

            if (SelectState.Instance != null)
                SelectState.Instance.showHandle = false;
        }

        /// <summary>
        /// Selector.Instance must already exist here, because the selection callback is subscribed
        /// before anything else runs.
        /// </summary>
        void Awake()
        {
            Instance = this;
            Selector.Instance.OnSelectedComplete += GetTargetCalback;
            subMenus.Clear();
            // GetComponentsInChildren without includeInactive only finds menus that are active at
            // Awake. Menus must therefore start active, and Start hides them afterwards.
            subMenus.AddRange(transform.GetComponentsInChildren<BaseMenu>());
        }

        void Start()
        {
            // Each menu that starts active is hidden through its own Show(false) so its internal
            // state resets, then deactivated.
            for (int i = 0; i < subMenus.Count; i++)
            {
                if (subMenus[i] == null) continue;

                if (subMenus[i].gameObject.activeSelf)
                {
                    subMenus[i].Show(false, target);
                    subMenus[i].gameObject.SetActive(false);
                }

                // Inactive children are included so every tooltip is found. Each tips text is
                // replaced by its translation from Language.get, so this must run only once.
                TooltipTrigger[] triggers = subMenus[i].GetComponentsInChildren<TooltipTrigger>(true);
                for (int j = 0; j < triggers.Length; j++)
                {
                    triggers[j].tips = Language.get(triggers[j].tips);
                }
            }

        }

        void Update()
        {
            // Rectangle selection, camera control or a disabled Selector hide the menu even when
            // no menu is set. While any of these holds, nothing below runs.
            if (Selector.Instance.drawRectangle || OrbitCamera.Instance.isControlling || !Selector.Instance.enabled)
            {
                HideCurMenu();
                return;
            }

            if (curMenu == null)
                return;

            if (!show)
            {
                HideCurMenu();
                return;
            }

            //判断菜单显示位置
            GetShowPos();
            // GetShowPos writes showPos as a side effect, and that field is used here. When it
            // returns early for a null target, the previous showPos is kept.
            curMenu.SetPos(showPos);

            // Brings the panel back after it was hidden, for example once camera control ends.
            // updatePos is false because the position was just set.
            if (!curMenu.gameObject.activeSelf)
            {
                ShowCurMenu(false);
            }

        }

        void LateUpdate()
        {
            // After a left click that is not over any GUI, on the object already targeted, the
            // anchor of a wall, floor, ceiling or roof menu is re-read from the menu.
            if (Input.GetMouseButtonUp(0) && !GUIManager.Instance.isMouseOverAny() &&
                Selector.Instance.SelectedList.Count > 0 && target == Selector.Instance.SelectedList[0])
            {
                switch (target.tag)
                {
                    case "Wall":
                    case "Floor":
                    case "Ceiling":
                    case "Roof":
                        if (curMenu != null)
                        {
                            worldPos = curMenu.GetWorldPos();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Drops target and menu, and sets show back to true so the next selection can display a
        /// menu without a separate Show(true).
        /// </summary>
        void CloseMenu()
        {
            if (curMenu != null)
            {
                ResetHandleState();
                HideCurMenu();
            }
            target = null;
            curMenu = null;
            this.show = true;
        }

        /// <summary>
        /// 菜单放置坐标
        /// </summary>
        /// <returns></returns>
        Vector2 GetShowPos()
        {
            // With an empty selection, showPos is left unchanged but still goes through the maxX
            // check below.
            if (Selector.Instance.SelectedList.Count == 0)
            {
            }
            else if (Selector.Instance.SelectedList.Count > 1)
            {
                Vector3 p = Camera.main.WorldToScreenPoint(worldPos);
                // p.x - 18 + 50 equals p.x + 32. For example, an anchor projected to (400, 300)
                // gives (432, 300).
                showPos = new Vector2(p.x - 18 + 50f, p.y);
            }
            else
            {
                if (target == null)
                {
                    return Vector2.zero;
                }
                Vector3 p = Camera.main.WorldToScreenPoint(worldPos);
                // A negative z from WorldToScreenPoint means worldPos is behind the camera. x is
                // set to 100000, and this early return skips the maxX check.
                if (p.z < 0)
                {
                    showPos.x = 100000;
                    return showPos;
                }
                // Offsets depend on the tag. For example, a Wall at (400, 300) gives (410, 290),
                // and with the 3D toggle off it becomes (430, 310).
                switch (target.tag)
                {
                    case "Building":
                        showPos = new Vector2(p.x, p.y);
                        break;
                    case "Floor":
                    case "Ceiling":
                    case "Roof":
                        showPos = new Vector2(p.x + 10f, p.y);
                        break;
                    case "Wall":
                        showPos = new Vector2(p.x + 10f, p.y - 10);
                        if (!Switch3DPanel.Instance.Toggle3D)
                        {
                            showPos += new Vector2(20f, 20f);
                        }
                        break;
                    case "WayPoint":
                        showPos = new Vector2(p.x + 20f, p.y);
                        break;
                    default:
                        showPos = new Vector2(p.x - 18 + 50f, p.y);
                        break;
                }
            }

            // The limit is the x of CatalogPanel.PanelRect, or the screen width when there is no
            // catalog panel. Any position past it is replaced by the same 100000 used for points
            // behind the camera.
            float maxX = (CatalogPanel.Instance != null) ? CatalogPanel.Instance.PanelRect.x : Screen.width;
            if (showPos.x > maxX)
            {
                showPos.x = 100000;
            }
            return showPos;
        }

        void GetTargetCalback()
        {
            // Selection changes made during a rectangle drag are ignored here. Update already
            // keeps the menu hidden during the drag.
            if (Selector.Instance.drawRectangle)
            {
                return;
            }

            if (Selector.Instance.SelectedList.Count == 0)
            {
                CloseMenu();
            }
            else if (Selector.Instance.SelectedList.Count > 1)
            {
                // Outside editing mode a multi-selection leaves the current menu and target
                // untouched.
                if (!BaseApp.Instance.IsEditing)
                {
                    return;
                }
                BaseMenu newMenu = GetCurrentMenu("MuiltItem");
                // When the multi menu is already open, the reset and hide are skipped.
                // ShowCurMenu(true) still runs so the menu rebuilds its list of selected objects
                // and repositions.
                if (curMenu != newMenu)
                {
                    ResetHandleState();
                    HideCurMenu();
                    target = null;
                    curMenu = newMenu;
                }
                ShowCurMenu(true);
                this.show = true;

                // The handle gets a null target, so it is centered on the multi menu's anchor
                // rather than attached to one object.
                worldPos = curMenu.GetWorldPos();
                if (SimpleHandle.Instance != null)
                {
                    SimpleHandle.Instance.Show(true, null, worldPos);
                }
            }
            else
            {
                GameObject newTarget = Selector.Instance.SelectedList[0];
                // The menu is rebuilt for the same object when CtrlHandle is showing. Reselecting
                // after PlacementGroupMenu.OnEdit therefore hides the control handle and brings
                // the menu back.
                if (target != newTarget || CtrlHandle.Instance.IsShow())
                {
                    ResetHandleState();
                    HideCurMenu();
                    target = newTarget;
                    curMenu = GetCurrentMenuByTarget();
                    // When no menu matches, target is kept but curMenu stays null, so Update does
                    // nothing. The previous menu has already been hidden above.
                    if (curMenu == null)
                    {
                        return;
                    }

                    ShowCurMenu(true);
                    this.show = true;

                    // Only placement and loft tags get a SimpleHandle, placed at the worldPos that
                    // ShowCurMenu(true) just read.
                    switch (target.tag)
                    {
                        case "Placement":
                        case "PlacementGroup":
                        case "Loft":
                        case "LoftPoint":
                            if (SimpleHandle.Instance != null)
                            {
                                SimpleHandle.Instance.Show(true, target, worldPos);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        BaseMenu GetCurrentMenuByTarget()
        {
            BaseMenu cMenu = null;
            // In editing mode, or in preview mode while DeployManager is deploying, the menu is
            // matched by the BaseObject component. Otherwise only Building, and Placement objects
            // with a non-empty SceneID, get a preview menu.
            if (!BaseApp.Instance.IsEditing)
            {
                if (DeployManager.Instance && DeployManager.Instance.IsDeploying)
                {
                    BaseObject bo = target.GetComponent<BaseObject>();
                    cMenu = GetCurrentMenu(bo);
                }
                else
                {
                    switch (target.tag)
                    {
                        case "Building":
                            cMenu = GetCurrentMenu("Preview_Build");
                            break;
                        case "Placement":
                            if (!string.IsNullOrEmpty(target.GetComponent<Placement>().SceneID))
                            {
                                cMenu = GetCurrentMenu("Preview_Item");
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                BaseObject bo = target.GetComponent<BaseObject>();
                cMenu = GetCurrentMenu(bo);
            }

            return cMenu;
        }

        /// <summary>
        /// Returns the first child whose CheckType accepts the tag, in the order
        /// GetComponentsInChildren returned them in Awake. A null or empty tag gives null.
        /// </summary>
        BaseMenu GetCurrentMenu(string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return null;
            }
            for (int i = 0; i < subMenus.Count; i++)
            {
                if (subMenus[i] != null && subMenus[i].CheckType(tag))
                {
                    return subMenus[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match search as the tag overload, but each menu tests the BaseObject. A
        /// target without BaseObject gives null.
        /// </summary>
        BaseMenu GetCurrentMenu(BaseObject bo)
        {
            if (bo == null)
            {
                return null;
            }
            for (int i = 0; i < subMenus.Count; i++)
            {
                if (subMenus[i] != null && subMenus[i].CheckType(bo))
                {
                    return subMenus[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Forces a menu chosen by tag onto obj, independent of the Selector. If no menu accepts
        /// the tag, the old menu is still hidden, target is set to obj and curMenu becomes null.
        /// </summary>
        public void SetCurrentMenu(string tag, GameObject obj)
        {
            ResetHandleState();
            HideCurMenu();
            target = obj;
            curMenu = GetCurrentMenu(tag);
            if (curMenu == null)
            {
                return;
            }
            ShowCurMenu(true);
            this.show = true;

            worldPos = curMenu.GetWorldPos();
            switch (target.tag)
            {
                case "Placement":
                case "PlacementGroup":
                case "Loft":
                case "LoftPoint":
                    if (SimpleHandle.Instance != null)
                    {
                        SimpleHandle.Instance.Show(true, target, worldPos);
                    }
                    break;
                default:
                    break;
            }
        }

        bool CheckMouseOverUI()
        {
            if (curMenu == null)
            {
                return false;
            }
            return curMenu.IsMouseOver();
        }

    }
}

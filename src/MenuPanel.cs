/*
 * Shows a pop-up list menu. Visible items stack in rows inside a border: CalMenuSize sets the menu
 * size and rcPanel from the visible count, and ReCalMenuItemZone gives each visible item its row.
 * Adding, inserting, removing and showing or hiding items rerun this layout. DrawGUI paints the
 * background and the items, and it hides the menu by disabling the component when an item is
 * clicked or the left mouse button is released.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
    public class MenuPanel : GUIPanel
    {
        //菜单项队列
        public List<MenuItem> menuItems = new List<MenuItem>();

        //菜单背景样式
        public GUIStyle menuStyle;

        //菜单项样式
        public GUIStyle menuItemStyle;

        //菜单显示的标题---貌似没什么用
        public string menuTitle;

        //菜单整体显示的位置
        public Vector2 showPos = Vector2.zero;

        //菜单项的大小
        public Vector2 itemSize = new Vector2(180, 22);

        /// <summary>
        /// Padding in pixels around the rows; it is added on both sides of the width and the
        /// height.
        /// </summary>
        int border = 5; // 菜单边框大小
        Vector2 menuSize = Vector2.zero;    //菜单的大小


        /// <summary>
        /// 更改菜单位置
        /// </summary>
        /// <param name="pos"></param>
        public void SetPos(Vector2 pos)
        {
            showPos = pos;
            // Uses the last computed menuSize, so the rect is only correct after items have been
            // laid out.
            rcPanel = new Rect(showPos.x, showPos.y, menuSize.x, menuSize.y);
        }

        /// <summary>
        /// 显示/隐藏菜单(直接改变整个类的Enable)
        /// </summary>
        /// <param name="show"></param>
        public void ShowMenu(bool show)
        {
            // Showing and hiding only toggle the component's enabled flag; items and layout are
            // kept.
            enabled = show;
        }

        /// <summary>
        /// 显示/隐藏菜单子项
        /// </summary>
        /// <param name="item"></param>
        /// <param name="show"></param>
        public void ShowMenuItem(MenuItem item, bool show)
        {
            item.SetShow(show);
            // Both the size and the row positions depend on the show flags, so both are
            // recomputed.
            CalMenuSize();
            ReCalMenuItemZone();
        }

        public MenuItem AddMenuItem(MenuItem item)
        {
            // Provisional zone; ReCalMenuItemZone replaces it on Start and after any insert,
            // remove or show change.
            item.SetZone(new Rect(border, menuItems.Count * itemSize.y, itemSize.x, itemSize.y));
            item.SetStyle(menuItemStyle);
            menuItems.Add(item);
            CalMenuSize();
            return item;
        }

        public MenuItem InsertMenuItem(int idx, MenuItem item)
        {
            item.SetZone(new Rect(border, idx * itemSize.y, itemSize.x, itemSize.y));
            item.SetStyle(menuItemStyle);
            // List.Insert throws for an idx below 0 or above Count, before the layout is touched.
            menuItems.Insert(idx, item);
            ReCalMenuItemZone();
            CalMenuSize();
            return item;
        }

        public bool RemoveMenuItem(MenuItem item)
        {
            // Returns false if the item is not in the list; the layout is recomputed either way.
            bool b = menuItems.Remove(item);
            ReCalMenuItemZone();
            CalMenuSize();
            return b;
        }

        public bool RemoveMenuItem(int idx)
        {
            // Out-of-range indexes return false and change nothing.
            if(idx<0 || idx>=menuItems.Count)   return false;
            menuItems.RemoveAt(idx);
            ReCalMenuItemZone();
            CalMenuSize();
            return true;
        }

        public void ClearAll()
        {
            // After clearing, the menu shrinks to just the border: 190×10 with the default sizes.
            menuItems.Clear();
            CalMenuSize();
        }

        public MenuItem GetMenuItemAt(int idx)
        {
            if(idx<0 || idx>=menuItems.Count) return null;
            return menuItems[idx];
        }

        //计算绘制范围
        public override void CalculateRect()
        {
            rcPanel = new Rect(showPos.x, showPos.y, menuSize.x, menuSize.y);
        }

        public override void DrawGUI()
        {
            //背景铺底
            GUI.Box(new Rect(0, 0, menuSize.x, menuSize.y), string.Empty, menuStyle);

            //所有项
            for (int i = 0; i < menuItems.Count; ++i)
            {
                // The first clicked item hides the menu and ends the pass, so items below it are
                // not drawn this time.
                if(menuItems[i].OnDraw())
                {
                    ShowMenu(false);
                    return;
                }
            }

            //按下任意键隐藏菜单,但是会影响到鼠标左键事件啊
            if (Input.GetMouseButtonUp(0))
                ShowMenu(false);
        }

        void Awake()
        {
            menuStyle = new GUIStyle();
            menuStyle.normal.background = Resources.Load("GUI/MenuPanel/bg") as Texture2D;

            menuItemStyle = new GUIStyle();
            menuItemStyle.alignment = TextAnchor.MiddleLeft;
            
            // Only a hover background is set, so rows are transparent over the menu background
            // until the pointer is on them.
            menuItemStyle.hover.background = Resources.Load("GUI/MenuPanel/hover") as Texture2D;
        }

        void Start()
        {
            // Lays out and styles items that were in the list before Start, such as ones set in
            // the Inspector.
            ReCalMenuItemZone();
            SetMenuItemStyle();
            CalMenuSize();
        }

        void CalMenuSize()
        {
            int count = 0;
            for (int i = 0; i < menuItems.Count; ++i)
            {
                if (menuItems[i].IsShow()) ++count;
            }
            // With border 5, item size 180×22 and three visible items, the menu is 190×76.
            menuSize = new Vector2(border * 2 + itemSize.x, count * itemSize.y + border * 2);
            rcPanel = new Rect(showPos.x, showPos.y, menuSize.x, menuSize.y);
        }

        void ReCalMenuItemZone()
        {
            int shownCount = 0;
            for (int i = 0; i < menuItems.Count; ++i)
            {
                if (menuItems[i].IsShow())
                {
                    // Rows count only visible items; the second visible item gets y 5 + 22 = 27,
                    // even if hidden items sit before it.
                    menuItems[i].SetZone(new Rect(border, border + shownCount * itemSize.y, itemSize.x, itemSize.y));
                    ++shownCount;
                }
            }
        }

        void SetMenuItemStyle()
        {
            for (int i = 0; i < menuItems.Count; ++i)
            {
                menuItems[i].SetStyle(menuItemStyle);
            }
        }
    }
}

/*
 * Builds a right-click shortcut menu with five items, three of them with cursor icons, and routes
 * every item's click to one handler that logs the item title. The menu is created, filled and
 * hidden in Awake, then Update moves it to the mouse and shows it on each right-button release.
 */
using UnityEngine;
using Dranonor;

namespace Dranonor
{
    public class MenuTest : MonoBehaviour
    {
        private MenuPanel shortcutMenu; //快捷菜单

        private void MenuItemClick(string title, object param)
        {
            Debug.Log("MenuItem Click: " + title);
        }

        void Awake()
        {
            shortcutMenu = gameObject.AddComponent<MenuPanel>();

            // Resources.Load gives null for a missing asset and the as-cast gives null for a wrong
            // type, so any of these icons can be null.
            Texture iconHr = Resources.Load("GUI/Cursor/hand") as Texture;
            Texture iconErase = Resources.Load("GUI/Cursor/eraser") as Texture;
            Texture iconPaint = Resources.Load("GUI/Cursor/Pen") as Texture;

            MenuItem mi = shortcutMenu.AddMenuItem(new MenuItem("演示菜单项1"));
            MenuItem mi2 = shortcutMenu.AddMenuItem(new MenuItem("演示菜单项2"));
            mi.OnClick += MenuItemClick;
            mi2.OnClick += MenuItemClick;

            mi = shortcutMenu.AddMenuItem(new MenuItem("演示菜单项3", iconHr));
            mi.OnClick += MenuItemClick;
            mi= shortcutMenu.AddMenuItem(new MenuItem("演示菜单项4", iconErase));
            mi.OnClick += MenuItemClick;
            mi = shortcutMenu.AddMenuItem(new MenuItem("演示菜单项5", iconPaint));
            mi.OnClick += MenuItemClick;
            shortcutMenu.ShowMenu(false);
         
        }

        void Start()
        {
            
        }

        void Update()
        {
            if (Input.GetMouseButtonUp(1))
            {
                // Input.mousePosition counts y from the bottom of the screen, so y is flipped
                // against Screen.height to count from the top.
                shortcutMenu.SetPos(new Vector2(Input.mousePosition.x,
                    Screen.height - Input.mousePosition.y));
                shortcutMenu.ShowMenu(true);
            }
        }
    }
}

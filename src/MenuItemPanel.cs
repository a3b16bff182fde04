/*
 * Holds one menu entry: a title, an optional icon and a caller-supplied param. MenuPanel assigns
 * its zone and style and calls OnDraw each GUI pass. A click raises OnClick with the title and
 * param, and OnDraw returns true so the owner can close the menu.
 */
using UnityEngine;

namespace Dranonor
{
    [System.Serializable]

    public class MenuItem
    {
        public string title;    //标题
        public Texture icon;    //图标
        public object param;    //控件自带的参数

        private Rect zone;    //按钮的范围
        private GUIStyle style;

        public delegate void ClickEventHandler(string title, object param);
        /// <summary>
        /// Subscribers receive the title and param; the click is still reported through OnDraw's
        /// return value when nobody subscribes.
        /// </summary>
        public event ClickEventHandler OnClick; //事件，本来想直接回调的,用来设置到点击菜单栏上的动作

        /// <summary>
        /// Hidden items draw nothing, cannot be clicked and are skipped by MenuPanel's row layout.
        /// </summary>
        private bool show;  // 是否显示出来

        /// <summary>
        /// 构造函数
        /// </summary>
        public MenuItem()
        {
            icon = null;
            title = "默认菜单项";
            param = null;

            // Placeholder rect until the owning menu calls SetZone.
            zone = new Rect(0, 0, 10, 10);
            style = null;

            show = true;
        }
        public MenuItem(string title, Texture icon = null)
        {
            this.icon = icon;
            this.title = title;
            this.param = null;

            zone = new Rect(0, 0, 10, 10);
            style = null;

            show = true;
        }

        //设置参数
        public void SetUserParam(object param)
        {
            this.param = param;
        }

        //设置范围
        public void SetZone(Rect zone)
        {
            this.zone = zone;
        }

        //设置样式
        public void SetStyle(GUIStyle style)
        {
            this.style = style;
        }

        //设置是否显示
        public void SetShow(bool show)
        {
            this.show = show;
        }

        public bool IsShow()
        {
            return show;
        }

        //画自己
        public bool OnDraw()
        {
            // A hidden item returns false, so it never counts as clicked.
            if (!show) return false;
            int spaceX = 40;    //图片的大小
            if (icon)
            {
                // The icon is centred in a 40 px column measured from x 0, not from zone.x; with a
                // zone height of 22, it is a 22×22 square at x 9.
                float x = (spaceX - zone.height) / 2;
                //这里的x，y是图片的坐标
                GUI.DrawTexture(new Rect(x, zone.y, zone.height, zone.height), icon);
            }

            //原位写标题
            GUI.Label(new Rect(zone.x + spaceX, zone.y, zone.width - spaceX, zone.height), title, style);
            // An invisible button covering the whole zone is drawn after the label with the same
            // style, so the whole row is clickable.
            if (GUI.Button(zone, string.Empty, style))
            {
                if (OnClick != null)
                    OnClick(title, param);
                return true;        //哪个被点击了
            }
            return false;
        }
    }

}

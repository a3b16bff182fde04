/*
 * Drives the toolbar by toggling paired Button objects and setting shared input flags. Awake
 * stores Instance and subscribes switchUI to LevelController's inside/outside notification, and
 * Start calls switchUI(true) for the outside layout. Each paired action shows one button and hides
 * its partner, so the visible button reflects the current state. The rotation lock also sets
 * SwipeRotation.enableRotation and PanMove.extCtrl, and the camera switch raises OnChanged.
 * exitRoom and selectLevel route to ScroolPicker and LevelController, and setLevelBtnTitle
 * prefixes the floor number with F.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

namespace Dranonor
{
    public class ToolBarAction : MonoBehaviour
    {
        public static ToolBarAction Instance { get; private set; }

        // 切换到3D视图取消一些长按可能状态
        public delegate void Change3DDelegate(bool d);
        /// <summary>
        /// Raised only by the camera switch methods after the buttons are swapped, with true for
        /// perspective and false for orthographic.
        /// </summary>
        public event Change3DDelegate OnChanged;

        public Button bdviewBtn_active;
        public Button bdviewBtn_normal;

        public Button lockrotBtn_normal;
        public Button lockrotBtn_action;

        public Button switchcameraBtn_2d;
        public Button switchcameraBtn_3d;

        public Button helpBtn;
        public Button configBtn;

        public Button exit3dBtn;
        public Button exitRoomBtn;

        public Button selectLevelBtn;
        public Text selectLevelTitle;

        // Use this for initialization
        void Awake()
        {
            Instance = this;
            // LevelController.Instance must already exist when this Awake runs.
            LevelController.Instance.OnToInsideChangedToolbar += switchUI;
        }

        [DllImport("__Internal")]
        private static extern void exitMOMODA();

        void Start()
        {   
            switchUI(true);
        }

        // 显示楼体
        public void showBuilding()
        {
            if (bdviewBtn_normal != null && bdviewBtn_active != null)
            {
                setBtnStatus(bdviewBtn_active, true);
                setBtnStatus(bdviewBtn_normal, false);
                // Showing the building sets the plan's show mode to Hide; showYardAll reverses the
                // buttons and uses Full.
                World.current.plan.SetShowMode(FloorPlan.ShowMode.Hide);
            }
        }

        // 显示整个园区
        public void showYardAll()
        {
            if (bdviewBtn_normal != null && bdviewBtn_active != null)
            {
                setBtnStatus(bdviewBtn_active, false);
                setBtnStatus(bdviewBtn_normal, true);
                World.current.plan.SetShowMode(FloorPlan.ShowMode.Full);
            }
        }

        // 锁定 3 / 2 D 视图旋转
        public void lockRotation()
        {
            if (lockrotBtn_normal != null && lockrotBtn_action != null)
            {
                setBtnStatus(lockrotBtn_normal, false);
                setBtnStatus(lockrotBtn_action, true);
                // Locking stops swipe rotation and sets PanMove.extCtrl; unlockRotation and
                // switchUI both restore these flags.
                SwipeRotation.enableRotation = false;
                PanMove.extCtrl = true;
            }
        }

        // 解锁
        public void unlockRotation()
        {
            if (lockrotBtn_normal != null && lockrotBtn_action != null)
            {
                setBtnStatus(lockrotBtn_normal, true);
                setBtnStatus(lockrotBtn_action, false);
                SwipeRotation.enableRotation = true;
                PanMove.extCtrl = false;
            }
        }

        // 切换到透视视图
        public void switchCameraToPerspective()
        {
            if (switchcameraBtn_2d != null && switchcameraBtn_3d != null)
            {
                setBtnStatus(switchcameraBtn_2d, false);
                setBtnStatus(switchcameraBtn_3d, true);
                // A null check means there are no subscribers, so the buttons still swap without
                // raising anything.
                if (OnChanged != null) { OnChanged(true); }
            }
        }

        // 切换到正交视图
        public void switchCameraToOrthgraphic()
        {
            if (switchcameraBtn_2d != null && switchcameraBtn_3d != null)
            {
                setBtnStatus(switchcameraBtn_2d, true);
                setBtnStatus(switchcameraBtn_3d, false);
                if (OnChanged != null) { OnChanged(false); }
            }
        }

        private void setBtnStatus(Button funcBtn, bool status)
        {
            // switchUI calls this for every button field except helpBtn, so all of those fields
            // must be assigned.
            funcBtn.gameObject.SetActive(status);
        }

        public void switchUI(bool b)
        {
            // Both branches reset the rotation and pan flags and show the 3D camera button with
            // the lock off. They differ in which exit button is shown, in the building-view
            // buttons, which are both hidden inside, and in the level selector, which is shown
            // only inside.
            if(b == true)   //change to outside
            {
                SwipeRotation.enableRotation = true;
                PanMove.extCtrl = false;
                setBtnStatus(exit3dBtn, true);
                setBtnStatus(exitRoomBtn, false);
                setBtnStatus(bdviewBtn_normal, true);
                setBtnStatus(bdviewBtn_active, false);
                setBtnStatus(configBtn, false);
                setBtnStatus(switchcameraBtn_3d, true);
                setBtnStatus(switchcameraBtn_2d, false);
                setBtnStatus(lockrotBtn_normal, true);
                setBtnStatus(lockrotBtn_action, false);
                setBtnStatus(selectLevelBtn, false);
            }
            else    //change to inside
            {
                SwipeRotation.enableRotation = true;
                PanMove.extCtrl = false;
                setBtnStatus(exit3dBtn, false);
                setBtnStatus(exitRoomBtn, true);
                setBtnStatus(configBtn, false);
                setBtnStatus(bdviewBtn_normal, false);
                setBtnStatus(bdviewBtn_active, false);
                setBtnStatus(switchcameraBtn_3d, true);
                setBtnStatus(switchcameraBtn_2d, false);
                setBtnStatus(lockrotBtn_normal, true);
                setBtnStatus(lockrotBtn_action, false);
                setBtnStatus(selectLevelBtn, true);
            }
        }

        //退出房间
        public void exitRoom()
        {
            // Closing the picker first removes its touch control before the view leaves the
            // building.
            ScroolPicker.Instance.setPickerEnable(false);
            LevelController.Instance.FromInsideToOutside();
           
           
        }

        public void closeUnity()
        {
            {
                // Calls ReturnToMainActivity with "close" on the current Android activity, which
                // needs an Android build whose activity has that method.
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jj = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jj.Call("ReturnToMainActivity", "close");
            }
        }
        public void selectLevel()
        {
            // Opening the picker rebuilds its items from the current building's floor plans.
            ScroolPicker.Instance.setPickerEnable(true);
        }

        public void setLevelBtnTitle(string s)
        {
            if(selectLevelTitle != null)
            {
                // A value of "3" is shown as "F3".
                selectLevelTitle.text = "F"+s;
            }
        }

    }
}

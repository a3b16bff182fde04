/*
 * Runs the route colouring tool. OnEnable looks up the bundle named by Brush.ROUTE_MAT_BUNDLEID
 * and derives a fill colour from that id. Each frame Update refreshes and snaps the shared pick
 * info. Away from panels, _Update shows a fill cursor over a route and a pen cursor elsewhere, and
 * on left-button release colours the picked route or switches to route drawing. ProcessAdsorbWall
 * and ResetAdsorbWall keep at most one wall highlighted, using mLastAdsorbWall.
 */
using UnityEngine;
namespace Dranonor
{
    public class FillRouteState : MonoBehaviour
    {
        Vector3 mHitNormal = Vector3.zero;
        private OrbitCamera orbit;
        //保存选中物体的信息
        PickedInfo mPickedInfo;
        //保存选中物体的位置
        Vector3 mPickedPos;
        //保存选中的物体
        BaseObject mPickedObj;
        //保存选中物体的原始位置
        Vector3 mPickedOrgPos;
        private BundleObj bundleObj;
        /// <summary>
        /// mLastAdsorbWall is the wall currently highlighted by ProcessAdsorbWall, or null when
        /// none is.
        /// </summary>
        private Wall mLastAdsorbWall = null;
        /// <summary>
        /// This is the colour applied by a click, set once in OnEnable.
        /// </summary>
        private Color mFillingRouteColor;
        private void Awake()
        {
            orbit = Camera.main.GetComponent<OrbitCamera>();
        }
        private void OnEnable()
        {
            //获取当前状态参数
            bundleObj = BundleLibrary.Instance.FindBundleObj(Brush.ROUTE_MAT_BUNDLEID);
            Selector.Instance.ClearSelection();
            Selector.Instance.enabled = false;
            DragIcon.Instance.AllowedIconOutside = true;
            DragIcon.Instance.ShowIcon(true, bundleObj);
            // The colour is chosen by substring, in the order Red, Blue, Green. If none matches,
            // the colour from the previous activation is kept.
            if (Brush.ROUTE_MAT_BUNDLEID.IndexOf("Red") != -1)//红管
            {
                mFillingRouteColor = Color.red;
            }
            else if (Brush.ROUTE_MAT_BUNDLEID.IndexOf("Blue") != -1)//蓝管
            {
                mFillingRouteColor = Color.blue;
            }
            else if (Brush.ROUTE_MAT_BUNDLEID.IndexOf("Green") != -1)//绿管
            {
                mFillingRouteColor = Color.green;
            }
        }
        private void OnDisable()
        {
            DragIcon.Instance.ShowIcon(false);
            bundleObj = null;
            PuttingCursor.Instance.Show(false);
            Selector.Instance.enabled = true;
            PromptPanel.Instance.HidePanel();
            // This clears the wall highlight tracked by StateUtil, which is separate from
            // mLastAdsorbWall.
            StateUtil.ResetAdsorbWall();
        }
        void Update()
        {
            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;
            mPickedObj = mPickedInfo.PickedObj;
            mHitNormal = mPickedInfo.PickedNormal;
            mPickedPos = SnapPanel.Instance.SnapPosition(mPickedPos);

            bool overAny = GUIManager.Instance.isMouseOverAny();
            if (!overAny)
            {
                _Update();
            }
            else
            {
                PuttingCursor.Instance.Show(false);
            }

            //检查选中状态并返回
            if (StateUtil.CheckReturnSelectState())
            {
                return;
            }
        }

        // 临阵处理，高亮自动吸附墙
        private void ProcessAdsorbWall(Wall adsorbWall, FloorPlan floorPlan)
        {
            if (adsorbWall == null)
            {
                ResetAdsorbWall();
                return;
            }
            // Work is done only when the wall changes, so hovering the same wall does not
            // re-select it every frame.
            if (!adsorbWall.Equals(mLastAdsorbWall))
            {
                ResetAdsorbWall();
                // A wall the selector already holds is left as it is, so its selection is not
                // disturbed.
                if (!Selector.Instance.IsSelected(adsorbWall.gameObject))
                {
                    adsorbWall.OnSelect();
                }
                mLastAdsorbWall = adsorbWall;
            }
        }

        private void ResetAdsorbWall()
        {
            if (mLastAdsorbWall != null)
            {
                // A wall selected by the user keeps its highlight when it stops being the adsorbed
                // wall.
                if (!Selector.Instance.IsSelected(mLastAdsorbWall.gameObject))
                {
                    mLastAdsorbWall.OnDeselect();
                }
                mLastAdsorbWall = null;
            }
        }
        protected void _Update()
        {
            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.StartClickMesg));

            if (mPickedObj != null && mPickedObj.ClsID == ObjectFactory.CLSID_ROUTE)
            {
                PuttingCursor.Instance.Show(true, CursorType.FILL, mPickedOrgPos);
            }
            else
            {
                PuttingCursor.Instance.Show(true, CursorType.PEN, mPickedOrgPos);
            }

            //如果鼠标点击，填充材质，更新界面
            if (Input.GetMouseButtonUp(0))
            {
                UpdateStuff();
            }
        }
        //填充材质后更新界面
        protected void UpdateStuff()
        {
            // With no bundle found for the brush id, clicks do nothing at all, not even a switch
            // to drawing.
            if (bundleObj == null)
            {
                return;
            }

            Route route = null;

            if (mPickedObj != null)
            {
                route = mPickedObj.GetComponent<Route>();
            }
            //如果碰撞到路由类型
            if (route != null)
            {
                //将碰到的管线显示填充材质
                CommandManager.Instance.Begin("Fill Route Mat");
                // The route is passed by its ID, not by reference.
                CommandManager.Instance.Execute(new CmdChangeRouteColor(route.ID, mFillingRouteColor));
                CommandManager.Instance.Commit();
                DragIcon.Instance.ShowIcon(false);
            }
            //没有碰撞到管线，跳转到画管线状态
            else
            {
                // Clicking anything that is not a route starts route drawing, with "true" as that
                // state's parameter.
                StateManager.Instance.ChangeState("DrawRouteState", "true");
            }
        }
    }
}

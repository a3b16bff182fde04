/*
 * Runs the pipeline fill tool. OnEnable takes the active bundle from the state parameter, derives
 * a loft section shape from its id and stores it in Brush.LOFT_SECTIONTYPE. Each frame the shared
 * pick info is refreshed. When the mouse is not over a panel, a fill cursor shows over an existing
 * pipeline and a pen cursor elsewhere. On left-button release, a picked pipeline gets its section
 * changed through a command; otherwise the state switches to pipeline drawing.
 */
using UnityEngine;
namespace Dranonor
{
    public class FillPipeLineState : MonoBehaviour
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
        //管线得截面形状
        Dranonor.LoftSection.SectionType mPipeLineSection;
        void Awake()
        {
            orbit = Camera.main.GetComponent<OrbitCamera>();
        }
        void OnEnable()
        {
            //获取当前状态参数
            object param = StateManager.Instance.Param;
            // The parameter is expected to be a BundleObj, because its id is read right after
            // without a null check.
            bundleObj = param as BundleObj;
            Selector.Instance.ClearSelection();
            Selector.Instance.enabled = false;
            DragIcon.Instance.AllowedIconOutside = true;
            DragIcon.Instance.ShowIcon(true, bundleObj);
            // The section is chosen by substring, checked in the order Circle, Square, Triangle,
            // so an id containing both "Square" and "Circle" gives Circle. If none matches, the
            // field keeps the value from the previous activation.
            if (bundleObj.id.IndexOf("Circle") != -1)
            {
                mPipeLineSection = LoftSection.SectionType.Circle;
            }
            else if (bundleObj.id.IndexOf("Square") != -1)
            {
                mPipeLineSection = LoftSection.SectionType.Square;
            }
            else if (bundleObj.id.IndexOf("Triangle") != -1)
            {
                mPipeLineSection = LoftSection.SectionType.Triangle;
            }
            // UpdateStuff passes Brush.LOFT_SECTIONTYPE to the section command, so this assignment
            // links the chosen bundle to what a click applies.
            Brush.LOFT_SECTIONTYPE = mPipeLineSection;
        }
        void OnDisable()
        {
            DragIcon.Instance.ShowIcon(false);
            bundleObj = null;
            PuttingCursor.Instance.Show(false);
            Selector.Instance.enabled = true;
            PromptPanel.Instance.HidePanel();
            StateUtil.ResetAdsorbWall();
        }
        void Update()
        {
            // The pick is refreshed even while over a panel, so the fields always describe the
            // latest mouse ray.
            StateUtil.UpdatePickPos(FloorPlan.current, out mPickedInfo);
            mPickedPos = mPickedInfo.PickedPos;
            mPickedOrgPos = mPickedInfo.PickedOrgPos;
            mPickedObj = mPickedInfo.PickedObj;
            mHitNormal = mPickedInfo.PickedNormal;
            // Only the snapped position is adjusted; the cursor is drawn at the unsnapped original
            // position.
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
        protected void _Update()
        {
            PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.StartClickMesg));

            // A pipeline is recognised by its class id, which decides between the fill and pen
            // cursors.
            if (mPickedObj != null && mPickedObj.ClsID == ObjectFactory.CLSID_PIPELINE)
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
            PipeLine pipeLine = null;
            if (mPickedObj != null)
            {
                // A class-id match is not required here; any picked object carrying a PipeLine
                // component is filled.
                pipeLine = mPickedObj.GetComponent<PipeLine>();
            }
            //如果碰撞到管线类型，将碰到的管线显示填充材质
            if (pipeLine != null)
            {
                CommandManager.Instance.Execute(new CmdChangePipeLineSection(pipeLine, Brush.LOFT_SECTIONTYPE));
                DragIcon.Instance.ShowIcon(false);
            }
            //没有碰撞到管线，跳转到画管线状态
            else
            {
                // Clicking empty space starts drawing a new pipeline, with "true" passed as that
                // state's parameter.
                StateManager.Instance.ChangeState("DrawPipeLineState", "true");
            }
        }
    }
}

/*
 * Context menu for a leak-water line that edits the alarm length of its selected segment. Show
 * stores the LeakWaterLine and its selected segment index. Update polls every frame, and when the
 * selection moves to another segment it commits the open panel's value for the previous one, loads
 * the new segment's length and moves the menu to that segment's centre. The length is applied only
 * in AcceptModify, which parses the field and executes CmdChangeLeakWaterLineAlarmLength when the
 * value differs from the segment's current one.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.EventSystems;



namespace Dranonor

{
    public class LeakWaterLineMenu : BaseMenu
    {
        
        public GameObject panelParam_cn;
        public GameObject panelParam_en;
        public GameObject panelParam;
        public Toggle toggleParam;
        /// <summary>
        /// Segment the panel refers to; -1 means no line is shown, and Update and GetWorldPos then
        /// leave the menu alone.
        /// </summary>
        private int oldSeg = -1;
        private LeakWaterLine waterLine = null;

        /// <summary>
        /// Length of oldSeg when it was loaded into the field.
        /// </summary>
        float oldLen;
        InputField txtLen;

        protected override void Init()
        {
            base.Init();

            menuTag = "LeakWaterLineMenu";
            // pannel param
            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
            }
            else
            {
                panelParam = panelParam_en;
            }
            txtLen = panelParam.transform.Find("txt_warmlen/input").GetComponent<InputField>();
            txtLen.onValueChange.AddListener(OnChangeLen);
        }

        // Use this for initialization
        void Start()
        {
            panelParam.SetActive(false);
        }

        /// <summary>
        /// Does nothing while oldSeg is -1.
        /// </summary>
        void Update()
        {
            if (oldSeg != -1 && oldSeg != waterLine.SegmentSelectedIndex)
            {
                // AcceptModify runs while oldSeg still names the previous segment, so the text
                // typed for it is committed to that segment before the field is overwritten.
                if (panelParam.activeSelf)
                    AcceptModify();
                oldSeg = waterLine.SegmentSelectedIndex;
                oldLen = waterLine.GetAlarmLengthBySegIndex(oldSeg);
                txtLen.text = oldLen.ToString("F2");
                // Moves the menu after the selected segment changes.
                MiniMenu.Instance.UpdateWorldPos();
            }
        }

        /// <summary>
        /// Anchors the menu at the centre of the tracked segment, or falls back to the base
        /// position when no line is shown.
        /// </summary>
        public override Vector3 GetWorldPos()
        {
            if (oldSeg != -1)
            {
                return waterLine.GetSegCenter(oldSeg);
            }
            return base.GetWorldPos();
        }

        /// <summary>
        /// Unlike the other menus, returns false when the object has no LeakWaterLine, and resets
        /// oldSeg to -1 on hide.
        /// </summary>
        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);
            CloseParamPanel();
            if (show)
            {
                waterLine = obj.GetComponent<LeakWaterLine>();
            }
            else
            {
                waterLine = null;
                oldSeg = -1;
            }
            if(waterLine != null)
            {
                oldSeg = waterLine.SegmentSelectedIndex;
                return true;
            }
            return false;
        }

        private void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }
        /// <summary>
        /// Reads the text field, not a live value; text that does not parse commits nothing.
        /// </summary>
        private void AcceptModify()
        {
            if (waterLine == null)
                return;

            float t;
            if (!float.TryParse(txtLen.text, out t))
                return;
            // Compares the typed value with the segment's current length, e.g. 2.50 against 2.5 is
            // equal, so nothing is executed.
            if(NeedUpdate(t, waterLine.GetAlarmLengthBySegIndex(oldSeg))){
                CommandManager.Instance.Execute(new CmdChangeLeakWaterLineAlarmLength(waterLine, oldSeg, t));
            }
        }


        private bool NeedUpdate(float v1, float v2)
        {
            if (v1 != v2)
                return true;
            return false;
        }

        #region listener
        public void OnParam(Toggle toggle)
        {
            
            if (toggle.isOn)
            {
                // store old Param
                oldSeg = waterLine.SegmentSelectedIndex;
                oldLen = waterLine.GetAlarmLengthBySegIndex(oldSeg);
				txtLen.text = oldLen.ToString("F2");
                // Moves the menu to the segment centre before showing the panel.
                MiniMenu.Instance.WorldPos = waterLine.GetSegCenter(oldSeg);
                panelParam.SetActive(true);
            }
            else
            {
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }
        #endregion

        //=============================================
        #region input

        private void OnChangeLen(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float len;
            if(float.TryParse(input, out len))
            {

            }
        }
        #endregion
    }
}

/*
 * Extends the placement menu with a video panel for a VideoProbe, holding a toggle for its frustum
 * body and fields for view angle, length and pitch. Show sets videoProbe, hands it to the base
 * menu as placement, and closes every panel. CloseOthersPanel closes all panels except the
 * requested one before activating it. The angle, length and pitch fields apply on onEndEdit, and
 * each change rebuilds the view frustum only when the value differs from the stored one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class VideoProbeMenu : PlacementMenu
    {
        public GameObject panelVideo_cn, panelVideo_en;
        public GameObject panelVideo;
        public Toggle toggleVideo;
        protected VideoProbe videoProbe;
        /// <summary>
        /// Found in Init under the chosen video panel.
        /// </summary>
        private Toggle openFrustum;
        protected InputField txtAngle;
        protected InputField txtLength;
        protected InputField txtPitch;

        protected override void Init()
        {
            base.Init();
            if (Language.language == "cn")
            {
                panelVideo = panelVideo_cn;
            }
            else
            {
                panelVideo = panelVideo_en;
            }

            openFrustum = panelVideo.transform.FindChild("tgl_frustum").GetComponent<Toggle>();
            txtAngle = panelVideo.transform.FindChild("txt_angle/input").GetComponent<InputField>();
            txtLength = panelVideo.transform.FindChild("txt_length/input").GetComponent<InputField>();
            txtPitch = panelVideo.transform.FindChild("txt_pitch/input").GetComponent<InputField>();
            openFrustum.onValueChanged.AddListener(OnOpenFrustum);
            // onEndEdit applies a value once editing finishes rather than on each keystroke.
            txtAngle.onEndEdit.AddListener(OnAngleChange);
            txtLength.onEndEdit.AddListener(OnLengthChange);
            txtPitch.onEndEdit.AddListener(OnPitchChange);
        }

        /// <summary>
        /// Requires both the menu tag and the video probe class id, so other objects with the same
        /// tag are rejected.
        /// </summary>
        public override bool CheckType(BaseObject bo)
        {
            return menuTag == bo.TagString && bo.ClsID == ObjectFactory.CLSID_VIDEOPROBE;
        }

        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);

            // Passing null closes all panels and activates none.
            CloseOthersPanel(null);
            this.show = show;
            if (show)
            {
                videoProbe = obj.GetComponent<VideoProbe>();
                if (videoProbe == null)
                {
                    Debug.LogError("videoProbe == null");
                }
            }
            else
            {
                videoProbe = null;
            }
            // Assigned in both branches, so placement is null while the menu is hidden.
            placement = videoProbe;

            return show;
        }

        /// <summary>
        /// Only calls the base behavior; the video fields are applied as they are edited, not here.
        /// </summary>
        protected override void AcceptModify()
        {
            base.AcceptModify();
        }

        protected void CloseVideoPanel()
        {
            if (panelVideo.activeSelf)
            {
                toggleVideo.isOn = false;
            }
        }

        /// <summary>
        /// Closes each panel other than showPanel; for example, showPanel = panelVideo closes the
        /// param, data point and property panels and then activates the video panel.
        /// </summary>
        protected override void CloseOthersPanel(GameObject showPanel)
        {
            if (panelParam != showPanel)
            {
                CloseParamPanel();
            }
            if (panelDataPoint != showPanel)
            {
                CloseDataPointPanel();
            }
            if (panelProperty != showPanel)
            {
                ClosePropertyPanel();
            }
            if (panelVideo != showPanel)
            {
                CloseVideoPanel();
            }
            if (showPanel != null)
            {
                showPanel.SetActive(true);
            }
        }

        public void OnVideoProbe(Toggle toggle)
        {
            if (toggle.isOn)
            {
                CloseOthersPanel(panelVideo);
                // Setting isOn raises onValueChanged, and OnOpenFrustum ignores it when the state
                // already matches; assigning text doesn't raise onEndEdit, so filling the fields
                // doesn't rebuild the frustum.
                openFrustum.isOn = videoProbe.IsShowFrustumBody();
                txtAngle.text = videoProbe.fieldOfView.ToString("F2");
                txtLength.text = videoProbe.viewLength.ToString("F2");
                txtPitch.text = videoProbe.Pitch.ToString("F2");
            }
            else
            {
                StartCoroutine(ClosePanelOnEndFrame(panelVideo));
            }
        }

        /// <summary>
        /// Starts with all four panels hidden.
        /// </summary>
        void Start()
        {
            panelParam.SetActive(false);
            panelDataPoint.SetActive(false);
            panelProperty.SetActive(false);
            panelVideo.SetActive(false);

            ShowDataPointGuide(true);
        }

        /// <summary>
        /// Ignores the event when no probe is shown or when the frustum state already matches.
        /// </summary>
        private void OnOpenFrustum(bool toggle)
        {
            if (videoProbe == null)
            {
                return;
            }
            if (videoProbe.IsShowFrustumBody() != toggle)
            {
                videoProbe.ShowFrustumBody(toggle);
            }
        }

        private void OnAngleChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            float value;
            if (!float.TryParse(input, out value))
            {
                return;
            }
            // An unchanged value skips CreateViewFrustum.
            if (value != videoProbe.fieldOfView)
            {
                videoProbe.fieldOfView = value;
                videoProbe.CreateViewFrustum();
            }
        }

        private void OnLengthChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            float value;
            if (!float.TryParse(input, out value))
            {
                return;
            }
            if (value != videoProbe.viewLength)
            {
                videoProbe.viewLength = value;
                videoProbe.CreateViewFrustum();
            }
        }

        /// <summary>
        /// Same pattern as angle and length: parse, compare, then rebuild the frustum.
        /// </summary>
        private void OnPitchChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            float value;
            if (!float.TryParse(input, out value))
            {
                return;
            }
            if (value != videoProbe.Pitch)
            {
                videoProbe.Pitch = value;
                videoProbe.CreateViewFrustum();
            }
        }
    }
}

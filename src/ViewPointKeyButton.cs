/*
 * Specialises the list entry for the keys of a view point animation. Setup wires description,
 * hold-time and move-time fields and a play button in place of the name field and 3D toggle, and
 * SetViewPointKey fills them from a ViewPointKey kept in the inherited viewPoint field. Focus is
 * stored in ViewPointAnimManager.focusKeyIdx, and the play button is shown only on the focused
 * entry. Each edit is written into the key and passed to ViewPointKeyPanel.SaveViewPointKey, whose
 * flags decide whether a screenshot upload, a JSON save or an animation list save follows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Dranonor
{
    public class ViewPointKeyButton : ViewPointButton
    {
        InputField desc, keep, time;
        Button btnPlay;
        GameObject playObj;

        public ViewPointKeyButton()
        {
        }

        protected override void Setup()
        {
            viewIdx = transform.FindChild("lbl_index").GetComponent<Text>();
            screenShot = transform.FindChild("img_screenshot").GetComponent<RawImage>();
            reset = transform.FindChild("btn_reset").GetComponent<Button>();
            apply = transform.FindChild("btn_apply").GetComponent<Button>();
            btnPlay = transform.FindChild("btn_Play").GetComponent<Button>();

            bgImage = GetComponent<Image>();
            desc = transform.FindChild("txt_desc").GetComponent<InputField>();
            keep = transform.FindChild("txt_keepTime").GetComponent<InputField>();
            time = transform.FindChild("txt_moveTime").GetComponent<InputField>();
            playObj = transform.FindChild("btn_Play").gameObject;

            reset.onClick.AddListener(OnResetClick);
            apply.onClick.AddListener(OnApplyClick);
            // onValueChange fires on every keystroke, so typing a word triggers one save per
            // character.
            desc.onValueChange.AddListener(OnChangeDecs);
            keep.onValueChange.AddListener(OnChangeKeep);
            time.onValueChange.AddListener(OnChangeTime);
            btnPlay.onClick.AddListener(OnClickPlay);
        }

        public void SetViewPointKey(ViewPointKey vpKey)
        {
            viewPoint = vpKey;
            screenShot.texture = viewPoint.screenShot;
            desc.text = vpKey.desc;
            keep.text = vpKey.keepTime.ToString();
            time.text = vpKey.transTime.ToString();
        }

        public ViewPointKey GetViewPointKey()
        {
            // Returns null if viewPoint holds a plain ViewPoint rather than a ViewPointKey.
            return viewPoint as ViewPointKey;
        }

        public void Deselect()
        {
            bgImage.color = normalColor;
            playObj.SetActive(false);
        }

        public override void Select()
        {
            bgImage.color = focusColor;
            ViewPointAnimManager.Instance.focusKeyIdx = idx;
            playObj.SetActive(true);
        }

        public void OnClickPlay()
        {
            ViewPointKeyPanel.Instance.PlayAnim(idx);
        }

        void OnResetClick()
        {
            viewPoint.Snapshot();
            screenShot.texture = viewPoint.screenShot;
            // updateImage is true here, so the panel uploads the new image first and saves the key
            // list only after the upload succeeds.
            ViewPointKeyPanel.Instance.SaveViewPointKey(GetViewPointKey(), true, false);
        }

        void OnApplyClick()
        {
            OnApplyClick(true);
        }

        public void OnApplyClick(bool bapply)
        {
            // The applied key index goes into ViewPointManager.curIdx, while focus goes to the
            // animation manager.
            ViewPointManager.Instance.curIdx = idx;
            transform.parent.BroadcastMessage("Deselect");
            Select();
            if (bapply)
            {
                viewPoint.Apply();
            }
        }

        void OnChangeDecs(string input)
        {
            desc.text = input;
            GetViewPointKey().desc = input;

            ViewPointKeyPanel.Instance.SaveViewPointKey(null, false, false);
        }

        void OnChangeKeep(string input)
        {
            // Empty text restores the stored value. Text that fails float.TryParse, such as a lone
            // "-", is left in the field without changing the key. A parsed value equal to the
            // current one causes no save.
            if (string.IsNullOrEmpty(input))
            {
                keep.text = GetViewPointKey().keepTime.ToString();
                return;
            }

            ViewPointKey vpKey = GetViewPointKey();
            float newVal;
            if (!float.TryParse(input, out newVal)) return;
            if (newVal != vpKey.keepTime)
            {
                vpKey.keepTime = newVal;
                // Passing updateAnim true also makes the panel call ViewPointAnimPanel.SaveAnims.
                ViewPointKeyPanel.Instance.SaveViewPointKey(null, false, true);
            }
        }

        void OnChangeTime(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                time.text = GetViewPointKey().transTime.ToString();
                return;
            }

            ViewPointKey vpKey = GetViewPointKey();
            float newVal;
            // Follows the same rules as the hold-time field, applied to transTime.
            if (!float.TryParse(input, out newVal)) return;
            if (newVal != vpKey.transTime)
            {
                vpKey.transTime = newVal;
                ViewPointKeyPanel.Instance.SaveViewPointKey(null, false, true);
            }
        }
    }
}

/*
 * Binds one entry of the view point list to a ViewPoint object. Awake calls Setup, which finds the
 * child widgets by name and wires their events; SetViewPoint must then be called before any
 * handler reads viewPoint. A click broadcasts Deselect to every sibling and then selects this
 * entry, storing its sibling index as ViewPointManager's focus index. Applying also stores that
 * index as the current index and shows the selected marker. Edits to the name, screenshot and 3D
 * toggle are written into the ViewPoint and persisted through ViewPointPanel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dranonor
{
    public class ViewPointButton : MonoBehaviour, IPointerClickHandler
    {
        protected Image bgImage, selectedImage;
        protected Text viewIdx;
        protected RawImage screenShot;
        protected InputField viewName;
        protected Button reset, apply;
        protected Toggle showIn3D;

        protected ViewPoint viewPoint;
        protected int idx;

        /// <summary>
        /// Background tint while focused; Deselect restores normalColor. Both colours have alpha
        /// 0.5.
        /// </summary>
        protected Color focusColor = new Color(0.8f, 0.4f, 0, 0.5f);
        protected Color normalColor = new Color(0.8f, 0.8f, 0.8f, 0.5f);

        public ViewPointButton()
        {

        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // BroadcastMessage reaches the parent and all of its children, this entry included, so
            // the old highlight is cleared before Select sets the new one.
            transform.parent.BroadcastMessage("Deselect");
            Select();
        }

        void Awake()
        {
            Setup();
        }

        protected virtual void Setup()
        {
            // The prefab must contain children with exactly these names, or the chained
            // GetComponent call throws a NullReferenceException.
            viewIdx = transform.FindChild("lbl_index").GetComponent<Text>();
            screenShot = transform.FindChild("img_screenshot").GetComponent<RawImage>();
            viewName = transform.FindChild("txt_name").GetComponent<InputField>();
            reset = transform.FindChild("btn_reset").GetComponent<Button>();
            apply = transform.FindChild("btn_apply").GetComponent<Button>();
            showIn3D = transform.FindChild("tgl_showIn3D").GetComponent<Toggle>();
            selectedImage = transform.FindChild("img_selected").GetComponent<Image>();
            bgImage = GetComponent<Image>();

            reset.onClick.AddListener(OnResetClick);
            apply.onClick.AddListener(OnApplyClick);
            showIn3D.onValueChanged.AddListener(OnChangeShow);
            viewName.onEndEdit.AddListener(OnChangeNameEnd);
        }

        public void SetViewPoint(ViewPoint wp)
        {
            viewPoint = wp;
            viewName.text = viewPoint.viewName;
            screenShot.texture = viewPoint.screenShot;
        }

        public ViewPoint GetViewPoint()
        {
            return viewPoint;
        }

        public void ResetIndex()
        {
            // idx is the entry's current position among its siblings, so it goes stale after any
            // reorder until ResetIndex is called again.
            idx = transform.GetSiblingIndex();
	        viewIdx.text = idx.ToString();
        }

        public void SetScreenshot(Texture2D img)
        {
            // A null texture is ignored, which leaves the old screenshot in place.
            if (img != null)
            {
                screenShot.texture = img;
                viewPoint.screenShot = img;
            }
        }

        public void Deselect()
        {
            bgImage.color = normalColor;
            // The marker of the currently applied entry stays visible when focus moves elsewhere;
            // only the background tint is reset.
            if (ViewPointManager.Instance.curIdx != idx)
		        selectedImage.gameObject.SetActive(false);
        }

        public virtual void Select()
        {
            bgImage.color = focusColor;
	        ViewPointManager.Instance.focusIdx = idx;
        }

        void OnResetClick()
        {
            viewPoint.Snapshot();
            screenShot.texture = viewPoint.screenShot;
            ViewPointPanel.Instance.SaveSnapshot(viewPoint);
        }

        void OnApplyClick()
        {
            OnApplyClick(true);
        }

        public void OnApplyClick(bool bapply)
        {
            ViewPointManager.Instance.curIdx = idx;
            transform.parent.BroadcastMessage("Deselect");
            Select();
            selectedImage.gameObject.SetActive(true);
            if (bapply)
            {
                viewPoint.Apply();
            }                
        }

        void OnChangeShow(bool show)
        {
            viewPoint.showIn3D = show;
        }

        void OnChangeNameEnd(string input)
        {
            // An empty name restores the stored one. An unchanged name, or one that CheckSameName
            // reports as taken, is dropped without saving.
            if (string.IsNullOrEmpty(input))
            {
                viewName.text = viewPoint.viewName;
                return;
            }

            if (input == viewPoint.viewName)
                return;

            if (ViewPointPanel.Instance.CheckSameName(input))
            {
                viewName.text = viewPoint.viewName;
                return;
            }

            viewName.text = input;
            viewPoint.viewName = viewName.text;
            ViewPointPanel.Instance.SaveSnapshot();
        }
    }
}

/*
 * A property list row like PropertyButton, but instead of touching a dictionary it forwards edits
 * to a PropertyPanel set through SetNotifyPanel, passing itself along. SetKeyValue colours the key
 * and value fields by a CustomPropertyOption: blue for CPO_New, default for CPO_KV, and red on
 * whichever side is flagged for CPO_K0, CPO_0V and CPO_00. The two options with a flagged value
 * show "*" instead of the given value. Selection works as in PropertyButton, through a Deselect
 * broadcast to siblings on click.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;


namespace Dranonor
{
    public class PropertyButton1 : MonoBehaviour, IPointerClickHandler
    {
        public bool isSelected = false;

        protected Image bgImage;
        protected Image selectedImage;
        protected Text txtIdx;
        protected InputField txtKey;
        protected InputField txtValue;

        protected int idx;
        protected Color focusColor = new Color(0.8f, 0.4f, 0, 0.5f);
        protected Color normalColor = new Color(0.8f, 0.8f, 0.8f, 0.5f);

        ColorBlock newColorBlock;
        ColorBlock alertColorBlock;

        private string key;
        private string propValue;
        private PropertyPanel propPanel;
        public PropertyPanel.CustomPropertyOption option;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            transform.parent.BroadcastMessage("Deselect");
            Select();
        }

        void Awake()
        {
            Setup();
        }

        protected virtual void Setup()
        {
            txtIdx = transform.FindChild("idx").GetComponent<Text>();
            txtKey = transform.FindChild("Key").GetComponent<InputField>();
            txtValue = transform.FindChild("Value").GetComponent<InputField>();
            bgImage = GetComponent<Image>();

            txtKey.onEndEdit.AddListener(OnKeyEnd);
            txtValue.onEndEdit.AddListener(OnVauleEnd);

            // Both blocks are half-transparent tints. Fields left out of the initializer, such as
            // disabledColor and fadeDuration, keep the struct's zero defaults.
            Color alertColor = new Color(0.6f,0,0,0.5f);
            Color newColor = new Color(0.0f,0,.6f,0.5f);

            alertColorBlock = new ColorBlock()
            {
                normalColor = alertColor,
                highlightedColor = alertColor,
                pressedColor = alertColor,
                colorMultiplier = 1,
            };

            newColorBlock = new ColorBlock()
            {
                normalColor = newColor,
                highlightedColor = newColor,
                pressedColor = newColor,
                colorMultiplier = 1,
            };
        }

        public void SetNotifyPanel(PropertyPanel panel)
        {
            propPanel = panel;
        }

        public void SetKeyValue(string k, string v, PropertyPanel.CustomPropertyOption opt)
        {
            key = k;
            propValue = v;
            option = opt;

            if (opt == PropertyPanel.CustomPropertyOption.CPO_New)
            {
                txtKey.colors = newColorBlock;
                txtValue.colors = newColorBlock;
            }
            else if (opt == PropertyPanel.CustomPropertyOption.CPO_KV)
            {
                txtKey.colors = ColorBlock.defaultColorBlock;
                txtValue.colors = ColorBlock.defaultColorBlock;
            }
            else if (opt == PropertyPanel.CustomPropertyOption.CPO_K0)
            {
                // The stored value becomes "*", so a later value edit is compared against "*" and
                // SetValue is called for any other text.
                propValue = "*";
                txtKey.colors = ColorBlock.defaultColorBlock;
                txtValue.colors = alertColorBlock;
            }
            else if (opt == PropertyPanel.CustomPropertyOption.CPO_0V)
            {
                txtKey.colors = alertColorBlock;
                txtValue.colors = ColorBlock.defaultColorBlock;
            }
            else if (opt == PropertyPanel.CustomPropertyOption.CPO_00)
            {
                propValue = "*";
                txtKey.colors = alertColorBlock;
                txtValue.colors = alertColorBlock;
            }

            txtKey.text = key;
            txtValue.text = propValue;
        }

        public void ResetIndex()
        {
            idx = transform.GetSiblingIndex();
            txtIdx.text = idx.ToString();
        }

        /// <summary>
        /// Removal is refused when there is no panel, and for the literal key that
        /// PlacementMenu.OnClickAddPorpertyButton gives new rows. Otherwise the result is whatever
        /// PropertyPanel.RemoveProperty reports.
        /// </summary>
        public bool RemoveProperty()
        {
            if (propPanel == null)
            {
                return false;
            }

            if (key == "属性")
            {
                return false;
            }

            if (propPanel.RemoveProperty(key))
            {
                return true;
            }

            return false;
        }

        public void Deselect()
        {
            bgImage.color = normalColor;
            isSelected = false;
        }

        public virtual void Select()
        {
            bgImage.color = focusColor;
            isSelected = true;
        }

        /// <summary>
        /// Empty and unchanged keys are handled locally, and CPO_00 rows refuse renaming and
        /// restore the key. Every other rename goes to the panel with the old key, new key, current
        /// value and this row. The stored key is not changed here.
        /// </summary>
        void OnKeyEnd(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                txtKey.text = key;
                return;
            }

            if (input == key)
            {
                return;
            }

            if (propPanel == null)
            {
                return;
            }

            if (option == PropertyPanel.CustomPropertyOption.CPO_00)
            {
                txtKey.text = key;
                return;
            }

            propPanel.SetKey(key, input, propValue, this);
        }

        /// <summary>
        /// Every path ends editing with DeactivateInputField. A changed value goes to
        /// PropertyPanel.SetValue under the current key; propValue itself is not updated here.
        /// </summary>
        void OnVauleEnd(string input)
        {
            if (input == propValue)
            {
                txtValue.DeactivateInputField();
                return;
            }

            if (propPanel == null)
            {
                txtValue.DeactivateInputField();
                return;
            }

            propPanel.SetValue(key, input, this);
            txtValue.DeactivateInputField();
        }
    }
}

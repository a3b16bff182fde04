/*
 * One editable row of a property list, bound by SetKeyValue to a key and value in a BaseObject's
 * propertyDict; edits are written straight back into that dictionary. Clicking a row broadcasts
 * Deselect to its siblings and then selects itself, so only the clicked row stays selected, and
 * the owning menu reads isSelected to choose what to remove. Setup runs from Awake, so the idx,
 * Key and Value children must exist when the row is instantiated.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;


namespace Dranonor
{
    public class PropertyButton : MonoBehaviour, IPointerClickHandler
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

        private BaseObject baseObject;
        private string key;
        private string propValue;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // BroadcastMessage reaches the parent and all its children, including this row, so
            // Deselect runs here too before Select.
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
        }

        public void SetKeyValue(string k, string v, BaseObject bo)
        {
            baseObject = bo;
            key = k;
            propValue = v;

            txtKey.text = k;
            txtValue.text = v;
        }

        /// <summary>
        /// The number shown is the zero-based sibling index, so it is only correct once the row has
        /// been parented.
        /// </summary>
        public void ResetIndex()
        {
            idx = transform.GetSiblingIndex();
            txtIdx.text = idx.ToString();
        }

        /// <summary>
        /// Returns true only when the key was present in the bound dictionary and has been removed.
        /// </summary>
        public bool RemoveProperty()
        {
            if (baseObject == null)
            {
                return false;
            }
            if (baseObject.propertyDict.Remove(key))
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
        /// Renaming works as follows. Empty text restores the old key, and an unchanged key does
        /// nothing. A key already in the dictionary is refused with a log message and the old key
        /// is restored. Otherwise the old entry is removed and the current value is stored under
        /// the new key.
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
            
            if (baseObject == null)
            {
                return;
            }

            if (baseObject.propertyDict.ContainsKey(input))
            {
                Debug.Log("存在同名属性，操作无效！");
                txtKey.text = key;
                return;
            }

            baseObject.propertyDict.Remove(key);

            key = input;
            baseObject.propertyDict.Add(key, propValue);
        }

        /// <summary>
        /// The indexer replaces the value, or adds the key if it is not in the dictionary yet.
        /// </summary>
        void OnVauleEnd(string input)
        {
            if (input == propValue)
            {
                return;
            }

            if (baseObject == null)
            {
                return;
            }

            propValue = input;
            baseObject.propertyDict[key] = propValue;
        }
    }
}

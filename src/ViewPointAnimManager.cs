/*
 * Holds the selection indices shared by the viewpoint animation UI, reachable through the static
 * Instance set in Awake; -1 means nothing is selected.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class ViewPointAnimManager : MonoBehaviour
    {
        public static ViewPointAnimManager Instance;

        /// <summary>
        /// Sibling index of the selected animation button under the panel's item list, written by
        /// ViewPointAnimButton.SetSelect.
        /// </summary>
        public int animIdx = -1;
        public int curKeyIdx = -1;
        public int focusKeyIdx = -1;

        #region MonoBehivior
        void Awake()
        {
            Instance = this;
        }

        void Start()
        {

        }

        void Update()
        {

        }
        #endregion

    }
}

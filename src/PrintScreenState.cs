/*
 * Turns the selector off while active and, on disable, turns it back on only if this state was the
 * one that turned it off, as recorded in isEnabled.
 */
using UnityEngine;

namespace Dranonor {
    public class PrintScreenState : MonoBehaviour {

        public static PrintScreenState Instance {
            get;
            private set;
        }

        private void Awake() {
            Instance = this;
        }

        private void OnEnable() {
            if (Selector.Instance.enabled) {
                Selector.Instance.enabled = false;
                isEnabled = true;
            }
        }

        private void OnDisable() {
            if (isEnabled) {
                Selector.Instance.enabled = true;
            }
        }

        bool isEnabled;

    }
}

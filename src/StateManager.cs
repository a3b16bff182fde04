/*
 * Treats the MonoBehaviour on each direct child as a named state and keeps at most one active by
 * toggling its GameObject. Awake registers the existing children, keyed by GameObject name, and
 * deactivates them; RegisterState adds new ones keyed by type name. ChangeState deactivates the
 * current state, remembers its name and parameter, then activates the requested one, and
 * ChangePrevState replays that remembered pair.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class StateManager : MonoBehaviour
    {
        private MonoBehaviour curState;
        private Dictionary<string, MonoBehaviour> states = new Dictionary<string, MonoBehaviour>();

        public MonoBehaviour CurState
        {
            get { return curState; }
        }

        public string LastStateName { get; private set; }
        public object LastStateParam { get; private set; }

        public object Param { get; set; }
        public static StateManager Instance { get; private set; }
        private void Awake()
        {
            Instance = this;
            RegisterSelfStates();
        }

        /// <summary>
        /// A null or empty name matches only when no state is active. Otherwise the comparison is
        /// with the state's GameObject name.
        /// </summary>
        public bool CompareCurState(string stateName)
        {
            if (string.IsNullOrEmpty(stateName) && curState == null)
            {
                return true;
            }
            if (curState == null)
            {
                return false;
            }

            if (curState.name == stateName)
            {
                return true;
            }
            return false;
        }

        public MonoBehaviour GetState(string stateName)
        {
            if (!states.ContainsKey(stateName))
            {
                return null;
            }
            return states[stateName];
        }

        /// <summary>
        /// Includes inactive objects but keeps only direct children. If a child has several
        /// MonoBehaviours, the last one found holds the key.
        /// </summary>
        void RegisterSelfStates()
        {
            MonoBehaviour[] monos = GetComponentsInChildren<MonoBehaviour>(true);
            for (int i = 0; i < monos.Length; i++)
            {
                MonoBehaviour mono = monos[i];
                if (mono == this || mono.transform.parent != transform)
                {
                    continue;
                }
                string name = mono.name;
                mono.gameObject.SetActive(false);
                states[name] = mono;
            }
        }

        public void RegisterState<T>() where T : MonoBehaviour
        {
            string stateName = typeof(T).Name;
            GameObject stateObj = new GameObject(stateName);
            // The object is inactive before AddComponent, so the new state's Awake and OnEnable
            // wait until ChangeState activates it.
            stateObj.SetActive(false);
            stateObj.transform.parent = transform;

            MonoBehaviour state = stateObj.AddComponent<T>();
            if (state == null)
            {
                Debug.LogError(stateName + " Not found");
            }
            states[stateName] = state;
        }

        public void ChangeState(string stateName)
        {
            ChangeState(stateName, null);
        }

        /// <summary>
        /// The old state is always turned off first, so an empty or unregistered name leaves no
        /// state active.
        /// </summary>
        public void ChangeState(string stateName, object param)
        {
            if (curState != null)
            {
                curState.gameObject.SetActive(false);
                // Param still holds the parameter of the state being left, which is why it is
                // saved here before being replaced.
                LastStateName = curState.name;
                LastStateParam = Param;
                curState = null;
            }

            if (string.IsNullOrEmpty(stateName))
            {
                return;
            }

            MonoBehaviour state = GetState(stateName);
            if (state != null)
            {
                Param = param;
                curState = state;
                state.gameObject.SetActive(true);
            }
            else
            {
                // In this case Param keeps its old value.
                Debug.Log("State " + stateName + " Not Registered!");
            }
        }

        //切换到前一个状态
        public void ChangePrevState()
        {
            // Going back also records the current state as the last one, so two calls in a row
            // swap between the same pair.
            ChangeState(LastStateName, LastStateParam);
        }


        /// <summary>
        /// Deactivating on quit lets the active state's OnDisable run.
        /// </summary>
        void OnApplicationQuit()
        {
            if (curState != null)
            {
                curState.gameObject.SetActive(false);
                curState = null;
            }
        }
    }

}

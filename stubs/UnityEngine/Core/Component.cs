// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine): the parts attached to a GameObject, forwarding to it; Behaviour.enabled with OnEnable/OnDisable.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            // Unity gives every component a GameObject; here one made without one returns null for
            // transform, while tag, GetComponent and the message calls below dereference
            // m_GameObject and throw.
            get { return m_GameObject is null ? null : m_GameObject.m_Transform; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            m_GameObject.SendMessage(methodName);
        }

        public void BroadcastMessage(string methodName)
        {
            m_GameObject.BroadcastMessage(methodName);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            m_GameObject.BroadcastMessage(methodName, options);
        }

        // Destroy(component): OnDisable/OnDestroy for a script, then off its GameObject.
        internal void DestroyComponent()
        {
            if (this is MonoBehaviour mb)
            {
                mb.Die();
            }
            if (m_GameObject is not null)
            {
                m_GameObject.m_Components.Remove(this);
            }
            m_Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        // stored negated so that components made without a constructor start enabled
        internal bool m_Disabled;

        public bool enabled
        {
            get { return !m_Disabled; }
            set
            {
                if (m_Disabled == !value)
                {
                    return;
                }
                m_Disabled = !value;
                if (this is MonoBehaviour mb)
                {
                    mb.EnabledChanged();
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return !m_Disabled && m_GameObject is not null && m_GameObject.activeInHierarchy; }
        }
    }
}

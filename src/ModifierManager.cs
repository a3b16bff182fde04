// The modifier registry (on "Singleton/Modifiers"): modifiers by id, the modifiers of each object, and setting them aside while an object's look is rebuilt.
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class ModifierManager : MonoBehaviour
    {
        public static ModifierManager Instance { get; private set; }

        private Dictionary<string, Modifier> modifiers = new Dictionary<string, Modifier>();
        private Dictionary<BaseObject, List<Modifier>> objectMods = new Dictionary<BaseObject, List<Modifier>>();
        private Dictionary<BaseObject, List<Modifier>> buffered = new Dictionary<BaseObject, List<Modifier>>();

        void Awake()
        {
            Instance = this;
        }

        // a new modifier on its own child object; one of the same id is destroyed first
        public T CreateModifier<T>(string id) where T : Modifier
        {
            Modifier old;
            // An old modifier of the same id is undone on its objects before the new one takes its
            // key.
            if (modifiers.TryGetValue(id, out old))
            {
                DestroyModifier(old);
            }
            GameObject go = new GameObject(id);
            // Each modifier lives on its own child of this object, so destroying the manager
            // destroys them all.
            go.transform.parent = transform;
            T mod = go.AddComponent<T>();
            mod.id = id;
            mod.manager = this;
            modifiers[id] = mod;
            return mod;
        }

        public T FindModifier<T>(string id) where T : Modifier
        {
            Modifier mod;
            // A destroyed modifier, or one of a type other than T, gives null.
            return modifiers.TryGetValue(id, out mod) && mod != null ? mod as T : null;
        }

        // undoes it on its objects, forgets it and destroys its object
        public void DestroyModifier(Modifier mod)
        {
            if (mod == null)
            {
                return;
            }
            foreach (BaseObject bo in mod.GetObjects())
            {
                removeObjectModFormDic(bo, mod);
            }
            mod.Clear();
            Modifier cur;
            // The id entry is only removed if it still points at this modifier, so destroying a
            // replaced one leaves its successor registered.
            if (modifiers.TryGetValue(mod.id, out cur) && cur == mod)
            {
                modifiers.Remove(mod.id);
            }
            Destroy(mod.gameObject);
        }

        public void AddObjectModToDic(BaseObject bo, Modifier mod)
        {
            List<Modifier> list;
            if (!objectMods.TryGetValue(bo, out list))
            {
                list = new List<Modifier>();
                objectMods[bo] = list;
            }
            // The same modifier is listed once per object.
            if (!list.Contains(mod))
            {
                list.Add(mod);
            }
        }

        public void removeObjectModFormDic(BaseObject bo, Modifier mod)
        {
            List<Modifier> list;
            if (objectMods.TryGetValue(bo, out list))
            {
                list.Remove(mod);
                // Empty lists are dropped, so objectMods only holds objects that still have
                // modifiers.
                if (list.Count == 0)
                {
                    objectMods.Remove(bo);
                }
            }
        }

        // Takes the placement out of its modifiers (their changes undone) before its materials are replaced.
        public void bufferModifiers(Placement placement)
        {
            List<Modifier> list;
            if (!objectMods.TryGetValue(placement, out list))
            {
                return;
            }
            // A copy is kept, since the list in objectMods may change while modifiers drop the
            // placement.
            list = new List<Modifier>(list);
            // A second call before recovery overwrites the first buffer.
            buffered[placement] = list;
            for (int i = 0; i < list.Count; i++)
            {
                list[i].RemoveObject(placement);
            }
        }

        // Puts the placement back into the modifiers bufferModifiers took it out of, on its new materials.
        public void recoverBufferModifiers(Placement placement)
        {
            List<Modifier> list;
            if (!buffered.TryGetValue(placement, out list))
            {
                return;
            }
            buffered.Remove(placement);
            for (int i = 0; i < list.Count; i++)
            {
                // Modifiers destroyed while the placement was buffered are skipped.
                if (list[i] == null)
                {
                    continue;
                }
                list[i].AddObject(placement);
                MaterialModifier mat = list[i] as MaterialModifier;
                if (mat != null)
                {
                    // Only material modifiers are reapplied to the new materials.
                    mat.UpdateModify();
                }
            }
        }
    }
}

/*
 * Abstract Unity component that every scene object derives from. It holds the object's identity
 * (ID and an optional user ID), its selection and candidate flags, a visibility switch over its
 * cached renderers, a free-form string property bag and a link to a parent object. It writes
 * itself to LitJson and reads itself back in two formats: a full one keyed by class name and a
 * compact one keyed by numeric class ID. Subclasses fill in the virtual hooks for parent changes,
 * mementos, cloning and building; the base versions do nothing or return null.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor {
    public abstract class BaseObject : MonoBehaviour {
        public enum ClassIndex { World = 0, Floor = 2, Placement = 3, PlacementGroup = 4, VideoProbe = 25 } // views of ObjectFactory.CLSID_*

        public bool IsInCandidate = false;
        protected string userID;

		protected bool inited;
		protected bool selected;
		protected bool candidate;
		
		public Renderer[] cachedRenderers;

        public abstract string Cls { get; }
        public abstract int ClsID { get; }
        public abstract string TagString { get; }

		public ObjectManager manager;

        /// <summary>
        /// Free-form string pairs, saved under "customProperty" in the full format and under "prop"
        /// in the compact one; both loaders clear the dictionary before refilling it.
        /// </summary>
        public Dictionary<string, string> propertyDict = new Dictionary<string, string>();

		protected bool isShown = true;
		protected bool isPickEnabled = true;

        private int groupCount = 0;
        protected BaseObject parentObject = null;

        public string ID {
            get;
            set;
        }

        public string UserID {
			get {
				return userID;
			}
			// The removal runs before the assignment, while userID still holds the previous value,
			// and the object is added back only for a non-empty value, so setting null or ""
			// leaves it out of UserObjectManager.
			set {
				UserObjectManager.Instance.RemoveObject(this);
                userID = value;
				if(!string.IsNullOrEmpty(userID))
				{
					UserObjectManager.Instance.AddObject(this);
				}
			}
		}

        public Dictionary<string, string> PropertyDict {
            get {
                return propertyDict;
            }
        }

        public bool Inited {
            get {
                return inited;
            }
        }

        public bool Selected {
            get {
                return selected;
            }
        }
        public bool Candidate {
            get {
                return candidate;
            }
            set {
                candidate = value;
            }
        }

		public bool IsShown {
			get {
				return isShown;
			}
		}

		public bool PickEnabled {
			get {
				return isPickEnabled;
			}
			set {
				SetPickEnabled(value);
			}
		}

        public int GroupCount {
            get {
                return groupCount;
            }
            set {
                groupCount = value;
            }
        }

        public BaseObject ParentObject {
            get {
                return parentObject;
            }
            // Assigning the same reference returns early, so the hooks never fire for a no-op;
            // BeforeParentChanged runs while the old parent is still set, and NotifyParentChanged
            // runs after the new one is stored.
            set {
                if (parentObject == value) {
                    return;
                }

                this.BeforeParentChanged();
                parentObject = value;
                this.NotifyParentChanged();
            }
        }

        protected virtual void BeforeParentChanged() {

        }

        protected virtual void NotifyParentChanged() {

        }

        public virtual IMemento CreateMemento() {
            return null;
        }

        public virtual void RestoreMemento(IMemento mem) {

        }
 
        /// <summary>
        /// Writes only property names and values, so the caller must already have started the
        /// enclosing JSON object; "uid" is left out when the user ID is empty.
        /// </summary>
        public virtual void SaveJson(JsonWriter jsonWriter) {

            jsonWriter.WritePropertyName("name");
            jsonWriter.Write(name);

            jsonWriter.WritePropertyName("cls");
            jsonWriter.Write(Cls);

            if(!string.IsNullOrEmpty(UserID))
			{
				jsonWriter.WritePropertyName("uid");
				jsonWriter.Write(UserID);
			}


            jsonWriter.WritePropertyName("customProperty");
            jsonWriter.WriteObjectStart();
            foreach (KeyValuePair<string, string> item in propertyDict) {
                jsonWriter.WritePropertyName(item.Key);
                jsonWriter.Write(item.Value);
            }
            jsonWriter.WriteObjectEnd();
        }

        /// <summary>
        /// Each key is read only if present, so a missing "name" or "uid" keeps the current value;
        /// the uid goes through the UserID setter, which updates UserObjectManager, and every
        /// custom value is stored as its ToString text.
        /// </summary>
        public virtual void LoadJson(JsonData jsonData) {
            if (jsonData.Inst_Object.ContainsKey("name")) {
                name = jsonData["name"].ToString();
            }

            if(jsonData.Inst_Object.ContainsKey("uid"))
			{
				UserID = jsonData["uid"].ToString();
			}
            
            // Cleared even when "customProperty" is absent, so a load replaces the bag rather than
            // merging into it.
            propertyDict.Clear();
            if (jsonData.Inst_Object.ContainsKey("customProperty")) {
                JsonData cpJd = jsonData["customProperty"];
                foreach (KeyValuePair<string, JsonData> kvp in cpJd.Inst_Object) {
                    propertyDict.Add(kvp.Key, kvp.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Compact counterpart of SaveJson: writes the numeric ClsID under "clsId" in place of Cls,
        /// and omits "prop" entirely when the bag is empty.
        /// </summary>
        public virtual void SaveJson_Simplify(LitJson.JsonWriter jsonWriter) {
            jsonWriter.WritePropertyName("name");
            jsonWriter.Write(name);

            jsonWriter.WritePropertyName("clsId");
            jsonWriter.Write(ClsID);

            if(!string.IsNullOrEmpty(UserID))
            {
                jsonWriter.WritePropertyName("uid");
                jsonWriter.Write(UserID);
            }

            if(propertyDict.Count != 0)
            {
                jsonWriter.WritePropertyName("prop");
                jsonWriter.WriteObjectStart();
                foreach (KeyValuePair<string, string> item in propertyDict) {
                    jsonWriter.WritePropertyName(item.Key);
                    jsonWriter.Write(item.Value);
                }
                jsonWriter.WriteObjectEnd();
            }
        }

        /// <summary>
        /// Mirrors LoadJson but reads "prop", so data written by SaveJson_Simplify with an empty
        /// bag loads as an empty dictionary.
        /// </summary>
        public virtual void LoadJson_Simplify(LitJson.JsonData jsonData) {
            if (jsonData.Inst_Object.ContainsKey("name")) {
                name = jsonData["name"].ToString();
            }

            if(jsonData.Inst_Object.ContainsKey("uid"))
            {
                UserID = jsonData["uid"].ToString();
            }
            
            propertyDict.Clear();
            if (jsonData.Inst_Object.ContainsKey("prop")) {
                JsonData cpJd = jsonData["prop"];
                foreach (KeyValuePair<string, JsonData> kvp in cpJd.Inst_Object) {
                    propertyDict.Add(kvp.Key, kvp.Value.ToString());
                }
            }
        }
        public virtual void Build() {
        }

        public virtual void Clear() {
        }

        /// <summary>
        /// The overloads chain: this one takes a fresh ID from manager, the next reuses the current
        /// parent, and the base three-argument version returns null, so cloning yields an object
        /// only where a subclass overrides that last overload.
        /// </summary>
        public virtual BaseObject Clone() {
            return Clone(manager.GenObjectID());
        }

        public virtual BaseObject Clone(string cloneId) {
            return Clone(cloneId, ParentObject);
        }

        public virtual BaseObject Clone(string cloneId, BaseObject parentObj) {
            return null;
        }

		public virtual void OnSelect() {
		    selected = true;
		}
		
		public virtual void OnDeselect() {
			selected = false;
		}

		/// <summary>
		/// Does nothing when already in the requested state; otherwise it toggles every cached
		/// renderer, and with no renderer cache it only records the new state.
		/// </summary>
		public virtual void Show(bool bShow) {
			if (bShow == isShown) {
				return;	
			}

			if(cachedRenderers != null)
			{
				int nRendererCount = cachedRenderers.Length;
				for (int i = 0; i < nRendererCount; ++i) {
					cachedRenderers[i].enabled = bShow;
				}
			}

			isShown = bShow;
		}

		/// <summary>
		/// The base version only stores the flag, which PickEnabled reads back.
		/// </summary>
		public virtual void SetPickEnabled(bool bEnable) {
			isPickEnabled = bEnable;
		}

		public virtual void OnBundleCallBack(BundleState state, float prog, string msg) {
		}
	}
}

/*
 * Holds one point of a Loft's path: the object's world position is the point, and a child instance
 * of AnchorPrefab gives it a visible, pickable marker. Build creates the anchor and collects the
 * renderers that SetColor and the selection tint use. SetPosition reports every move to the parent
 * Loft, so the parent link set by NotifyParentChanged must exist first. A small memento records
 * ID, parent ID and position.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class LoftPoint : BaseObject
    {
        public override string Cls
        {
            get { return "LoftPoint"; }
        }
        public override int ClsID
        {
            get { return ObjectFactory.CLSID_LOFTPOINT; }
        }
        private Loft mParent;
        private GameObject mAnchor;
        private Color mColor;
        private GameObject mAnchorPrefab;


        public override string TagString
        {
            get { return "LoftPoint"; }
        }
 
        public GameObject AnchorPrefab
        {
            get { return mAnchorPrefab; }
            set { mAnchorPrefab = value; }
        }

        public Loft Parent
        {
            get
            {
                return mParent;
            }
            set
            {
                mParent = value;
            }
        }

        /// <summary>
        /// Builds on first access, so AnchorPrefab must already be set.
        /// </summary>
        public GameObject Anchor
        {
            get
            {
                if (mAnchor == null)
                {
                    Build();
                }
                return mAnchor;
            }
        }


        /// <summary>
        /// Parents the transform under the new parent and keeps it as a Loft; a parent of another
        /// type leaves mParent null.
        /// </summary>
        override protected void NotifyParentChanged()
        {
            transform.parent = parentObject.transform;
            mParent = parentObject as Loft;
        }

        /// <summary>
        /// Each move rebuilds the parent's path offsets and anchor rotations.
        /// </summary>
        public void SetPosition(Vector3 pos)
        {
            transform.position = pos;
            mParent.RefreshPoints();
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }
        /// <summary>
        /// Destroys the anchor GameObject, then removes the point through ObjectManager by ID.
        /// </summary>
        public void SeleDestroy()
        {
            GameObject.Destroy(mAnchor);
            ObjectManager.Instance.DestroyObject(ID);
        }

        public override void Show(bool b)
        {
            base.Show(b);
        }

        #region implementation if IColor
        /// <summary>
        /// Colours material slot 1 of the first cached renderer, so Build must have run and that
        /// renderer needs at least two materials. Slot 0 is used for the selection highlight.
        /// </summary>
        public void SetColor(Color col)
        {
            cachedRenderers[0].materials[1].color = col;
            mColor = col;
        }
        #endregion

        #region implementation of ISelectable
        public override void OnSelect()
        {
            base.OnSelect();
            cachedRenderers[0].materials[1].color = Color.green;
            cachedRenderers[0].materials[0].color = Color.green;
        }

        /// <summary>
        /// Slot 1 returns to the stored colour and slot 0 to white.
        /// </summary>
        public override void OnDeselect()
        {
           
            SetColor(mColor);
            cachedRenderers[0].materials[0].color = Color.white;
        }
        #endregion

        /// <summary>
        /// Runs once per anchor. The prefab instance is placed at the point, tagged LoftPoint,
        /// given a MeshCollider so it can be hit, and parented before the renderers are collected,
        /// so the cache includes it.
        /// </summary>
        override public void Build()
        {
            if (mAnchor == null)
            {
                mAnchor = GameObject.Instantiate(mAnchorPrefab) as GameObject;

                mAnchor.AddComponent<MeshCollider>();

                mAnchor.transform.position = base.transform.position;
                mAnchor.tag = TagString;
                mAnchor.gameObject.transform.parent = this.gameObject.transform;

                cachedRenderers = gameObject.GetComponentsInChildren<Renderer>();
            }
        }
        #region implementation of IMementoSupport

        public override IMemento CreateMemento()
        {
            return new LoftPointMemento(this);


        }

        public override void RestoreMemento(IMemento mem)
        {
            LoftPointMemento mom = mem as LoftPointMemento;
            mom.Restore(this);
        }
        #endregion

        #region LoftPointMemento
        public class LoftPointMemento : IMemento
        {

            private Vector3 mPos;
            private string mID;
            private string mParentID;
            public LoftPointMemento() { }
            public LoftPointMemento(LoftPoint m)
            {
                mID = m.ID;
                mParentID = m.ParentObject.ID;
                mPos = m.GetPosition();
            }

            public string GetID()
            {
                return mID;
            }

            public string GetParentID()
            {
                return mParentID;
            }


            public string MementoType()
            {
                return "LoftPoint";
            }


            public void SerializeToJson(JsonWriter jsonWriter)
            {
                jsonWriter.WritePropertyName("pID");
                jsonWriter.Write(mParentID);
                jsonWriter.WritePropertyName("id");
                jsonWriter.Write(mID);
                jsonWriter.WritePropertyName("pos");
                jsonWriter.Write(StringConverter.ToString(mPos));
            }

            public void DeseriallizeFromJson(JsonData jsonData)
            {
                mID = jsonData["id"].ToString();
                mParentID = jsonData["pID"].ToString();
                mPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
            }

            /// <summary>
            /// The parent is set before SetPosition, which needs the parent Loft to refresh its
            /// path.
            /// </summary>
            public void Restore(LoftPoint m)
            {
                BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(mParentID);
                m.ParentObject = obj;
                m.SetPosition(mPos);
            }

        }
        #endregion
    }
}

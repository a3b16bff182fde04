/*
 * Holds the identity, parent link, position and source scene object shared by every export node,
 * and writes the common ID, name, class and parent fields into a JsonData record. Subclasses fill
 * these fields in their constructors and extend Export, so the parent must be set before Export
 * unless NoExportParent is true.
 */
using UnityEngine;
using LitJson;

namespace Dranonor.Export{
    public class BaseClass
    {
        protected string id;
        protected string name;
        protected BaseClass parent;

        protected string clsId;
        protected Vector3 pos;

        protected BaseObject baseObj;
        /// <summary>
        /// Read when wall batches are written; turned off for direct children of a World.
        /// </summary>
        protected bool pickedEnable = true;

        protected bool isShow = true;
        public bool NoExportParent { get; set; }
        public BaseClass()
        {
        }

        /// <summary>
        /// The user-assigned ID takes precedence; the scene object's own ID is used only when
        /// UserID is null or empty.
        /// </summary>
        public BaseClass(BaseObject obj, BaseClass pt)
        {
            this.name = obj.name;
            if(string.IsNullOrEmpty(obj.UserID))
            {
                this.id = obj.ID;
            }
            else
            {
                this.id = obj.UserID;
            }
            
            this.clsId = "小品";
            this.parent = pt;
            this.pos = obj.transform.position;
            this.baseObj = obj;

            if(pt is World)
            {
                this.pickedEnable = false;
            }

        }

        public string ID
        {
            get
            {
                return id;
            }
        }


        public string Name
        {
            get
            {
                return name;
            }
        }

      
        public virtual Vector3 Position
        {
            get
            {
                return pos;
            }
        }

        public BaseClass Parent
        {
            get
            {
                return parent;
            }
            set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// Writes into the passed record; the caller chooses the key it is stored under.
        /// </summary>
        public virtual void Export(ref JsonData data) 
        {
            data[ExportDataKeys.ID] = id;
            data[ExportDataKeys.NAME] = name;
            data[ExportDataKeys.SHAPECLASS] = clsId;
            if(!NoExportParent)
            {
                data[ExportDataKeys.BELONGTO] = parent.ID;
            }
            
        }

    }
}

/*
 * Groups placement objects under one transform and keeps their IDs in childIDs; the child objects
 * themselves are looked up through the object manager each time. Selection, show and build calls
 * pass down to each child that is found. The nested memento captures the group and, recursively, a
 * memento per child for undo and restore. Two JSON forms exist, a full one and a simplified one,
 * and each reads back only its own layout. Loading, restoring and cloning stage pos/rot/scl and
 * set needBuildChild; the next Build applies the transform and builds the children once.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
namespace Dranonor
{
    /// <summary>
    /// 摆设节点组的类
    /// </summary>
    public class PlacementGroup : BaseObject
    {
        /// <summary>
        /// Snapshot of a group: its identity, transform, description and one memento per live
        /// child, keyed by child ID.
        /// </summary>
        public class PlacementGroupMemento : IMemento
        {
            //需要记录的字段
            string _id;
            string _parentId;
            string _name;

            Vector3 _pos;
            Quaternion _rot;
            Vector3 _scl;
            //描述
            string _desc;

            //子对象列表
            Dictionary<string, IMemento> _childDic = new Dictionary<string, IMemento>();
            public PlacementGroupMemento()
            {
            }
            public PlacementGroupMemento(PlacementGroup pg)
            {
                _id = pg.ID;
                // Requires the group to have a parent at snapshot time, since its ID is read here.
                _parentId = pg.ParentObject.ID;
                _name = pg.name;
                _desc = pg.description;

                _pos = pg.transform.localPosition;
                _scl = pg.transform.localScale;
                _rot = pg.transform.localRotation;

                // Children the manager can no longer find are left out. A repeated ID in childIDs
                // makes Dictionary.Add throw.
                _childDic.Clear();
                for (int i = 0; i < pg.childIDs.Count; i++)
                {
                    string id = pg.childIDs[i];
                    BaseObject bo = pg.manager.FindObject<BaseObject>(id);
                    if (bo != null)
                        _childDic.Add(id, bo.CreateMemento());
                }
            }

            #region IMemento接口实现
            public string GetID()
            {
                return _id;
            }
            public string GetParentID()
            {
                return _parentId;
            }
            public string MementoType()
            {
                return typeof(PlacementGroup).Name;
            }
            public void SerializeToJson(JsonWriter jsonWriter)
            {
                // The numeric type is written first so the reader can pick the memento class
                // before parsing the rest.
                jsonWriter.WritePropertyName("type"); jsonWriter.Write(ObjectFactory.CLSID_PLACEMENTGROUP);

                jsonWriter.WritePropertyName("id"); jsonWriter.Write(_id);
                jsonWriter.WritePropertyName("pID"); jsonWriter.Write(_parentId);

                jsonWriter.WritePropertyName("name"); jsonWriter.Write(_name);
                if (!string.IsNullOrEmpty(_desc)) { jsonWriter.WritePropertyName("desc"); jsonWriter.Write(_desc); } // as SaveJson_Simplify: read back only if present, a null broke DeseriallizeFromJson

                //pos，rot，scl
                jsonWriter.WritePropertyName("pos"); jsonWriter.Write(StringConverter.ToString(_pos));
                jsonWriter.WritePropertyName("rot"); jsonWriter.Write(StringConverter.ToString(_rot));
                jsonWriter.WritePropertyName("scl"); jsonWriter.Write(StringConverter.ToString(_scl));


                //childs
                int index = 0;
                // Children are written as mem0, mem1, … in dictionary order; DeseriallizeFromJson
                // reads them back by the same counter.
                foreach (KeyValuePair<string, IMemento> it in _childDic)
                {
                    jsonWriter.WritePropertyName("mem" + index.ToString());
                    jsonWriter.WriteObjectStart();
                    it.Value.SerializeToJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                    index++;
                }

            }
            public void DeseriallizeFromJson(JsonData jsonData)
            {
                _id = jsonData["id"].ToString();
                _parentId = jsonData["pID"].ToString();
                _name = jsonData["name"].ToString();

                if (jsonData.ContainsKey("desc"))
                {
                    _desc = jsonData["desc"].ToString();
                }
                //pos，rot，scl
                _pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
                _rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
                _scl = StringConverter.ParseVector3(jsonData["scl"].ToString());

                //children
                _childDic.Clear();
                int index = 0;
                // Reads consecutive memN keys and stops at the first gap, e.g. if mem0, mem1 and
                // mem3 exist, mem3 is never read.
                while (true)
                {
                    if (!jsonData.ContainsKey("mem" + index.ToString()))
                        break;
                    JsonData subData = jsonData["mem" + index.ToString()];
                    // Each child entry must carry a "type" field, which the child's own
                    // SerializeToJson writes first, as this class does.
                    IMemento mem = ObjectFactory.CreateMemento(subData["type"].ToString());
                    mem.DeseriallizeFromJson(subData);
                    _childDic.Add(mem.GetID(), mem);
                    index++;
                }
            }
            public void Restore(PlacementGroup pg)
            {
                pg.name = _name;
                pg.description = _desc;

                // An existing parent is kept; the stored parent ID is only used when the group has
                // none.
                if (pg.ParentObject == null)
                    pg.ParentObject = ObjectManager.Instance.FindObject<BaseObject>(_parentId);
                //restore pos,rot和scale
                pg.pos = _pos;
                pg.rot = _rot;
                pg.scl = _scl;



                //restore子对象
                pg.childIDs.Clear();
                foreach (string id in _childDic.Keys)
                {
                    pg.childIDs.Add(id);
                    // Each child is recreated under this group with its old ID and then filled
                    // from its memento; nested groups recurse through this same method.
                    BaseObject bo = pg.manager.CreateObject(id, pg, _childDic[id].MementoType());
                    bo.RestoreMemento(_childDic[id]);
                }

                // Makes the next Build also build the restored children.
                pg.needBuildChild = true;
            }
            #endregion
        }


        //需要序列化的字段
        //描述
        public string description;
        //需要绘制子对象
        private bool needBuildChild = false;

        //POS,ROT和SCALE
        protected Vector3 pos = Vector3.zero;
        protected Quaternion rot = Quaternion.identity;
        protected Vector3 scl = Vector3.one;

        //group下的子对象列表
        public List<string> childIDs = new List<string>();

        //缓存的点位和节点组列表
        public List<PlacementGroup> groupList = new List<PlacementGroup>();
        public List<Placement> placementList = new List<Placement>();

        public PlacementGroup() : base() { }

        #region 重载基类虚函数
        //类型
        public override string Cls { get { return typeof(PlacementGroup).Name; } }
        public override int ClsID { get { return (int)E_ClassType.PLACEMENT_GROUP; } }
        public override string TagString { get { return "PlacementGroup"; } }

        //创建Memento来记录这个对象的数据
        public override IMemento CreateMemento()
        {
            return new PlacementGroupMemento(this);
        }
        //Restore数据
        public override void RestoreMemento(IMemento mem)
        {
            // Assumes the memento is a PlacementGroupMemento; any other type fails here.
            PlacementGroupMemento m = mem as PlacementGroupMemento;
            m.Restore(this);
        }
        public override void OnSelect()
        {
            ObjectUtil.SetLayerRecursively(gameObject, "Selected");
            selected = true;

            // Selection passes to every child that can still be found; a missing ID is skipped.
            for (int i = 0; i < childIDs.Count; i++)
            {
                BaseObject bo = manager.FindObject(childIDs[i]);
                if (bo != null)
                    bo.OnSelect();
            }
        }
        public override void OnDeselect()
        {
            ObjectUtil.SetLayerRecursively(gameObject, "Default");
            selected = false;

            for (int i = 0; i < childIDs.Count; i++)
            {
                BaseObject bo = manager.FindObject(childIDs[i]);
                if (bo != null)
                    bo.OnDeselect();
            }
        }
        /// <summary>
        /// 从对象Parent的列表移除
        /// </summary>
        protected override void BeforeParentChanged()
        {
            // Only FloorPlan and PlacementGroup parents keep a group list; any other parent type
            // is left unchanged.
            if (parentObject == null) return;
            if (parentObject.ClsID == (int)E_ClassType.FLOOR_PLAN)
            {
                FloorPlan fp = parentObject as FloorPlan;
                fp.groupList.Remove(this);
            }
            else if (parentObject.ClsID == (int)E_ClassType.PLACEMENT_GROUP)
            {
                PlacementGroup pg = parentObject as PlacementGroup;
                pg.groupList.Remove(this);
            }
        }
        /// <summary>
        /// 添加到新的父对象的列表
        /// </summary>
        protected override void NotifyParentChanged()
        {
            // Requires a non-null parent. The transform goes under the floor plan's placementRoot
            // or under the parent group's transform, and the group is added to that parent's list.
            if (parentObject.ClsID == (int)E_ClassType.FLOOR_PLAN)
            {
                FloorPlan fp = parentObject as FloorPlan;
                transform.parent = fp.placementRoot;
                fp.groupList.Add(this);
            }
            else if (parentObject.ClsID == (int)E_ClassType.PLACEMENT_GROUP)
            {
                PlacementGroup pg = parentObject as PlacementGroup;
                transform.parent = pg.transform;
                pg.groupList.Add(this);
            }
        }

        #endregion
        //根据参数设置POS,ROT和SCALE参数
        public void BuildParam(Vector3 _pos, Quaternion _rot, Vector3 _scl)
        {
            pos = _pos;
            rot = _rot;
            scl = _scl;
            // Build applies the new values right away; the second overload also replaces the child
            // list.
            Build();
        }
        //根据参数设置POS,ROT和SCALE参数
        public void BuildParam(List<string> childs, Vector3 _pos, Quaternion _rot, Vector3 _scl)
        {
            childIDs.Clear();
            childIDs.AddRange(childs);

            pos = _pos;
            rot = _rot;
            scl = _scl;
            Build();
        }
        /// <summary>
        /// 根据参数重新绘制本次对象
        /// </summary>
        public override void Build()
        {
            // The base build runs first, then children are built once if flagged, and only then is
            // this group's transform set.
            base.Build();

            if (needBuildChild)
            {
                for (int i = 0; i < childIDs.Count; i++)
                {
                    BaseObject bo = manager.FindObject(childIDs[i]);
                    if (bo != null)
                        bo.Build();
                }

                needBuildChild = false;
            }
            transform.localPosition = pos;
            transform.localRotation = rot;
            transform.localScale = scl;

            // Every Build assigns this group as the parent of each child found, so children follow
            // this group even if their parent was changed elsewhere.
            for (int i = 0; i < childIDs.Count; i++)
            {
                BaseObject bo = manager.FindObject(childIDs[i]);
                if (bo != null)
                    bo.ParentObject = this;
            }
        }
        //清除
        public override void Clear()
        {
            // Detaches from the parent's list, then destroys each child through the manager;
            // childIDs itself is not emptied.
            BeforeParentChanged();
            for (int i = 0; i < childIDs.Count; i++)
            {
                ObjectManager.Instance.DestroyObject(childIDs[i]);
            }
        }
        //克隆自身
        public override BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            PlacementGroup group = ObjectManager.Instance.CreateObject<PlacementGroup>(cloneId, parentObj);
            // The clone copies the current transform, not the staged fields, so the two differ
            // only if Build has not yet run.
            group.pos = transform.localPosition;
            group.rot = transform.localRotation;
            group.scl = transform.localScale;
            group.name = name;
            group.description = this.description;
            //克隆组内的子对象
            for (int i = 0; i < childIDs.Count; i++)
            {
                BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(childIDs[i]);
                if (bo == null) continue;
                // Each child is cloned recursively with a fresh ID from the manager and parented
                // to the new group.
                BaseObject boClone = bo.Clone(manager.GenObjectID(), group);
                group.childIDs.Add(boClone.ID);
            }
            group.needBuildChild = true;
            // needBuildChild is set just before, so the clone's next Build also builds the cloned
            // children.
            group.ParentObject = parentObj;
            return group;
        }

        //序列化到Json
        public override void SaveJson(JsonWriter jsonWriter)
        {
            base.SaveJson(jsonWriter);

            if (!string.IsNullOrEmpty(description))
            {
                jsonWriter.WritePropertyName("desc");
                jsonWriter.Write(description);
            }

            jsonWriter.WritePropertyName("pos");
            jsonWriter.Write(StringConverter.ToString(transform.localPosition));

            // Identity rotation and unit scale are omitted; LoadJson restores those defaults when
            // the keys are absent.
            if (!transform.localRotation.Equals(Quaternion.identity))
            {
                jsonWriter.WritePropertyName("rot");
                jsonWriter.Write(StringConverter.ToString(transform.localRotation));
            }

            if (transform.localScale != Vector3.one)
            {
                jsonWriter.WritePropertyName("scl");
                jsonWriter.Write(StringConverter.ToString(transform.localScale));
            }

            // Children are nested by ID in list order; IDs the manager can't resolve are dropped
            // from the output.
            jsonWriter.WritePropertyName("children");
            jsonWriter.WriteObjectStart();
            for (int i = 0; i < childIDs.Count; i++)
            {
                BaseObject bo = ObjectManager.Instance.FindObject(childIDs[i]);
                if (bo == null) continue;
                jsonWriter.WritePropertyName(bo.ID);
                jsonWriter.WriteObjectStart();
                bo.SaveJson(jsonWriter);
                jsonWriter.WriteObjectEnd();
            }
            jsonWriter.WriteObjectEnd();
        }
        //从Json反序列化
        public override void LoadJson(JsonData jsonData)
        {
            base.LoadJson(jsonData);

            if (jsonData.ContainsKey("desc"))
            {
                description = jsonData["desc"].ToString();
            }

            // "pos" is required; "rot" and "scl" fall back to identity and one.
            pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
            rot = Quaternion.identity;
            if (jsonData.Inst_Object.ContainsKey("rot"))
            {
                rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
            }
            scl = Vector3.one;
            if (jsonData.Inst_Object.ContainsKey("scl"))
            {
                scl = StringConverter.ParseVector3(jsonData["scl"].ToString());
            }
            childIDs.Clear();
            JsonData childsJsonData;
            // Accepts "childs" as an alternative key to "children"; "childs" wins when both are
            // present.
            if (jsonData.Inst_Object.ContainsKey("childs"))
            {
                childsJsonData = jsonData["childs"];
            }
            else
            {
                childsJsonData = jsonData["children"];
            }
            foreach (KeyValuePair<string, JsonData> child in childsJsonData.Inst_Object)
            {
                string childID = child.Key.ToString();                  //子对象ID
                JsonData childJsonData = child.Value;
                // Dispatch is by the child's "cls" string. An unrecognised class creates no
                // object, but its ID is still added to childIDs.
                if (childJsonData["cls"].ToString() == "Placement")     //节点
                {
                    // Children are created with this group as parent before their own data loads;
                    // nested groups load recursively.
                    Placement pm = ObjectManager.Instance.CreateObject<Placement>(childID, this);
                    pm.LoadJson(childJsonData);
                }
                else if (childJsonData["cls"].ToString() == "VideoProbe")   //监控
                {
                    VideoProbe vp = ObjectManager.Instance.CreateObject<VideoProbe>(childID, this);
                    vp.LoadJson(childJsonData);
                }
                else if (childJsonData["cls"].ToString() == "PlacementGroup")   //组
                {
                    PlacementGroup pg = ObjectManager.Instance.CreateObject<PlacementGroup>(childID, this);
                    pg.LoadJson(childJsonData);
                }
                childIDs.Add(childID);
            }
            needBuildChild = true;
        }
        //序列化到Json.简化
        public override void SaveJson_Simplify(JsonWriter jsonWriter)
        {
            base.SaveJson_Simplify(jsonWriter);

            if (!string.IsNullOrEmpty(description))
            {
                jsonWriter.WritePropertyName("desc");
                jsonWriter.Write(description);
            }

            jsonWriter.WritePropertyName("pos");
            jsonWriter.Write(StringConverter.ToString(transform.localPosition));

            if (!transform.localRotation.Equals(Quaternion.identity))
            {
                jsonWriter.WritePropertyName("rot");
                jsonWriter.Write(StringConverter.ToString(transform.localRotation));
            }

            if (transform.localScale != Vector3.one)
            {
                jsonWriter.WritePropertyName("scl");
                jsonWriter.Write(StringConverter.ToString(transform.localScale));
            }

            // The simplified form stores children under "clds", and LoadJson_Simplify reads only
            // that key.
            jsonWriter.WritePropertyName("clds");
            jsonWriter.WriteObjectStart();
            for (int i = 0; i < childIDs.Count; i++)
            {
                BaseObject bo = ObjectManager.Instance.FindObject(childIDs[i]);
                if (bo == null) continue;
                jsonWriter.WritePropertyName(bo.ID);
                jsonWriter.WriteObjectStart();
                bo.SaveJson_Simplify(jsonWriter);
                jsonWriter.WriteObjectEnd();
            }
            jsonWriter.WriteObjectEnd();
        }
        //从Json反序列化.简化
        public override void LoadJson_Simplify(JsonData jsonData)
        {
            base.LoadJson_Simplify(jsonData);

            if (jsonData.ContainsKey("desc"))
            {
                description = jsonData["desc"].ToString();
            }

            pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
            rot = Quaternion.identity;
            if (jsonData.Inst_Object.ContainsKey("rot"))
            {
                rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
            }
            scl = Vector3.one;
            if (jsonData.Inst_Object.ContainsKey("scl"))
            {
                scl = StringConverter.ParseVector3(jsonData["scl"].ToString());
            }
            childIDs.Clear();
            LitJson.JsonData childsJsonData = jsonData["clds"];
            foreach (KeyValuePair<string, LitJson.JsonData> child in childsJsonData.Inst_Object)
            {
                string childID = child.Key.ToString();                  //子对象ID
                LitJson.JsonData childJsonData = child.Value;
                // Dispatch is by the integer "clsId" compared with factory constants; an unmatched
                // ID still ends up in childIDs.
                if (((int)childJsonData["clsId"]) == ObjectFactory.CLSID_PLACEMENT)     //节点
                {
                    Placement pm = ObjectManager.Instance.CreateObject<Placement>(childID, this);
                    pm.LoadJson_Simplify(childJsonData);
                }
                else if (((int)childJsonData["clsId"]) == ObjectFactory.CLSID_PLACEMENTGROUP)   //组
                {
                    PlacementGroup pg = ObjectManager.Instance.CreateObject<PlacementGroup>(childID, this);
                    pg.LoadJson_Simplify(childJsonData);
                }
                else if (((int)childJsonData["clsId"]) == ObjectFactory.CLSID_VIDEOPROBE)   //监控
                {
                    VideoProbe vp = ObjectManager.Instance.CreateObject<VideoProbe>(childID, this);
                    vp.LoadJson_Simplify(childJsonData);
                }
                childIDs.Add(childID);
            }
            needBuildChild = true;
        }

        //显示隐藏组成员
        public override void SetPickEnabled(bool bEnable)
        {
            // Uses the cached lists rather than childIDs, so only members registered there change,
            // and the base method is not called.
            for (int i = 0; i < groupList.Count; i++)
                groupList[i].PickEnabled = bEnable;
            for (int i = 0; i < placementList.Count; i++)
                placementList[i].PickEnabled = bEnable;
        }

        // 设置显示隐藏
        public override void Show(bool b)
        {
            // Visibility passes to each child found; the group itself has no renderer toggled
            // here.
            for (int i = 0; i < childIDs.Count; i++)
            {
                BaseObject bo = ObjectManager.Instance.FindObject(childIDs[i]);
                if (bo != null)
                {
                    bo.Show(b);
                }
            }
        }
    }
}

/*
 * Root scene object that owns the buildings and a single outdoor floor plan, and publishes itself
 * as World.current. Build() builds the plan once and then each building. Clear() destroys them and
 * resets the inited flag, so the next build makes a new plan. State is saved and loaded as JSON in
 * a full form and in a simplified form with short keys. It is also captured as a memento holding
 * the plan's and the buildings' mementos.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class World : BaseObject {
        /// <summary>
        /// Set in Awake and by each JSON load.
        /// </summary>
        public static World current = null;

        public Transform buildingRoot;
		public FloorPlan plan;

        public List<Building> buildingList = new List<Building>();
        public override string Cls {
            get { return "World"; }            
        }

		public override int ClsID {
			get{ return ObjectFactory.CLSID_WORLD; }   
		}

		public override string TagString
		{
			get{return "World";}
		}

		public override IMemento CreateMemento() {
			return new WorldMemento (this);
		}

		public override void RestoreMemento(IMemento mem) {
			WorldMemento m = mem as WorldMemento;
			// mem must be a WorldMemento; any other type leaves m null.
			m.Restore (this);
		}

		void Awake () { 
			name = "World";
			current = this;
			buildingRoot = new GameObject("Buildings").transform;
			buildingRoot.parent = transform;
		}

		public override void Build () {
			// BuildSelf returns at once after inited is set, but the building loop still runs on
			// every call.
			BuildSelf ();
			for (int i = 0; i < buildingList.Count; i++) {
				var bdBase = buildingList[i];
				bdBase.Build ();
			}
			inited = true;
		}

		public void BuildSelf(){
			if (inited) {
				return;
			}

			if (plan == null) {
				// Created only when no plan exists, with an ID from the manager and IsInner set to
				// false.
				plan = manager.CreateObject<FloorPlan> (manager.GenObjectID (), this);
				plan.IsInner = false;
			}
			plan.BuildParam ("FloorPlan", 0f);
			inited = true;
		}


		public override void Clear()  {
			// Nothing is cleared before inited has been set.
			if (!inited) {
				return;
			}
            // 清除所有楼栋
            for (int i = buildingList.Count - 1; i >= 0; --i) {
                var bd = buildingList[i];
                // Buildings are detached and destroyed from the back of the list to the front.
                bd.transform.parent = null;
                manager.DestroyObject(bd.ID);
            }
            buildingList.Clear();

			// 清除地面
			manager.DestroyObject(plan.ID);
			plan = null;

            // With inited false, the next BuildSelf creates a fresh plan.
            inited = false;
		}

        //按照json格式输出包含的子节点与场景信息
        public override void SaveJson(JsonWriter jsonWriter) {
            base.SaveJson(jsonWriter);
            // The buildings object is written only when there are buildings, each as a nested
            // object under its ID.
            if (buildingList.Count > 0)
            {
                jsonWriter.WritePropertyName("buildings");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < buildingList.Count; i++)
                {
                    var building = buildingList[i];
                    jsonWriter.WritePropertyName(building.ID);
                    jsonWriter.WriteObjectStart();
                    building.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                 jsonWriter.WriteObjectEnd();
            }

            //saveFloorPlanToJson
            jsonWriter.WritePropertyName("floorPlan");
            // Written unconditionally, so plan must exist before saving.
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName(plan.ID);
            jsonWriter.WriteObjectStart();
            plan.SaveJson(jsonWriter);
            jsonWriter.WriteObjectEnd();
            jsonWriter.WriteObjectEnd();

        }

        public void LoadSelfJson(JsonData jsonData)
        {
            // Loads only the world's own fields; buildings and plan are left untouched.
            base.LoadJson(jsonData);
            current = this;
        }
        public void LoadSelfJson_Simplify(JsonData jsonData)
        {
            base.LoadJson_Simplify(jsonData);
            current = this;
        }
        public override void LoadJson(JsonData jsonData)
        {
            base.LoadJson(jsonData);
            current = this;
			//loadBuildingFromJson
            if (jsonData.Inst_Object.ContainsKey("buildings"))
            {
                // One Building is created per key, the key becoming its ID, and filled from the
                // nested object.
                foreach (var t in jsonData["buildings"].Inst_Object)
                {
                    string id = t.Key.ToString();
                    JsonData dataChild = t.Value;
                    Building building = manager.CreateObject<Building>(id, this);
                    building.LoadJson(dataChild);
                }
            }
            //loadFloorPlanFromJson
            if (jsonData.Inst_Object.ContainsKey("floorPlan"))
            {
                // Only the first floorPlan entry is used; IsInner and Offset are set before the
                // plan reads its data.
                foreach (var t in jsonData["floorPlan"].Inst_Object)
                {
                    string id = t.Key.ToString();
                    JsonData dataChild = t.Value;
					var plan = manager.CreateObject<FloorPlan>(id, this);
					plan.IsInner = false;
					plan.Offset = 0f;
					plan.LoadJson(dataChild);
					this.plan = plan;
                    break;
                }
            }
        }

		//SIMPLIFY SAVE AND LOAD JSON
		public override void SaveJson_Simplify(JsonWriter jsonWriter) {
			base.SaveJson_Simplify(jsonWriter);

			if (buildingList.Count > 0)
			{
				// The short keys bds and plan differ from the full form's buildings and floorPlan,
				// so each form must be read by its matching loader.
				jsonWriter.WritePropertyName("bds");
				jsonWriter.WriteObjectStart();
				for (int i = 0; i < buildingList.Count; i++)
				{
					var building = buildingList[i];
					jsonWriter.WritePropertyName(building.ID);
					jsonWriter.WriteObjectStart();
					building.SaveJson_Simplify(jsonWriter);
					jsonWriter.WriteObjectEnd();
				}
				jsonWriter.WriteObjectEnd();
			}

			jsonWriter.WritePropertyName("plan");
			jsonWriter.WriteObjectStart();
			jsonWriter.WritePropertyName(plan.ID);
			jsonWriter.WriteObjectStart();
			plan.SaveJson_Simplify(jsonWriter);
			jsonWriter.WriteObjectEnd();
			jsonWriter.WriteObjectEnd();
		}

		public override void LoadJson_Simplify(JsonData jsonData) {
			base.LoadJson_Simplify (jsonData);
			current = this;
			//loadBuildingFromJson
			if (jsonData.Inst_Object.ContainsKey("bds"))
			{
				foreach (var t in jsonData["bds"].Inst_Object)
				{
					string id = t.Key.ToString();
					JsonData dataChild = t.Value;
					Building building = manager.CreateObject<Building>(id, this);
					building.LoadJson_Simplify(dataChild);
				}
			}
			//loadFloorPlanFromJson
			if (jsonData.Inst_Object.ContainsKey("plan"))
			{
				foreach (var t in jsonData["plan"].Inst_Object)
				{
					string id = t.Key.ToString();
					JsonData dataChild = t.Value;
					var plan = manager.CreateObject<FloorPlan>(id, this);
					plan.IsInner = false;
					plan.Offset = 0f;
					plan.LoadJson_Simplify(dataChild);
					this.plan = plan;
					break;
				}
			}
		}

		/// <summary>
		/// Captures the world's ID plus one memento per building and one for the plan.
		/// </summary>
		public class WorldMemento : IMemento {
			private string _id;
            private IMemento _planMem;
			private List<IMemento> _buildingMemList = new List<IMemento> ();

			public WorldMemento(){}
			/// <summary>
			/// w.plan must not be null here.
			/// </summary>
			public WorldMemento(World w) {
				_id = w.ID;
				for (int i = 0; i < w.buildingList.Count; i++) {
					var bdBase = w.buildingList [i];
					_buildingMemList.Add (bdBase.CreateMemento ());
				}
                _planMem = w.plan.CreateMemento();
			}

			public string GetID(){
				return _id;
			}

			public string GetParentID(){
				// The world has no parent.
				return null;
			}

			public string MementoType(){
				return "World";
			}

			public void SerializeToJson(JsonWriter jsonWriter){
				jsonWriter.WritePropertyName ("type");
				jsonWriter.Write (0);

				jsonWriter.WritePropertyName ("id");
				jsonWriter.Write (this._id);

				// mems holds the plan memento first and then the buildings; DeseriallizeFromJson
				// relies on that order.
				jsonWriter.WritePropertyName ("mems");
				jsonWriter.WriteArrayStart ();

                jsonWriter.WriteObjectStart();
                this._planMem.SerializeToJson (jsonWriter);
				jsonWriter.WriteObjectEnd ();
				for (int i = 0; i < _buildingMemList.Count; i++) {
					jsonWriter.WriteObjectStart ();
					this._buildingMemList [i].SerializeToJson (jsonWriter);
					jsonWriter.WriteObjectEnd ();
				}
				jsonWriter.WriteArrayEnd ();
			}

			public void DeseriallizeFromJson(JsonData jsonData){
				this._id = jsonData["id"].ToString();
				var memData = jsonData["mems"];

                //plan
                this._planMem = ObjectFactory.CreateMemento(memData[0]["type"].ToString());
                this._planMem.DeseriallizeFromJson(memData[0]);

				//mems
				this._buildingMemList.Clear ();
				// Index 0 is the plan, so buildings start at 1; each entry's type picks its
				// memento class through ObjectFactory.
				for (int i = 1; i < memData.Count; i++) {
					var cType = memData [i] ["type"].ToString();
					var cMem = ObjectFactory.CreateMemento (cType);
					cMem.DeseriallizeFromJson (memData [i]);
					this._buildingMemList.Add (cMem);
				}
			}

			public void Restore(World w){
                // Buildings are recreated under w with their saved IDs, and the plan after them.
                for (int i = 0; i < _buildingMemList.Count; ++i)
                {
                    IMemento subMem = _buildingMemList[i];
                    var subObj = ObjectManager.Instance.CreateObject<Building>(subMem.GetID(), w);
                    subObj.RestoreMemento(subMem);
                }

                w.plan = ObjectManager.Instance.CreateObject<FloorPlan>(_planMem.GetID(), w);
                w.plan.RestoreMemento(_planMem);
			}
		}
	}
}

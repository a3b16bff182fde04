/*
 * Models a line drawn as a circular-section loft in which each segment carries an alarm length.
 * That length is stored on the point that ends the segment, so every path point except the first
 * has one value. The alarm lengths are read from JSON into a pending list, and Build pairs them
 * with the points, or gives every segment a default of 1.0 when nothing was loaded. One hidden
 * highlight cube is kept per segment, and SelectSegment shows a single cube at a time. Adding or
 * deleting points keeps the map in step with the points.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
	/// <summary>
	/// 泄水线
	/// </summary>
	public class LeakWaterLine : Loft
	{
        #region
        /// <summary>
        /// RGB 53, 146, 176 out of 255. Awake uses it as the body color, and Build and SetColor
        /// apply it to the loft points.
        /// </summary>
        private static Color arrowColor = new Color(53.0f / 255.0f, 146.0f / 255.0f, 176.0f / 255.0f);
        /// <summary>
        /// -1 means no segment is highlighted.
        /// </summary>
        private int segSelectedIndex = -1;
        /// <summary>
        /// Cube i covers the segment from PipePoints[i] to PipePoints[i+1]. UpdateSegCubes keeps
        /// the count at points minus one.
        /// </summary>
        private List<GameObject> segCubeList = new List<GameObject>();
        /// <summary>
        /// Keyed by every pipe point except the first, and the value is the alarm length of the
        /// segment ending at that point. The cumulative length up to a segment is the sum of these
        /// values.
        /// </summary>
        private Dictionary<LoftPoint, float> alarmLengthMap = new Dictionary<LoftPoint, float>();
		/// <summary>
		/// Build consumes this list in order and then empties it.
		/// </summary>
		private List<float> loadedAlarmLengthList = new List<float>();
		#endregion
	
		#region
		public static LeakWaterLine Create(string id, BaseObject parent)
		{
			LeakWaterLine LeakWaterLine = ObjectManager.Instance.CreateObject<LeakWaterLine>(id, parent);
            LeakWaterLine.tag = "Loft";
            LeakWaterLine.name = "LeakWaterLine";
			return LeakWaterLine;
		}
		
		/// <summary>
		/// Because SetColor is overridden, the loft points get arrowColor whatever body color is
		/// passed.
		/// </summary>
		public static LeakWaterLine Create(string id, List<Vector3> path, Color color, 
           Texture2D tex, BaseObject parent)
		{
			LeakWaterLine LeakWaterLine = LeakWaterLine.Create(id, parent);
            LeakWaterLine.SetPipePoints(path);
            LeakWaterLine.SectionType = LoftSection.SectionType.Circle;
            LeakWaterLine.SetColor(color);
            LeakWaterLine.SetTexture(tex);
            LeakWaterLine.SetBodyMatScale(new Vector2(0.5f, 0.5f));
			LeakWaterLine.SectionRadius = 0.2f;
			return LeakWaterLine;
		}
		
		public override string Cls
        {
            get { return "LeakWaterLine"; }
        }

        public override int ClsID
        {
            get { return ObjectFactory.CLSID_LEAKWATERLINE; }
        }

        public override string TagString
        {
            get { return "Loft"; }
        }

		public Dictionary<LoftPoint, float> AlarmLengthMap
        {
            get { return alarmLengthMap; }
        }

        public int SegmentSelectedIndex
        {
            get { return segSelectedIndex; }
        }

        /// <summary>
        /// Defaults are a textured circular section of radius 0.2, colored arrowColor, using the
        /// default route material.
        /// </summary>
        private void Awake()
		{
			SetTexture(DefaultResources.LeakWaterLineTex);
			mSectionType = LoftSection.SectionType.Circle;
			mSectionRadius = 0.2f;
			mColor = arrowColor;
			bodyMat = DefaultResources.RouteDefaultMat;
		}
		
		/// <summary>
		/// Sizes the cube list, then places each cube at its segment's midpoint, facing along the
		/// segment. For example, points (0,0,0) and (0,0,4) give one cube centred at (0,0,2) with z
		/// scale 4.
		/// </summary>
		public void UpdateSegCubes()
        {
            int newPointCount = PathPoints.Count;
            int segCount = segCubeList.Count;
            int lineCount = newPointCount - 1;
            if (lineCount < segCount)
                segCubeList.RemoveRange(lineCount, segCount - lineCount);
            else if (lineCount > segCount)
            {
                int needNew = lineCount - segCount;
                for (int i = 0; i < needNew; i++)
                {
                    // New cubes use the selection material and have their collider removed. They
                    // stay hidden until SelectSegment shows them.
                    GameObject seg = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    seg.name = "segCube";
                    Renderer ren = seg.GetComponent<Renderer>();
                    ren.material = DefaultResources.SeletedMatieral;
                    seg.transform.parent = transform;
                    BoxCollider bc = seg.GetComponent<BoxCollider>();
                    if (bc)
                        Object.Destroy(bc);
                    seg.SetActive(false);
                    segCubeList.Add(seg);
                }
            }
            
            for (int i = 1; i < mPipePoints.Count; i++)
            {
                Vector3 loftVec = mPipePoints[i].GetPosition() - mPipePoints[i - 1].GetPosition();
                Vector3 center = mPipePoints[i].GetPosition() + mPipePoints[i - 1].GetPosition();
                center /= 2;
                float dist = loftVec.magnitude;
                loftVec.Normalize();
                // A zero-length segment normalizes to zero and is skipped, so its cube keeps its
                // previous transform.
                if (loftVec.Equals(Vector3.zero))
                    continue;

                Quaternion qua = Quaternion.LookRotation(loftVec);
                if (qua.Equals(Quaternion.identity))
                    continue;

                GameObject seg = segCubeList[i - 1];
                seg.transform.rotation = qua;
                // A z scale equal to the segment length makes the cube span both endpoints.
                seg.transform.localScale = new Vector3(0.6f, 0.6f, dist);
                seg.transform.position = center;
            }
        }

        /// <summary>
        /// Copies color, section type, material scale, radius and points into a new object. Alarm
        /// lengths are not copied, so the clone's map starts empty.
        /// </summary>
        public override BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            LeakWaterLine clone = ObjectManager.Instance.CreateObject<LeakWaterLine>(cloneId, parentObj);
			clone.name = "(clone)" + TagString;
			clone.transform.localPosition = transform.localPosition;
			clone.mColor = mColor;
			for (int i = 0; i < PathPoints.Count; i++) {
				clone.AddPoint(PathPoints[i] + clone.transform.position);
			}
			clone.SectionType = SectionType;
			clone.mBodyMatScale = mBodyMatScale;
			clone.SectionRadius = SectionRadius;
			return clone;
        }
		
		/// <summary>
		/// The cubes are rebuilt after base.Build, and the loft point color is reapplied. For
		/// example, with 3 points and a loaded list [2, 3], the map becomes {P1: 2, P2: 3}.
		/// </summary>
		public override void Build()
        {
            base.Build();
            UpdateSegCubes();
            SetLoftPointColor(arrowColor);
            if (loadedAlarmLengthList.Count > 0)
            {
                alarmLengthMap.Clear();
                for (int i = 0; i < loadedAlarmLengthList.Count; i++)
                    alarmLengthMap.Add(PipePoints[i + 1], loadedAlarmLengthList[i]);
                loadedAlarmLengthList.Clear();
            }
            // Nothing was loaded or set, so each segment gets the default length of 1.0.
            if (alarmLengthMap.Count == 0)
            {
                for (int i = 1; i < PipePoints.Count; i++)
                    alarmLengthMap.Add(PipePoints[i], 1.0f);
            }
        }

        /// <summary>
        /// The parent must be a FloorPlan. The line registers itself in that plan's list and moves
        /// under its leakWaterLineRoot.
        /// </summary>
        protected override void NotifyParentChanged()
        {
			FloorPlan floorplan = ParentObject as FloorPlan;
            floorplan.leakWaterLineList.Add(this);
            transform.parent = floorplan.leakWaterLineRoot;
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);
            SetLoftPointColor(arrowColor);
        }

        public override LoftPoint AddPoint(Vector3 point, int index, string id)
        {
            LoftPoint loftPoint = base.AddPoint(point, index, id);
            // While the map is empty, the point is left for Build to fill, so new points are only
            // added here after the map is populated.
            if (alarmLengthMap.Count != 0)
                alarmLengthMap.Add(loftPoint, 1.0f);
            return loftPoint;
        }

        public override void delPoint(LoftPoint pp)
        {
            // Removing the key keeps the map holding only live points.
            alarmLengthMap.Remove(pp);
            base.delPoint(pp);
        }
		
		public override void Clear()
        {
            base.Clear();
            // Undoes the registration made in NotifyParentChanged.
            FloorPlan floorplan = ParentObject as FloorPlan;
            floorplan.leakWaterLineList.Remove(this);
        }
		
		private void ClearSegmentSelected()
        {
            for (int i = 0; i < segCubeList.Count; i++)
                segCubeList[i].SetActive(false);
            segSelectedIndex = -1;
        }

        /// <summary>
        /// Only one cube is visible at a time. The index must be between 0 and the cube count minus
        /// one.
        /// </summary>
        public void SelectSegment(int index)
        {
            ClearSegmentSelected();
            segCubeList[index].SetActive(true);
            segSelectedIndex = index;
        }

         public override void OnDeselect()
        {
            base.OnDeselect();
            ClearSegmentSelected();
        }

        /// <summary>
        /// The index must be between 0 and PipePoints.Count - 2.
        /// </summary>
        public Vector3 GetSegCenter(int index)
        {
            Vector3 segStart = PipePoints[index].GetPosition();
            Vector3 segEnd = PipePoints[index + 1].GetPosition();
            return (segStart + segEnd) / 2.0f;
        }

        /// <summary>
        /// Sums the map values for PipePoints[1] through PipePoints[index+1]. With values 2, 3 and
        /// 4, index 1 returns 2 + 3 = 5.
        /// </summary>
        public float GetAlarmLengthBySegIndex(int index)
        {
            float retAlarmLen = 0.0f;
            for (int i = 1; i < index + 2; i++)
                retAlarmLen += alarmLengthMap[PipePoints[i]];
            return retAlarmLen;
        }

        /// <summary>
        /// Stores the target length minus the total of the earlier segments, so that
        /// GetAlarmLengthBySegIndex(index) then returns the target. With values 2 and 3, setting
        /// index 1 to 10 stores 8. Later segments keep their own values, so their cumulative totals
        /// shift by the same amount.
        /// </summary>
        public void SetAlarmLengthBySegIndex(int index, float length)
        {
            float len = 0.0f;
            for (int i = 1; i < index + 1; i++)
                len += alarmLengthMap[PipePoints[i]];
            LoftPoint endPoint = PipePoints[index + 1];
            if (alarmLengthMap.ContainsKey(endPoint))
                alarmLengthMap[endPoint] = length - len;
            else
                Debug.LogWarning("not find index!");
        }
        #endregion
		
		#region 
        /// <summary>
        /// Writes one string per point after the first, in path order, under "alarmLen". This
        /// matches the order Build pairs them back with the points, and every such point must have
        /// a map entry.
        /// </summary>
        public override void SaveJson(JsonWriter jsonWriter)
        {
            base.SaveJson(jsonWriter);
            jsonWriter.WritePropertyName("alarmLen");
            jsonWriter.WriteArrayStart();
            for (int i = 1; i < PipePoints.Count; i++)
            {
                float len = alarmLengthMap[PipePoints[i]];
                jsonWriter.Write(len.ToString());
            }
            jsonWriter.WriteArrayEnd();
        }

        public override void LoadJson(JsonData jsonData)
        {
            base.LoadJson(jsonData);
            // Also accepts the key "alarmLength".
            string alarmLenKey = jsonData.ContainsKey("alarmLen") ? "alarmLen" : "alarmLength";
            if (jsonData.ContainsKey(alarmLenKey))
            {
                // If the stored array is empty, the map stays empty, and Build then assigns the
                // 1.0 defaults.
                alarmLengthMap.Clear();
				JsonData alarmLenData = jsonData[alarmLenKey];
                for (int i = 0; i < alarmLenData.Count; i++)
                {
                    float len = float.Parse(alarmLenData[i].ToString());
                    loadedAlarmLengthList.Add(len);
                }
            }
        }
        /// <summary>
        /// Writes the same "alarmLen" array as SaveJson.
        /// </summary>
        public override void SaveJson_Simplify(JsonWriter jsonWriter)
        {
            base.SaveJson_Simplify(jsonWriter);
            jsonWriter.WritePropertyName("alarmLen");
            jsonWriter.WriteArrayStart();
            for (int i = 1; i < PipePoints.Count; i++)
            {
                float len = alarmLengthMap[PipePoints[i]];
                jsonWriter.Write(len.ToString());
            }
            jsonWriter.WriteArrayEnd();
        }

        public override void LoadJson_Simplify(JsonData jsonData)
        {
            base.LoadJson_Simplify(jsonData);
            // Unlike LoadJson, this reads only the "alarmLen" key.
            if (jsonData.ContainsKey("alarmLen"))
            {
                alarmLengthMap.Clear();
                JsonData alarmLenData = jsonData["alarmLen"];
                for (int i = 0; i < alarmLenData.Count; i++)
                {
                    float len = float.Parse(alarmLenData[i].ToString());
                    loadedAlarmLengthList.Add(len);
                }
            }
        }
		#endregion
	
		#region 纪念类
		/// <summary>
		/// Adds no state of its own. Every call is delegated to a wrapped LoftMemento, and only the
		/// type name "LeakWaterLine" is its own.
		/// </summary>
		public class LeakWaterLineMemento : IMemento
        {
            private Loft.LoftMemento loftMem;


            public LeakWaterLineMemento()
            {
                loftMem = new Loft.LoftMemento();
            }

            public LeakWaterLineMemento(Route m)
            {
                // The given Route must be a Loft, otherwise the cast throws.
                loftMem = new Loft.LoftMemento((Loft)m);
            }

            public string GetID()
            {
                return loftMem.GetID();
            }

            public string GetParentID()
            {
                return loftMem.GetParentID();
            }

            public string MementoType()
            {
                return "LeakWaterLine";
            }

            public void SerializeToJson(JsonWriter jsonWriter)
            {
                loftMem.SerializeToJson(jsonWriter);
            }

            public void DeseriallizeFromJson(JsonData jsonData)
            {
                loftMem.DeseriallizeFromJson(jsonData);
            }

            public void Restore(Route m)
            {
                loftMem.Restore(m);
            }
        }
		#endregion
		
	}
}

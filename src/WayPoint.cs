/*
 * A navigation node on a floor plan that forms a directed graph with other way points by storing
 * neighbour IDs in inPts and outPts. Build spawns its visual from WayPointManager, registers it in
 * the manager's list and adds a LineRenderer that draws a segment for each outgoing edge. The edge
 * methods keep both lists free of duplicates and redraw lines when outgoing edges change.
 * RestoreMemento and Clear patch the reverse references held by other nodes. Each frame the node
 * spins, and a child TextMesh shows its name.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor
{
	public class WayPoint : BaseObject
	{
		/// <summary>
		/// Captures the name, IDs, local position and both neighbour ID lists. The lists are
		/// copied, so later edits to the way point do not change the snapshot.
		/// </summary>
		public class WayPointMemento : IMemento
		{
			private string _id;
			private string _parentId;
			private Vector3 _pos;
			private string _name;
			private List<string> _inPts = new List<string>();
			private List<string> _outPts = new List<string>();
			
			public WayPointMemento() 
			{ 
			}

			public WayPointMemento(WayPoint wp)
			{
				_name = wp.name;
				_id = wp.ID;
				// The way point must have a parent when the snapshot is taken.
				_parentId = wp.ParentObject.ID;
				_pos = wp.transform.localPosition;
				_inPts.Clear();
				_inPts.AddRange(wp.inPts);
				_outPts.Clear();
				_outPts.AddRange(wp.outPts);
			}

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
				return typeof(WayPoint).Name;
			}

			public void SerializeToJson(JsonWriter jsonWriter)
			{
				jsonWriter.WritePropertyName("type");
				jsonWriter.Write(ObjectFactory.CLSID_WAYPOINT);
				
				jsonWriter.WritePropertyName("id");
				jsonWriter.Write(_id);
				jsonWriter.WritePropertyName("pID");
				jsonWriter.Write(_parentId);
				jsonWriter.WritePropertyName("name");
				jsonWriter.Write(_name);
				jsonWriter.WritePropertyName("pos");
				jsonWriter.Write(StringConverter.ToString(_pos));
				// Edge arrays go under _inPts and _outPts, while SaveJson uses inPts and outPts,
				// so the two formats are read by different methods.
				jsonWriter.WritePropertyName("_inPts");
				jsonWriter.WriteArrayStart();
				for (int i = 0; i < _inPts.Count; i++)
				{
					jsonWriter.Write(_inPts[i]);
				}
				jsonWriter.WriteArrayEnd();
				jsonWriter.WritePropertyName("_outPts");
				jsonWriter.WriteArrayStart();
				for (int i = 0; i < _outPts.Count; i++)
				{
					jsonWriter.Write(_outPts[i]);
				}
				jsonWriter.WriteArrayEnd();
			}

			/// <summary>
			/// Expects both edge arrays to be present; each element is converted with ToString.
			/// </summary>
			public void DeseriallizeFromJson(JsonData jsonData)
			{
				_name = jsonData["name"].ToString();
				_id = jsonData["id"].ToString();
				_parentId = jsonData["pID"].ToString();
				_pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
				_inPts.Clear();
				_outPts.Clear();
				JsonData inPtsJson = jsonData["_inPts"];
				for (int i = 0; i < inPtsJson.Count; i++)
				{
					JsonData json = inPtsJson[i];
					_inPts.Add(json.ToString());
				}
				
				JsonData outPtsJson = jsonData["_outPts"];
				for (int i = 0; i < outPtsJson.Count; i++)
				{
					JsonData json = outPtsJson[i];
					_outPts.Add(json.ToString());
				}
			}

			/// <summary>
			/// Sets the private pos field rather than the transform, and RestoreMemento applies it.
			/// The stored parent ID is not applied here.
			/// </summary>
			public void Restore(WayPoint wp)
			{
				wp.name = _name;
				wp.ID = _id;
				wp.pos = _pos;
				wp.inPts = new List<string>(_inPts);
				wp.outPts = new List<string>(_outPts);
			}
		}

		public List<string> inPts = new List<string>(); //入度
		public List<string> outPts = new List<string>();//出度

		/// <summary>
		/// Degrees per second around the Y axis, applied in Update.
		/// </summary>
		public float RotSpeed = 50.0f;

		bool bJump;
		TextMesh textMesh;
		/// <summary>
		/// Local position staged by LoadJson, BuildByParam, Clone or a memento, and applied in
		/// Build or RestoreMemento.
		/// </summary>
		Vector3 pos;
		LineRenderer lineRenderer;

		/// <summary>
		/// Visual child created in Build; until then Show only records isShown.
		/// </summary>
		GameObject wpBody;

		public override string Cls
		{
			get {
				return "WayPoint";
			}
		}

		public override int ClsID
		{
			get {
				return (int)ObjectType.WAYPOINT;
			}
		}

		public override string TagString
		{
			get {
				return "WayPoint";
			}
		}

		public override IMemento CreateMemento()
		{
			return new WayPointMemento(this);
		}

		/// <summary>
		/// After the fields are restored, this node is re-added to each neighbour's opposite list
		/// so every edge is recorded on both ends. Neighbours that cannot be found are skipped.
		/// </summary>
		public override void RestoreMemento(IMemento mem)
		{
			WayPointMemento waypointMem = mem as WayPointMemento;
			waypointMem.Restore(this);
			transform.localPosition = pos;
			inPts.ForEach(id => { WayPoint wp = ObjectManager.Instance.FindObject<WayPoint>(id); if (wp) wp.AddOutPoint(this); });
			outPts.ForEach(id => { WayPoint wp = ObjectManager.Instance.FindObject<WayPoint>(id); if (wp) wp.AddInPoint(this); });
		}

		/// <summary>
		/// The parent must be a FloorPlan; the node goes under its wayPointRoot and into its
		/// wayPointList.
		/// </summary>
		protected override void NotifyParentChanged()
		{
			FloorPlan floor = parentObject as FloorPlan;
			transform.parent = floor.wayPointRoot;
			floor.wayPointList.Add(this);
		}

		public void BuildByParam(string name, Vector3 p)
		{
			this.name = name;
			pos = p;
			Build();
		}

		/// <summary>
		/// Places the node at the staged local position, then spawns the body at the node's origin
		/// and registers the node with the manager. The LineRenderer starts empty and zero-width,
		/// and ResetEdgeRender sets its real size.
		/// </summary>
		public override void Build()
		{
			transform.localPosition = pos;
		    wpBody = GameObject.Instantiate(WayPointManager.Instance.wayPointPrefab) as GameObject;
		    wpBody.transform.parent = transform;
		    wpBody.transform.localPosition = Vector3.zero;
            WayPointManager.Instance.wayPoints.Add(this);
            lineRenderer = this.gameObject.AddComponent<LineRenderer>();
            lineRenderer.SetVertexCount(0);
            lineRenderer.SetWidth(0, 0);
		}

		/// <summary>
		/// Leaves the floor list and the manager list, then asks every remaining node to drop its
		/// edges to this one in both directions.
		/// </summary>
		public override void Clear()
		{
			FloorPlan floor = parentObject as FloorPlan;
			floor.wayPointList.Remove(this);
            WayPointManager.Instance.wayPoints.Remove(this);
            WayPointManager.Instance.wayPoints.ForEach(wp => wp.RemoveNeighborsPoint(this));
        }

		public override void OnSelect()
		{
			base.OnSelect();
		}

		public override void OnDeselect()
		{
			base.OnDeselect();
		}

		/// <summary>
		/// Showing redraws this node's outgoing lines and, one level down, the lines of nodes that
		/// point into it.
		/// </summary>
		public override void Show(bool bShow)
		{
			isShown = bShow;
			if (wpBody != null)
			{
				if (bShow)
				{
					wpBody.SetActive(true);
                    lineRenderer.enabled = true;
                    ResetEdgeRender(1);
				}
				else
				{
					wpBody.SetActive(false);
                    lineRenderer.enabled = false;
				}
			}
		}

		/// <summary>
		/// Copies the name, position and edge ID lists; the neighbour nodes are not updated to
		/// point at the clone.
		/// </summary>
		public override BaseObject Clone(string cloneId, BaseObject parentObj)
		{
			WayPoint wp = manager.CreateObject<WayPoint>(cloneId, parentObj);
			wp.name = this.name;
			wp.pos = pos;
			wp.inPts.AddRange(inPts);
			wp.outPts.AddRange(outPts);
			return wp;
		}

		/// <summary>
		/// Only stores the flag; the layer is left unchanged.
		/// </summary>
		public override void SetPickEnabled (bool bEnable)
		{
			if(isPickEnabled == bEnable)
			{
				return;
			}
			isPickEnabled = bEnable;

		}

		/// <summary>
		/// Writes the local position, so pos is relative to the wayPointRoot parent.
		/// </summary>
		public override void SaveJson(JsonWriter jsonWriter)
		{
			jsonWriter.WritePropertyName("name");
			jsonWriter.Write(this.name);
			jsonWriter.WritePropertyName("pos");
			jsonWriter.Write(StringConverter.ToString(transform.localPosition));
			jsonWriter.WritePropertyName("outPts");
			jsonWriter.WriteArrayStart();
			for(int i = 0; i < outPts.Count; i++)
			{
				jsonWriter.Write(outPts[i]);
			}
			jsonWriter.WriteArrayEnd();
			jsonWriter.WritePropertyName("inPts");
			jsonWriter.WriteArrayStart();
			for(int i = 0; i < inPts.Count; i++)
			{
				jsonWriter.Write(inPts[i]);
			}
			jsonWriter.WriteArrayEnd();
		}

		/// <summary>
		/// Only stages pos, and Build applies it. An edge field that is not an array leaves its
		/// list empty.
		/// </summary>
		public override void LoadJson(JsonData jsonData)
		{		
			this.name = jsonData["name"].ToString();
			pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
			JsonData outMapData = jsonData["outPts"];
			JsonData inMapData = jsonData["inPts"];
			outPts.Clear();
			inPts.Clear();
			if(outMapData.IsArray)
			{
				for(int i = 0; i < outMapData.Count; i++)
				{
					outPts.Add((string)outMapData[i]);
				}
			}

			if (inMapData.IsArray)
			{
				for (int i = 0; i < inMapData.Count; i++)
				{
					inPts.Add((string)inMapData[i]);
				}
			}
		}

		public override void SaveJson_Simplify(JsonWriter jsonWriter)
		{
			SaveJson(jsonWriter);
		}

		public override void LoadJson_Simplify(JsonData jsonData)
		{
			LoadJson(jsonData);
		}

		/// <summary>
		/// Looks up a child TextMesh for the label; SetName skips the label when there is none.
		/// </summary>
		void Start() {
			bJump = false;
			textMesh = transform.GetComponentInChildren<TextMesh> ();
			SetName (this.name);
		}


		/// <summary>
		/// Time.deltaTime keeps the spin at RotSpeed degrees per second whatever the frame rate.
		/// </summary>
		void Update() {
			transform.Rotate(new Vector3(0, RotSpeed * Time.deltaTime, 0));
		}

		public void SetName(string strName) {
			this.name = strName;
			if (textMesh) {
				textMesh.text = this.name;
			}
		}

		/// <summary>
		/// Turning jump off snaps world y to 0, not to the floor height.
		/// </summary>
		public void SetJump(bool jump) {
			bJump = jump;
			if (!bJump) {
				transform.position = new Vector3(transform.position.x, 0, transform.position.z);
			}
		}

		/// <summary>
		/// Returns false for an ID already present. Unlike AddOutPoint it does not redraw, because
		/// only outgoing edges are drawn.
		/// </summary>
		public bool AddInPoint(WayPoint wp)
		{
			if (inPts.Contains(wp.ID))
			{
				return false;
			}
			inPts.Add(wp.ID);
			return true;
		}

		public bool AddOutPoint(WayPoint wp)
		{
			if (outPts.Contains(wp.ID))
			{
				return false;
			}
			outPts.Add(wp.ID);
            ResetEdgeRender(0);
			return true;
		}

		/// <summary>
		/// Records a two-way link only on this node's side; wp's own lists are unchanged. Always
		/// returns true.
		/// </summary>
		public bool AddNeighborsPoint(WayPoint wp)
		{
			AddInPoint(wp);
			AddOutPoint(wp);
			return true;
		}

		public bool RemoveInPoint(WayPoint wp)
		{
			return inPts.Remove(wp.ID);
		}

		/// <summary>
		/// Redraws even when nothing was removed.
		/// </summary>
		public bool RemoveOutPoint(WayPoint wp)
		{
		    bool removed = outPts.Remove(wp.ID);
            ResetEdgeRender(0);
			return removed;
		}

		public bool RemoveNeighborsPoint(WayPoint wp)
		{
			RemoveInPoint(wp);
			RemoveOutPoint(wp);
			return true;
		}

		// 清除图中跟自己相关的节点边引用
		public void Clear(bool bIn, bool bOut)
		{
			// Removes the reverse references from the chosen neighbours, then empties both of this
			// node's lists whatever the flags are.
			if (bIn)
			{
				for (int i = 0; i < inPts.Count; i++)
				{
					WayPoint wp = ObjectManager.Instance.FindObject<WayPoint>(inPts[i]);
					wp.RemoveOutPoint(this);
				}
			}
			if (bOut)
			{
				for (int i = 0; i < outPts.Count; i++)
				{
					WayPoint wp = ObjectManager.Instance.FindObject<WayPoint>(outPts[i]);
					wp.RemoveInPoint(this);
				}
			}
			inPts.Clear();
			outPts.Clear();
		}

		/// <summary>
		/// Draws each outgoing edge as a pair of points one unit above the two nodes, so two
		/// out-edges give four vertices. A positive updateDepth also redraws each incoming
		/// neighbour with the depth reduced by one, so their lines to this node follow its
		/// position; a depth of 1 reaches only direct in-neighbours.
		/// </summary>
		public void ResetEdgeRender(int updateDepth)
		{
			LineRenderer rd = GetComponent<LineRenderer>();
			rd.SetVertexCount(outPts.Count*2);
			rd.SetWidth(0.1f, 0.1f);
			int index = 0;
			for (int i = 0; i < outPts.Count; i++)
			{
				WayPoint waypoint = ObjectManager.Instance.FindObject<WayPoint>(outPts[i]);
				rd.SetPosition (index ++,transform.position + new Vector3(0,1,0));
				rd.SetPosition (index ++,waypoint.transform.position + new Vector3(0,1,0));
			}
		    if (updateDepth > 0)
		    {
		        updateDepth--;
		        for (int j = 0; j < inPts.Count; j++)
		        {
		            WayPoint waypoint = ObjectManager.Instance.FindObject<WayPoint>(inPts[j]);
		            waypoint.ResetEdgeRender(updateDepth);
		        }
		    }
		}
	}
}

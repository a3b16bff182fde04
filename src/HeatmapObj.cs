// Heat map: a segX x segY plane coloured by interpolating monitor values (sensors' live data or a grid property of refObj).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;

namespace Dranonor
{
	/// <summary>
	/// Scene object that draws a flat grid mesh centred on its position and recolours it with a
	/// texture built by SliceData, either from scattered sensor readings or from a value grid
	/// stored on refObj, refreshed on a timer.
	/// </summary>
	public class HeatmapObj : BaseObject
	{
		/// <summary>
		/// Plain snapshot of a heatmap's build and monitor settings for undo/redo and JSON; Restore
		/// rebuilds a HeatmapObj from it.
		/// </summary>
		public class HeatmapObjMemento : IMemento
		{
			private string _id;
			private string _parentId;
			private Vector3 _pos;
			private int _segX, _segY;
			private float _width, _height, _minValue, _maxValue;
			private string[] _sensors;
			private string _monitorItem, _sensorValuePath, _monitorProp, _refObjId;

			public HeatmapObjMemento()
			{
			}

			public HeatmapObjMemento(HeatmapObj h)
			{
				_id = h.ID;
				// The heatmap must have a parent when captured, as its ID is read here.
				_parentId = h.ParentObject.ID;
				_pos = h.transform.position;
				_segX = h.segX; _segY = h.segY;
				_width = h.width; _height = h.height;
				_minValue = h.minValue; _maxValue = h.maxValue;
				_sensors = h.sensors;
				_monitorItem = h.monitorItem;
				_sensorValuePath = h.sensorValuePath;
				_monitorProp = h.monitorProp;
				// refObj is kept by ID and looked up again on Restore.
				_refObjId = h.refObj != null ? h.refObj.ID : null;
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
				return typeof(HeatmapObj).Name;
			}

			public void SerializeToJson(JsonWriter jsonWriter)
			{
				jsonWriter.WritePropertyName("type"); jsonWriter.Write(ObjectFactory.CLSID_HEATMAPOBJ);
				jsonWriter.WritePropertyName("id"); jsonWriter.Write(_id);
				jsonWriter.WritePropertyName("pID"); jsonWriter.Write(_parentId);
				jsonWriter.WritePropertyName("pos"); jsonWriter.Write(StringConverter.ToString(_pos));
				jsonWriter.WritePropertyName("segX"); jsonWriter.Write(_segX);
				jsonWriter.WritePropertyName("segY"); jsonWriter.Write(_segY);
				// Floats are written with the invariant culture and read back the same way, so a
				// decimal point survives any locale.
				jsonWriter.WritePropertyName("width"); jsonWriter.Write(_width.ToString(CultureInfo.InvariantCulture));
				jsonWriter.WritePropertyName("height"); jsonWriter.Write(_height.ToString(CultureInfo.InvariantCulture));
				jsonWriter.WritePropertyName("minValue"); jsonWriter.Write(_minValue.ToString(CultureInfo.InvariantCulture));
				jsonWriter.WritePropertyName("maxValue"); jsonWriter.Write(_maxValue.ToString(CultureInfo.InvariantCulture));
				if (_sensors != null)
				{
					jsonWriter.WritePropertyName("sensors");
					jsonWriter.WriteArrayStart();
					for (int i = 0; i < _sensors.Length; i++)
					{
						jsonWriter.Write(_sensors[i]);
					}
					jsonWriter.WriteArrayEnd();
				}
				if (_monitorItem != null) { jsonWriter.WritePropertyName("monitorItem"); jsonWriter.Write(_monitorItem); }
				if (_sensorValuePath != null) { jsonWriter.WritePropertyName("sensorValuePath"); jsonWriter.Write(_sensorValuePath); }
				if (_monitorProp != null) { jsonWriter.WritePropertyName("monitorProp"); jsonWriter.Write(_monitorProp); }
				if (_refObjId != null) { jsonWriter.WritePropertyName("refObj"); jsonWriter.Write(_refObjId); }
			}

			public void DeseriallizeFromJson(JsonData jsonData)
			{
				_id = jsonData["id"].ToString();
				_parentId = jsonData["pID"].ToString();
				_pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
				_segX = int.Parse(jsonData["segX"].ToString());
				_segY = int.Parse(jsonData["segY"].ToString());
				_width = float.Parse(jsonData["width"].ToString(), CultureInfo.InvariantCulture);
				_height = float.Parse(jsonData["height"].ToString(), CultureInfo.InvariantCulture);
				_minValue = float.Parse(jsonData["minValue"].ToString(), CultureInfo.InvariantCulture);
				_maxValue = float.Parse(jsonData["maxValue"].ToString(), CultureInfo.InvariantCulture);
				// Reset first so that a missing sensors key clears any list from an earlier read.
				_sensors = null;
				if (jsonData.ContainsKey("sensors"))
				{
					_sensors = new string[jsonData["sensors"].Count];
					for (int i = 0; i < _sensors.Length; i++)
					{
						_sensors[i] = jsonData["sensors"][i].ToString();
					}
				}
				_monitorItem = jsonData.ContainsKey("monitorItem") ? jsonData["monitorItem"].ToString() : null;
				_sensorValuePath = jsonData.ContainsKey("sensorValuePath") ? jsonData["sensorValuePath"].ToString() : null;
				_monitorProp = jsonData.ContainsKey("monitorProp") ? jsonData["monitorProp"].ToString() : null;
				_refObjId = jsonData.ContainsKey("refObj") ? jsonData["refObj"].ToString() : null;
			}

			public void Restore(HeatmapObj h)
			{
				// The parent is looked up only when none is set, so restoring onto an object that
				// already has one keeps it.
				if (h.ParentObject == null)
				{
					h.ParentObject = ObjectManager.Instance.FindObject<BaseObject>(_parentId);
				}
				// refObj is set before BuildParam because Build ends with a Refresh that may read
				// it.
				h.refObj = _refObjId != null ? ObjectManager.Instance.FindObject<Placement>(_refObjId) : null;
				h.BuildParam(_segX, _segY, _width, _height, _pos, _minValue, _maxValue);
				if (_sensors != null)
				{
					h.SetupMonitor(_sensors, _monitorItem, _sensorValuePath);
				}
				if (_monitorProp != null)
				{
					h.SetupMonitorProp(_monitorProp);
				}
			}
		}

		public static float RefreshInterval = 1.0f;

		// 绑定的对象（按其属性中的数据网格着色）
		public Placement refObj;

		/// <summary>
		/// Defaults: a 32 by 32 grid over 10 by 10 units with colours spanning values 10 to 35.
		/// </summary>
		private int segX = 32, segY = 32;
		private float width = 10.0f, height = 10.0f;
		private float minValue = 10.0f, maxValue = 35.0f;
		private Vector3 pos;
		private string[] sensors;
		private string monitorItem;
		private string sensorValuePath;
		private string monitorProp;
		private SliceData sliceData;
		private Material material;
		private float refreshTime;
		private FloorPlan mFloorPlan;

		public override string Cls
		{
			get {
				return "HeatmapObj";
			}
		}

		public override int ClsID
		{
			get {
				return ObjectFactory.CLSID_HEATMAPOBJ;
			}
		}

		public override string TagString
		{
			get {
				return "HeatmapObj";
			}
		}

		public override IMemento CreateMemento()
		{
			return new HeatmapObjMemento(this);
		}

		public override void RestoreMemento(IMemento mem)
		{
			HeatmapObjMemento heatmapMem = mem as HeatmapObjMemento;
			heatmapMem.Restore(this);
		}

		protected override void NotifyParentChanged()
		{
			// Only a FloorPlan parent takes the heatmap: its transform moves under the plan's
			// heatmap root and it joins the plan's list, which Clear removes it from again.
			mFloorPlan = parentObject as FloorPlan;
			if (mFloorPlan != null)
			{
				transform.parent = mFloorPlan.heatmapObjRoot;
				mFloorPlan.heatmapObjList.Add(this);
			}
		}

		public void BuildParam(int sx, int sy, float w, float h, Vector3 p, float minV, float maxV)
		{
			// Clamped to at least one cell per side, so Build never divides by zero and always has
			// a triangle to draw.
			segX = Mathf.Max(1, sx);
			segY = Mathf.Max(1, sy);
			width = w;
			height = h;
			pos = p;
			minValue = minV;
			maxValue = maxV;
			Build();
		}

		// 按传感器(uid或id)的监控数据插值
		public void SetupMonitor(string[] sensorIds, string item, string valuePath)
		{
			sensors = sensorIds;
			monitorItem = item;
			sensorValuePath = valuePath;
			Refresh();
		}

		// 按refObj的属性(二维数组 [[v,...],...])插值
		public void SetupMonitorProp(string prop)
		{
			monitorProp = prop;
			Refresh();
		}

		public override void Build()
		{
			transform.position = pos;
			Mesh mesh = new Mesh();
			mesh.name = "Heatmap";
			// One vertex more than cells on each side: segX 2, segY 1 gives 3 by 2, six vertices.
			Vector3[] vertices = new Vector3[(segX + 1) * (segY + 1)];
			Vector2[] uv = new Vector2[vertices.Length];
			Vector3[] normals = new Vector3[vertices.Length];
			for (int j = 0; j <= segY; j++)
			{
				for (int i = 0; i <= segX; i++)
				{
					int k = j * (segX + 1) + i;
					uv[k] = new Vector2((float)i / segX, (float)j / segY);
					// uv runs 0 to 1 and is shifted by a half, so x spans -width/2 to width/2 and
					// z spans -height/2 to height/2 on the y=0 plane.
					vertices[k] = new Vector3((uv[k].x - 0.5f) * width, 0, (uv[k].y - 0.5f) * height);
					normals[k] = Vector3.up;
				}
			}
			int[] triangles = new int[segX * segY * 6];
			for (int j = 0, t = 0; j < segY; j++)
			{
				for (int i = 0; i < segX; i++, t += 6)
				{
					int k = j * (segX + 1) + i;
					// Two triangles per cell, from corner k, its right neighbour k+1 and the two
					// corners above in the next row; with segX 2, cell 0 gives (0,3,1) and
					// (1,3,4).
					triangles[t] = k; triangles[t + 1] = k + segX + 1; triangles[t + 2] = k + 1;
					triangles[t + 3] = k + 1; triangles[t + 4] = k + segX + 1; triangles[t + 5] = k + segX + 2;
				}
			}
			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.normals = normals;
			mesh.triangles = triangles;
			mesh.RecalculateBounds();

			MeshFilter filter = GetComponent<MeshFilter>();
			// Components and the material are added only on the first Build; later builds just
			// swap the mesh.
			if (filter == null)
			{
				filter = gameObject.AddComponent<MeshFilter>();
				MeshRenderer render = gameObject.AddComponent<MeshRenderer>();
				material = new Material(Shader.Find("Transparent/Diffuse"));
				material.color = new Color(1, 1, 1, 0.8f);
				render.material = material;
				// The new renderer follows isShown and becomes the only entry of cachedRenderers.
				render.enabled = isShown;
				cachedRenderers = new Renderer[] { render };
				gameObject.AddComponent<MeshCollider>();
			}
			filter.sharedMesh = mesh;
			GetComponent<MeshCollider>().sharedMesh = mesh;
			// inited must be set before Refresh, which returns early otherwise.
			inited = true;
			Refresh();
		}

		void Update()
		{
			// Nothing to poll until a sensor list or a grid property is set.
			if (!inited || (sensors == null && monitorProp == null))
			{
				return;
			}
			refreshTime += Time.deltaTime;
			if (refreshTime >= RefreshInterval)
			{
				Refresh();
			}
		}

		public void Refresh()
		{
			refreshTime = 0;
			if (!inited)
			{
				return;
			}
			if (sliceData == null)
			{
				sliceData = new SliceData();
			}
			Texture2D tex = null;
			// A sensor list takes precedence; the refObj grid is used only when sensors is null.
			if (sensors != null)
			{
				List<SliceData.PointData> points = new List<SliceData.PointData>();
				for (int i = 0; i < sensors.Length; i++)
				{
					// Each ID is looked up among user objects first, then among all objects;
					// sensors that are missing or give no number are skipped.
					BaseObject sensor = UserObjectManager.Instance.FindObject(sensors[i]);
					if (sensor == null)
					{
						sensor = ObjectManager.Instance.FindObject(sensors[i]);
					}
					float value;
					if (sensor == null || !ReadValue(sensor, out value))
					{
						continue;
					}
					// Sensor positions become mesh coordinates measured from the corner: with
					// width 10, a sensor at local x -5 gets x 0 and one at 5 gets 10.
					Vector3 local = transform.InverseTransformPoint(sensor.transform.position);
					SliceData.PointData pd = new SliceData.PointData();
					pd.x = local.x + width * 0.5f;
					pd.y = local.z + height * 0.5f;
					pd.value = value;
					points.Add(pd);
				}
				if (points.Count > 0)
				{
					tex = sliceData.GenTexture(points, width, height, maxValue, minValue);
				}
			}
			else if (monitorProp != null && refObj != null)
			{
				float[,] grid = ReadGrid(refObj, monitorProp);
				if (grid != null)
				{
					// The grid's column count goes in as width and its row count as height, with
					// maxValue passed before minValue as in the sensor call.
					tex = sliceData.GenTexture(grid, grid.GetLength(1), grid.GetLength(0), maxValue, minValue);
				}
			}
			// material exists only if this object's first Build added the renderer; otherwise the
			// texture is not applied.
			if (tex != null && material != null)
			{
				material.mainTexture = tex;
			}
		}

		private bool ReadValue(BaseObject sensor, out float value)
		{
			value = 0;
			object v = null;
			// With a value path the reading is taken from the object's properties, and a
			// dictionary result is narrowed to monitorItem; without one it comes from a
			// Placement's real-time monitor data under monitorItem.
			if (!string.IsNullOrEmpty(sensorValuePath))
			{
				v = Util.GetPropertyByPath(sensor, sensorValuePath);
				IDictionary dic = v as IDictionary;
				if (dic != null)
				{
					v = monitorItem != null && dic.Contains(monitorItem) ? dic[monitorItem] : null;
				}
			}
			else
			{
				Placement p = sensor as Placement;
				MonitorData md = p != null ? p.GetMonitorData() : null;
				string s;
				if (md != null && monitorItem != null && md.RealTimeData.TryGetValue(monitorItem, out s))
				{
					v = s;
				}
			}
			// Any value whose string form does not parse as a float rejects the sensor.
			return v != null && float.TryParse(v.ToString(), out value);
		}

		private static float[,] ReadGrid(Placement obj, string prop)
		{
			string text = null;
			MonitorData md = obj.GetMonitorData();
			// Live monitor data wins over the stored property of the same name.
			if (md != null && md.RealTimeData.ContainsKey(prop))
			{
				text = md.RealTimeData[prop];
			}
			else if (obj.propertyDict.ContainsKey(prop))
			{
				text = obj.propertyDict[prop];
			}
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			JsonData rows = JsonMapper.ToObject(text);
			// Needs a JSON array of at least two rows whose first row has at least two values.
			if (!rows.IsArray || rows.Count < 2 || !rows[0].IsArray || rows[0].Count < 2)
			{
				return null;
			}
			// The first row sets the width; cells missing from shorter rows stay 0, and extra
			// cells in longer rows are dropped.
			float[,] grid = new float[rows.Count, rows[0].Count];
			for (int j = 0; j < rows.Count; j++)
			{
				for (int i = 0; i < rows[0].Count && i < rows[j].Count; i++)
				{
					// A non-numeric cell makes float.Parse throw.
					grid[j, i] = float.Parse(rows[j][i].ToString());
				}
			}
			return grid;
		}

		public override void Clear()
		{
			if (mFloorPlan != null)
			{
				mFloorPlan.heatmapObjList.Remove(this);
			}
		}

		public override BaseObject Clone(string cloneId, BaseObject parentObj)
		{
			HeatmapObj h = ObjectManager.Instance.CreateObject<HeatmapObj>(cloneId, parentObj);
			h.name = name;
			h.refObj = refObj;
			// The clone is built at the current world position rather than the stored pos, and
			// shares refObj and the sensors array.
			h.BuildParam(segX, segY, width, height, transform.position, minValue, maxValue);
			if (sensors != null)
			{
				h.SetupMonitor(sensors, monitorItem, sensorValuePath);
			}
			if (monitorProp != null)
			{
				h.SetupMonitorProp(monitorProp);
			}
			return h;
		}
	}
}

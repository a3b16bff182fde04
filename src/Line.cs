// Link line between two objects (CreateLinkLine): a coloured polyline along Path, kept in its floor's lineList.
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor
{
	/// <summary>
	/// A scene object drawn by a LineRenderer through the points of Path. When its parent changes
	/// it looks for the FloorPlan above it, moves its transform under that floor's lineRoot and
	/// adds itself to the floor's lineList, and Clear takes it out of that list again.
	/// </summary>
	public class Line : BaseObject
	{
		/// <summary>
		/// Snapshot of a line's id, parent id, a copy of its path, its colour and its shown flag,
		/// written to JSON with each point and the colour as strings.
		/// </summary>
		public class LineMemento : IMemento
		{
			private string _id;
			private string _parentId;
			private Vector3[] _path = new Vector3[0];
			private Color _color;
			private bool _shown = true;

			public LineMemento()
			{
			}

			public LineMemento(Line line)
			{
				_id = line.ID;
				_parentId = line.ParentObject.ID;
				// Cloned, so later edits to the line's array leave the snapshot unchanged.
				_path = (Vector3[])line.Path.Clone();
				_color = line.mColor;
				_shown = line.IsShown;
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
				return typeof(Line).Name;
			}

			public void SerializeToJson(JsonWriter jsonWriter)
			{
				jsonWriter.WritePropertyName("type");
				jsonWriter.Write(ObjectFactory.CLSID_LINE);
				jsonWriter.WritePropertyName("id");
				jsonWriter.Write(_id);
				jsonWriter.WritePropertyName("pID");
				jsonWriter.Write(_parentId);
				jsonWriter.WritePropertyName("color");
				jsonWriter.Write(StringConverter.ToString(_color));
				jsonWriter.WritePropertyName("shown");
				// Written as the string "True" or "False", which bool.Parse reads back when the
				// JSON is loaded.
				jsonWriter.Write(_shown.ToString());
				jsonWriter.WritePropertyName("path");
				jsonWriter.WriteArrayStart();
				for (int i = 0; i < _path.Length; i++)
				{
					jsonWriter.Write(StringConverter.ToString(_path[i]));
				}
				jsonWriter.WriteArrayEnd();
			}

			public void DeseriallizeFromJson(JsonData jsonData)
			{
				_id = jsonData["id"].ToString();
				_parentId = jsonData["pID"].ToString();
				_color = StringConverter.ParseColor(jsonData["color"].ToString());
				// JSON without a "shown" key keeps the default of true.
				if (jsonData.ContainsKey("shown"))
				{
					_shown = bool.Parse(jsonData["shown"].ToString());
				}
				JsonData path = jsonData["path"];
				_path = new Vector3[path.Count];
				for (int i = 0; i < path.Count; i++)
				{
					_path[i] = StringConverter.ParseVector3(path[i].ToString());
				}
			}

			public void Restore(Line line)
			{
				// The parent is looked up only when the line has none, so an existing parent is
				// kept even if it differs from _parentId.
				if (line.ParentObject == null)
				{
					line.ParentObject = ObjectManager.Instance.FindObject<BaseObject>(_parentId);
				}
				line.Path = (Vector3[])_path.Clone();
				line.SetColor(_color);
				// Colour reaches an existing renderer at once through SetColor, but the path and
				// the shown flag reach the LineRenderer only on the next Build.
				line.isShown = _shown;
			}
		}

		public static float Width = 0.05f;

		private Vector3[] mPath = new Vector3[0];
		private Color mColor = Color.green;
		private LineRenderer mLineRenderer;
		private FloorPlan mFloorPlan;

		public override string Cls
		{
			get {
				return "Line";
			}
		}

		public override int ClsID
		{
			get {
				return ObjectFactory.CLSID_LINE;
			}
		}

		public override string TagString
		{
			get {
				return "Line";
			}
		}

		public Vector3[] Path
		{
			get {
				return mPath;
			}
			set {
				// A null value becomes an empty array, so Build and the memento never see a null
				// path.
				mPath = value != null ? value : new Vector3[0];
			}
		}

		public override IMemento CreateMemento()
		{
			return new LineMemento(this);
		}

		public override void RestoreMemento(IMemento mem)
		{
			// The memento must be a LineMemento, since any other type gives null here.
			LineMemento lineMem = mem as LineMemento;
			lineMem.Restore(this);
		}

		protected override void NotifyParentChanged()
		{
			BaseObject p = parentObject;
			// Climbs the ancestors to the nearest FloorPlan, for example Line under Room under
			// FloorPlan gives that FloorPlan; with none, mFloorPlan becomes null and the transform
			// is not moved.
			while (p != null && !(p is FloorPlan))
			{
				p = p.ParentObject;
			}
			mFloorPlan = p as FloorPlan;
			if (mFloorPlan != null)
			{
				transform.parent = mFloorPlan.lineRoot;
				mFloorPlan.lineList.Add(this);
			}
		}

		public void SetColor(Color color)
		{
			mColor = color;
			if (mLineRenderer != null)
			{
				mLineRenderer.material.color = color;
			}
		}

		public Color GetColor()
		{
			return mColor;
		}

		public override void Build()
		{
			// The renderer is added once, on the first Build, with a Diffuse material, and
			// cachedRenderers is set to it at the same time.
			if (mLineRenderer == null)
			{
				mLineRenderer = gameObject.AddComponent<LineRenderer>();
				mLineRenderer.material = new Material(Shader.Find("Diffuse"));
				cachedRenderers = new Renderer[] { mLineRenderer };
			}
			mLineRenderer.SetWidth(Width, Width);
			// The vertex count follows the path length, so an empty path gives a renderer with no
			// points.
			mLineRenderer.SetVertexCount(mPath.Length);
			for (int i = 0; i < mPath.Length; i++)
			{
				mLineRenderer.SetPosition(i, mPath[i]);
			}
			mLineRenderer.material.color = mColor;
			mLineRenderer.enabled = isShown;
		}

		public override void Clear()
		{
			// Only unregisters the line from its floor; the renderer and GameObject are not
			// destroyed here.
			if (mFloorPlan != null)
			{
				mFloorPlan.lineList.Remove(this);
			}
		}

		public override BaseObject Clone(string cloneId, BaseObject parentObj)
		{
			Line line = ObjectManager.Instance.CreateObject<Line>(cloneId, parentObj);
			line.name = name;
			// The clone gets its own copy of the path; Build is not called here.
			line.Path = (Vector3[])mPath.Clone();
			line.mColor = mColor;
			return line;
		}
	}
}

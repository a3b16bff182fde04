// Video probe (camera) placement: a model plus its view frustum ("Frustum" with "Body" and "Plane") set by fov, length and pitch.
using UnityEngine;

namespace Dranonor
{
	public class VideoProbe : Placement {
		public override string Cls { get { return "VideoProbe"; } }
		public override int ClsID { get { return ObjectFactory.CLSID_VIDEOPROBE; } }

		/// <summary>
		/// Width-to-height ratio of the far plane. CreateViewFrustum multiplies the half-height by
		/// it. Because it is static, a change applies to every probe, but only when its frustum is
		/// next rebuilt.
		/// </summary>
		public static float Aspect = 4.0f / 3.0f;
		/// <summary>
		/// Starting value of bodyColor. With alpha 0.25, the side faces are more see-through than
		/// the far plane.
		/// </summary>
		public static Color DefaultBodyColor = new Color(0.0f, 1.0f, 0.0f, 0.25f);
		/// <summary>
		/// Starting value of planeColor, at alpha 0.5.
		/// </summary>
		public static Color DefaultPlaneColor = new Color(0.0f, 1.0f, 0.0f, 0.5f);

		// 视角(度)、视距(米)、俯仰角(度，向下为正)
		public float fieldOfView = 60.0f;
		/// <summary>
		/// Distance from the frustum apex to the far plane. It becomes the z of all four far
		/// corners.
		/// </summary>
		public float viewLength = 5.0f;
		/// <summary>
		/// Applied as the X rotation of frustumObj in CreateViewFrustum, so a change shows only
		/// after a rebuild.
		/// </summary>
		public float Pitch = 15.0f;

		/// <summary>
		/// Stores the requested visibility only. The frustum object is actually active only when
		/// this flag and isShown are both true.
		/// </summary>
		protected bool showFrustum = true;
		/// <summary>
		/// Kept so EffectChange can reapply the mode each time CreateViewFrustum rebuilds the
		/// parts.
		/// </summary>
		protected int effectID = 0;
		protected Color bodyColor = DefaultBodyColor;
		protected Color planeColor = DefaultPlaneColor;
		/// <summary>
		/// Parent of the Body and Plane children. It stays null until CreateViewFrustum runs, and
		/// Clear resets it to null.
		/// </summary>
		protected GameObject frustumObj = null;
		protected GameObject frustumBody = null;
		protected GameObject frustumPlane = null;

		/// <summary>
		/// Returns the stored flag, which can be true while the frustum is hidden because the probe
		/// itself is not shown.
		/// </summary>
		public bool IsShowFrustumBody()
		{
			return showFrustum;
		}

		/// <summary>
		/// The flag is stored even before the frustum exists. CreateViewFrustum applies it at its
		/// end.
		/// </summary>
		public void ShowFrustumBody(bool b)
		{
			showFrustum = b;
			if (frustumObj != null)
				frustumObj.SetActive(showFrustum && isShown);
		}

		/// <summary>
		/// Calls base.Show first, then reapplies the stored flag, so the frustum's active state is
		/// recomputed from showFrustum and isShown.
		/// </summary>
		public override void Show(bool bShow)
		{
			base.Show(bShow);
			ShowFrustumBody(showFrustum);
		}

		// 0: 锥体和远平面; 1: 只显示锥体; 2: 只显示远平面
		public void EffectChange(int id)
		{
			// The id is stored before the null check, so a mode chosen before the frustum exists
			// is applied once CreateViewFrustum calls this method.
			effectID = id;
			if (frustumObj == null)
				return;
			// Any id other than 1 or 2 (for example 5) leaves both parts active.
			frustumBody.SetActive(effectID != 2);
			frustumPlane.SetActive(effectID != 1);
		}

		public void EffectSetBodyColor(Color c)
		{
			// Stored for parts built later. If the body exists, its renderer's material is
			// recolored at once.
			bodyColor = c;
			if (frustumBody != null)
				frustumBody.GetComponent<Renderer>().material.color = c;
		}

		public void EffectSetPlaneColor(Color c)
		{
			planeColor = c;
			if (frustumPlane != null)
				frustumPlane.GetComponent<Renderer>().material.color = c;
		}

		/// <summary>
		/// CreateViewFrustum reads bodySize, so it runs after base.AfterSetup.
		/// </summary>
		protected override void AfterSetup()
		{
			base.AfterSetup();
			CreateViewFrustum();
		}

		// 按视角、视距、俯仰角重建视锥
		public void CreateViewFrustum()
		{
			// Only the first call creates the hierarchy. Later calls reuse the objects and replace
			// their meshes, so this method can be called again after fov, length or pitch change.
			if (frustumObj == null)
			{
				frustumObj = new GameObject("Frustum");
				frustumObj.transform.parent = transform;
				frustumBody = CreateFrustumPart("Body", bodyColor);
				frustumPlane = CreateFrustumPart("Plane", planeColor);
			}
			// Puts the apex at half the body height. The scale is reset so that mesh coordinates
			// are in frustumObj's local units.
			frustumObj.transform.localPosition = new Vector3(0, bodySize.y * 0.5f, 0);
			frustumObj.transform.localRotation = Quaternion.Euler(Pitch, 0, 0);
			frustumObj.transform.localScale = Vector3.one;

			// Half-height of the far plane. With the defaults: 5 × tan(30°) ≈ 2.887, and w ≈
			// 3.849, which gives a far plane of about 7.70 by 5.77.
			float h = viewLength * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float w = h * Aspect;
			// The corners run bottom-left, bottom-right, top-right, top-left. The triangle indices
			// below depend on this order.
			Vector3[] corners = new Vector3[] {
				new Vector3(-w, -h, viewLength), new Vector3(w, -h, viewLength),
				new Vector3(w, h, viewLength), new Vector3(-w, h, viewLength) };

			// Vertex 0 is the apex at frustumObj's origin, and vertices 1 to 4 are the far
			// corners.
			Vector3[] bodyVerts = new Vector3[] { Vector3.zero, corners[0], corners[1], corners[2], corners[3] };
			int[] bodyTris = new int[24];
			// Each of the 4 sides is written twice with opposite winding (4 × 2 × 3 = 24 indices),
			// so it renders from inside and outside. When i = 3, the % 4 makes b wrap to 1 and
			// close the loop.
			for (int i = 0; i < 4; i++)
			{
				int a = 1 + i, b = 1 + (i + 1) % 4;
				bodyTris[i * 6] = 0; bodyTris[i * 6 + 1] = a; bodyTris[i * 6 + 2] = b;
				bodyTris[i * 6 + 3] = 0; bodyTris[i * 6 + 4] = b; bodyTris[i * 6 + 5] = a;
			}
			SetFrustumMesh(frustumBody, bodyVerts, bodyTris);
			// The far quad is two triangles (0,1,2 and 0,2,3), repeated with reversed winding for
			// the back face.
			SetFrustumMesh(frustumPlane, corners, new int[] { 0, 1, 2, 0, 2, 3, 0, 2, 1, 0, 3, 2 });

			// Freshly created parts start active, so the stored mode and visibility are reapplied
			// after every rebuild.
			EffectChange(effectID);
			ShowFrustumBody(showFrustum);
		}

		/// <summary>
		/// frustumObj must already exist, since the part is parented to it. Each part gets its own
		/// Material, so the body and plane colors change independently.
		/// </summary>
		protected GameObject CreateFrustumPart(string partName, Color c)
		{
			GameObject part = new GameObject(partName);
			part.transform.parent = frustumObj.transform;
			part.transform.localPosition = Vector3.zero;
			part.transform.localRotation = Quaternion.identity;
			part.layer = Global.LayerMaskIgnoreRaycast;
			part.AddComponent<MeshFilter>();
			Material mat = new Material(Shader.Find("Transparent/Diffuse"));
			mat.color = c;
			part.AddComponent<MeshRenderer>().material = mat;
			return part;
		}

		/// <summary>
		/// Builds a new Mesh on every call. Normals are recalculated after the triangles are set
		/// because they are derived from them.
		/// </summary>
		protected static void SetFrustumMesh(GameObject part, Vector3[] vertices, int[] triangles)
		{
			Mesh mesh = new Mesh();
			mesh.name = part.name;
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			part.GetComponent<MeshFilter>().sharedMesh = mesh;
		}

		/// <summary>
		/// Destroys the whole frustum hierarchy and nulls frustumObj, so a later CreateViewFrustum
		/// builds it fresh.
		/// </summary>
		public override void Clear()
		{
			if (frustumObj != null)
			{
				GameObject.Destroy(frustumObj);
				frustumObj = null;
			}
			base.Clear();
		}

		public override IMemento CreateMemento()
		{
			return new VideoProbeMemento(this);
		}

		/// <summary>
		/// Expects a memento made by CreateMemento. The cast is done with as, and the result is
		/// used directly.
		/// </summary>
		public override void RestoreMemento(IMemento mem)
		{
			VideoProbeMemento vpm = mem as VideoProbeMemento;
			vpm.Restore(this);
		}

		/// <summary>
		/// Position, rotation and scale come from the live transform. propertyDict is copied into a
		/// new dictionary so the clone's edits stay separate.
		/// </summary>
		public override BaseObject Clone(string cloneId, BaseObject cloneParent)
		{
			VideoProbe p = manager.CreateObject<VideoProbe>(cloneId, cloneParent);
			p.name = name;
			p.bundleId = bundleId;
			p.pos = transform.localPosition;
			p.rot = transform.localRotation;
			p.scl = transform.localScale;
			p.bodySize = bodySize;
			p.color = color;
			p.customTexID = customTexID;
			p.propertyDict = new System.Collections.Generic.Dictionary<string, string>(propertyDict);
			CopyProbeParams(this, p);
			return p;
		}

		/// <summary>
		/// Sets fields only. The target's frustum reflects them once its CreateViewFrustum runs.
		/// </summary>
		protected static void CopyProbeParams(VideoProbe from, VideoProbe to)
		{
			to.fieldOfView = from.fieldOfView;
			to.viewLength = from.viewLength;
			to.Pitch = from.Pitch;
			to.showFrustum = from.showFrustum;
			to.effectID = from.effectID;
			to.bodyColor = from.bodyColor;
			to.planeColor = from.planeColor;
		}

		/// <summary>
		/// Floats and the bool are written as strings and the effect as a number. LoadProbeJson
		/// parses each through ToString, so both forms read back.
		/// </summary>
		protected void SaveProbeJson(LitJson.JsonWriter jsonWriter)
		{
			jsonWriter.WritePropertyName("fov"); jsonWriter.Write(fieldOfView.ToString());
			jsonWriter.WritePropertyName("viewLen"); jsonWriter.Write(viewLength.ToString());
			jsonWriter.WritePropertyName("pitch"); jsonWriter.Write(Pitch.ToString());
			jsonWriter.WritePropertyName("showFrustum"); jsonWriter.Write(showFrustum.ToString());
			jsonWriter.WritePropertyName("effect"); jsonWriter.Write(effectID);
			jsonWriter.WritePropertyName("bodyCol"); jsonWriter.Write(StringConverter.ToString(bodyColor));
			jsonWriter.WritePropertyName("planeCol"); jsonWriter.Write(StringConverter.ToString(planeColor));
		}

		/// <summary>
		/// Every key is optional. A missing key leaves the current value, so data without probe
		/// keys keeps the field defaults.
		/// </summary>
		protected void LoadProbeJson(LitJson.JsonData jsonData)
		{
			if (jsonData.ContainsKey("fov"))
				fieldOfView = float.Parse(jsonData["fov"].ToString());
			if (jsonData.ContainsKey("viewLen"))
				viewLength = float.Parse(jsonData["viewLen"].ToString());
			if (jsonData.ContainsKey("pitch"))
				Pitch = float.Parse(jsonData["pitch"].ToString());
			if (jsonData.ContainsKey("showFrustum"))
				showFrustum = bool.Parse(jsonData["showFrustum"].ToString());
			if (jsonData.ContainsKey("effect"))
				effectID = int.Parse(jsonData["effect"].ToString());
			if (jsonData.ContainsKey("bodyCol"))
				bodyColor = StringConverter.ParseColor(jsonData["bodyCol"].ToString());
			if (jsonData.ContainsKey("planeCol"))
				planeColor = StringConverter.ParseColor(jsonData["planeCol"].ToString());
		}

		/// <summary>
		/// The full and simplified save paths both append the same probe keys after the base data.
		/// </summary>
		public override void SaveJson(LitJson.JsonWriter jsonWriter)
		{
			base.SaveJson(jsonWriter);
			SaveProbeJson(jsonWriter);
		}

		public override void LoadJson(LitJson.JsonData jsonData)
		{
			base.LoadJson(jsonData);
			LoadProbeJson(jsonData);
		}

		public override void SaveJson_Simplify(LitJson.JsonWriter jsonWriter)
		{
			base.SaveJson_Simplify(jsonWriter);
			SaveProbeJson(jsonWriter);
		}

		public override void LoadJson_Simplify(LitJson.JsonData jsonData)
		{
			base.LoadJson_Simplify(jsonData);
			LoadProbeJson(jsonData);
		}

		// 视频探头的备忘录：装饰物体的数据加视锥参数
		public class VideoProbeMemento : PlacementMemento, IMemento
		{
			/// <summary>
			/// These match VideoProbe's field defaults, so a deserialized memento without these
			/// keys restores the defaults.
			/// </summary>
			protected float _fov = 60.0f, _viewLength = 5.0f, _pitch = 15.0f;
			protected bool _showFrustum = true;

			/// <summary>
			/// Leaves the defaults in place for DeseriallizeFromJson to fill.
			/// </summary>
			public VideoProbeMemento()
			{
			}

			public VideoProbeMemento(VideoProbe m) : base(m)
			{
				_fov = m.fieldOfView;
				_viewLength = m.viewLength;
				_pitch = m.Pitch;
				_showFrustum = m.showFrustum;
			}

			public new string MementoType()
			{
				return typeof(VideoProbe).Name;
			}

			public new void SerializeToJson(LitJson.JsonWriter jsonWriter)
			{
				// Writes the whole record itself without calling the base serializer. "type" is
				// the probe class id.
				jsonWriter.WritePropertyName("type"); jsonWriter.Write(ObjectFactory.CLSID_VIDEOPROBE);
				jsonWriter.WritePropertyName("id"); jsonWriter.Write(_id);
				jsonWriter.WritePropertyName("pID"); jsonWriter.Write(_parentId);
				jsonWriter.WritePropertyName("bID"); jsonWriter.Write(_bundleId);
				jsonWriter.WritePropertyName("name"); jsonWriter.Write(_name);
				jsonWriter.WritePropertyName("pos"); jsonWriter.Write(StringConverter.ToString(_pos));
				jsonWriter.WritePropertyName("rot"); jsonWriter.Write(StringConverter.ToString(_rot));
				jsonWriter.WritePropertyName("scl"); jsonWriter.Write(StringConverter.ToString(_scl));
				jsonWriter.WritePropertyName("col"); jsonWriter.Write(StringConverter.ToString(_clr));
				jsonWriter.WritePropertyName("fov"); jsonWriter.Write(_fov.ToString());
				jsonWriter.WritePropertyName("viewLen"); jsonWriter.Write(_viewLength.ToString());
				jsonWriter.WritePropertyName("pitch"); jsonWriter.Write(_pitch.ToString());
				jsonWriter.WritePropertyName("showFrustum"); jsonWriter.Write(_showFrustum.ToString());
			}

			public new void DeseriallizeFromJson(LitJson.JsonData jsonData)
			{
				base.DeseriallizeFromJson(jsonData);
				// Falls back to DefaultColor when "col" is absent.
				_clr = jsonData.ContainsKey("col") ? StringConverter.ParseColor(jsonData["col"].ToString()) : DefaultColor;
				if (jsonData.ContainsKey("fov"))
					_fov = float.Parse(jsonData["fov"].ToString());
				if (jsonData.ContainsKey("viewLen"))
					_viewLength = float.Parse(jsonData["viewLen"].ToString());
				if (jsonData.ContainsKey("pitch"))
					_pitch = float.Parse(jsonData["pitch"].ToString());
				if (jsonData.ContainsKey("showFrustum"))
					_showFrustum = bool.Parse(jsonData["showFrustum"].ToString());
			}

			/// <summary>
			/// Restores the placement data, then the four probe values. The frustum is not rebuilt
			/// here.
			/// </summary>
			public void Restore(VideoProbe vp)
			{
				base.Restore(vp);
				vp.fieldOfView = _fov;
				vp.viewLength = _viewLength;
				vp.Pitch = _pitch;
				vp.showFrustum = _showFrustum;
			}
		}
	}
}

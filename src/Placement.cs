/*
 * Represents a scene object that shows a model from an asset bundle and keeps its pose, color,
 * custom texture, description, scene id and monitor data. Build looks up bundleObj by bundleId. If
 * the bundle is ready it instantiates the prefab at once; otherwise it shows a placeholder cube
 * and waits for BundleCallback to swap in the prefab. Both setup paths end in AfterSetup, which
 * reapplies layer, visibility, color, texture and selection that were set before the model
 * existed. The pos, rot and scl fields are only a pending pose that Build applies; after Build the
 * save, clone and memento code read the transform instead. State is saved in a full JSON form and
 * a simplified form with short keys and a bundle index, and Clear undoes Build.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
	public class Placement : BaseObject {
		public static string DefaultName = "物体";
		/// <summary>
		/// A color equal to this counts as "no color set": AfterSetup skips SetColor for it and
		/// both save methods leave the color key out.
		/// </summary>
		public static Color DefaultColor = Color.white;
		public override string Cls { get { return "Placement"; } }
		public override int ClsID	{ get { return ObjectFactory.CLSID_PLACEMENT; } }
		public override string TagString { get { return "Placement"; } }

		/// <summary>
		/// Key used by Build to find the BundleObj in BundleLibrary; the simplified JSON stores it
		/// as an index through SceneLoader instead.
		/// </summary>
		protected string bundleId = null;
		public string BundleId { get { return bundleId; } set { bundleId = value; } }
		
		protected BundleObj bundleObj = null;
		public BundleObj BundleObj { get { return bundleObj; } set { bundleObj = value; } }
		
		//主物体。Prefab中有Body时以Body为主物体，否则以整个Prefab为主物体
		protected GameObject bodyObj = null;
		public GameObject Body { get { return bodyObj; } }

		/// <summary>
		/// Unscaled bounds size measured at setup, each axis clamped to [1e-6, 999999] so the
		/// BodySize setter never divides by zero once setup has run.
		/// </summary>
		protected Vector3 bodySize;

		/// <summary>
		/// Pending local pose that Build copies onto the transform; moving the transform later does
		/// not update these fields.
		/// </summary>
		protected Vector3 pos = Vector3.zero;
		protected Quaternion rot = Quaternion.identity;
		protected Vector3 scl = Vector3.one;

		/// <summary>
		/// realObject is the prefab instance, dumpObject the placeholder cube, and dumpMaterial the
		/// cube's material whose alpha follows load progress.
		/// </summary>
		protected GameObject realObject = null;
		protected GameObject dumpObject = null;
		protected Material dumpMaterial = null;
		/// <summary>
		/// Set when Build subscribes BundleCallback, so Clear unsubscribes only in that case.
		/// </summary>
		protected bool regBundleCallback = false;

		protected Color color = DefaultColor;

		/// <summary>
		/// Empty means the bundle's own material is in use; otherwise this is the id of the applied
		/// custom texture, reapplied by AfterSetup.
		/// </summary>
		protected string customTexID = string.Empty;
		protected BundleObj customTexObj = null;
		/// <summary>
		/// operatingCustomTexture holds the requested texID while a download is pending, and
		/// operatingCustomTextureUrl holds that download's customTexObj.id.
		/// </summary>
		private string operatingCustomTexture = null;
		/// <summary>
		/// Ids of pending downloads whose completion must be ignored; each is removed once its
		/// Complete event arrives.
		/// </summary>
		private List<string> cancelCustomTextures = new List<string>();
		private string operatingCustomTextureUrl = null;

        // 监控相关
        private MonitorData monitorData = null;

        // 描述
        private string description = null;

		// 场景编号
		private string sceneID = null;

		/// <summary>
		/// Reading this creates monitor data as a side effect, which then makes both save methods
		/// write it; use GetMonitorData to check without creating.
		/// </summary>
		public MonitorData MonitorDatas
        {
            get
            {
                return GetOrCreateMonitorData();
            }
        }

        public MonitorData GetMonitorData()
        {
            return monitorData;
        }

        /// <summary>
        /// Creates the data lazily, registered with MonitorManager under this object's ID and owned
        /// by it; Clear hands it back to MonitorManager.
        /// </summary>
        public MonitorData GetOrCreateMonitorData()
        {
            if ( monitorData == null )
            {
                monitorData = MonitorManager.Instance.CreateData( this.ID );
                monitorData.SetOwner( this );
            }
            return monitorData;
        }

        public string Description
        {
            get {
                return description;
            }
            set {
                description = value;
            }
        }

		public string SceneID
		{
			get
			{
				return sceneID;
			}
			set
			{
				sceneID = value;
			}
		}

		// 物体的实际大小
		public Vector3 BodySize
		{
			// Scales the unscaled size per axis, e.g. bodySize (2,1,0.5) with localScale (2,2,2)
			// gives (4,2,1).
			get {
				Vector3 sca = transform.localScale;
				return new Vector3(bodySize.x * sca.x, bodySize.y * sca.y, bodySize.z * sca.z);
			}
			set {
				// Inverse of the getter: target (4,2,1) with bodySize (2,1,0.5) sets localScale to
				// (2,2,2).
				transform.localScale = new Vector3( value.x / bodySize.x, value.y / bodySize.y, value.z / bodySize.z );
			}
		}

		public float AboveFloor {
			get {
				// Height relative to the parent, since it uses the local position.
				return transform.localPosition.y;
			}
			set {
				Vector3 tmp = transform.localPosition;
				tmp.y = value;
				transform.localPosition = tmp;
			}
		}

		public float RotYAngle {
			get {
				// World-space yaw from eulerAngles, so the value is in the 0 to 360 range.
				return transform.rotation.eulerAngles.y;
			}
			set {
				// Keeps the current world x and z Euler angles and replaces only y.
				Vector3 tmpAngle = transform.rotation.eulerAngles;
				tmpAngle.y = value;
				transform.rotation = Quaternion.Euler(tmpAngle);
			}
		}

		/// <summary>
		/// Before setup has cached renderers the call returns without storing clr; AfterSetup later
		/// passes the stored color back in.
		/// </summary>
		public void SetColor(Color clr) 
		{
			if (cachedRenderers == null) {
				return;
			}
			this.color = clr;
			for (int i = 0; i < cachedRenderers.Length; i++) {
				// Only renderers named "element" are tinted, through their per-renderer material
				// instance.
				if (cachedRenderers [i].name.Equals ("element")) {
					cachedRenderers [i].material.color = clr;
				}
			}

            // 带自定义物体模型颜色修改扩展 
            if ( bundleObj.title.IndexOf( "自定义" ) != -1 )
            {
                // Renderer.materials returns a copy of the array, so the edited array is assigned
                // back for _PureColor on the first material to take effect.
                for (int i = 0; i < cachedRenderers.Length; i++)
                {
                    Material[] tmpMaterials = cachedRenderers[i].materials;
                    tmpMaterials[0].SetColor("_PureColor", clr);
                    cachedRenderers[i].materials = tmpMaterials;
                }
            }
		}

		public Color GetColor(){
			return color;
		}

		public string GetCustomTextureID() {
			return customTexID;
		}

		public string GetDownloadingCustomTexture() {
			return operatingCustomTexture;
		}

		/// <summary>
		/// Marks the pending download so its Complete handler skips it, and clears the pending
		/// state; the renderer keeps its current material.
		/// </summary>
		public void cancelCustomTextureOp() {
			cancelCustomTextures.Add (operatingCustomTextureUrl);
			operatingCustomTexture = null;
			operatingCustomTextureUrl = null;
		}

		public void SetCustomTexture(string texID) {
            SetCustomTexture(texID, null);
		}

		// 自定义贴图
		public void SetCustomTexture(string texID, System.Action action) {
			// The branches act on the return code: 0 applies customTexObj's material at once, 1
			// clears the id and restores the bundle's material, 2 waits for a download, and -1
			// only runs the action.
			int ret = BundleLibrary.Instance.DownloadCustomTexture(texID, out customTexObj);
			if (ret == 0) {
				customTexID = customTexObj.id;
				if (cachedRenderers != null && cachedRenderers.Length > 0) {
					// Only the first cached renderer receives the custom texture material.
					cachedRenderers [0].sharedMaterial = customTexObj.material;
				}
                if (action != null)
                {
                    action();                        
                }
			} else if (ret == 1) {
				customTexID = string.Empty;
				if (cachedRenderers != null && cachedRenderers.Length > 0) {
					cachedRenderers [0].sharedMaterial = GetBundleObj ().material;
                    
				}
                if (action != null)
                {
                    action();                        
                }
			} else if (ret == 2) {
				customTexID = customTexObj.id;
				operatingCustomTexture = texID;
				operatingCustomTextureUrl = customTexID;
				// A local copy lets the closure check this request's id, not whatever
				// operatingCustomTextureUrl holds when the event fires.
				string curOperatingCustomTextureUrl = customTexID;

				// The handler acts only on Complete: a cancelled id is removed once and skipped;
				// otherwise the material is applied, the action runs and the pending state clears.
				customTexObj.TextureChangeEvent += (delegate(BundleState state, float prog, string msg) {
					if (state == BundleState.Complete) {
						if (cancelCustomTextures.Contains (curOperatingCustomTextureUrl)) {
							cancelCustomTextures.Remove (curOperatingCustomTextureUrl);
							return;
						}
						if (cachedRenderers != null && cachedRenderers.Length > 0) {
							cachedRenderers [0].sharedMaterial = customTexObj.material;
						}
                        if (action != null)
                        {
                            action();                        
                        }
						operatingCustomTexture = null;
						operatingCustomTextureUrl = null;
					}
				});
			} else if (ret == -1) {
                // The action still runs here, so callers get their callback on every return code.
                if (action != null)
                {
                    action();                        
                }
			}
		}

		public BundleObj GetBundleObj() {
			return bundleObj;
		}

		
		public override IMemento CreateMemento()
		{
			return new PlacementMemento(this);
		}
		
		public override void RestoreMemento(IMemento mem)
		{
			// The memento writes only fields; the transform changes at the next Build.
			PlacementMemento psm = mem as PlacementMemento;
			psm.Restore(this);
		}
		
		protected override void BeforeParentChanged()
		{
			// Removes this object from the old parent's placementList; other parent types keep no
			// list here.
			if(parentObject == null)
				return;
			if (parentObject.ClsID == ObjectFactory.CLSID_FLOORPLAN)
			{
				FloorPlan floorPlan = parentObject as FloorPlan;
				floorPlan.placementList.Remove(this);
			}
			else if (parentObject.ClsID == ObjectFactory.CLSID_PLACEMENTGROUP)
			{
				PlacementGroup parentPlacementGroup = parentObject as PlacementGroup;
				parentPlacementGroup.placementList.Remove(this);
			}
		}
		
		protected override void NotifyParentChanged()
		{
			// Parents the transform under the floor plan's placementRoot or the group's own
			// transform, and adds this object to that parent's list.
			if(parentObject.ClsID == ObjectFactory.CLSID_FLOORPLAN)
			{
				FloorPlan floorPlan = parentObject as FloorPlan;
				transform.parent = floorPlan.placementRoot;
				floorPlan.placementList.Add(this);
			}
			else if(parentObject.ClsID == ObjectFactory.CLSID_PLACEMENTGROUP)
			{
				PlacementGroup parentPlacementGroup = parentObject as PlacementGroup;
				transform.parent = parentPlacementGroup.transform;
				parentPlacementGroup.placementList.Add(this);
			}
		}

		public override void SetPickEnabled(bool bEnable)
		{
			if(isPickEnabled == bEnable)
				return;
			// Only the root of the prefab instance changes layer; the state is stored even without
			// a model so AfterSetup can apply it later.
			if(realObject)			
				realObject.layer = bEnable ? Global.LayerMaskDefault : Global.LayerMaskIgnoreRaycast;
			isPickEnabled = bEnable;
		}

		public void SetScale(Vector3 s) {
			transform.localScale = s;
		}
		
		public override void OnSelect()
		{
			if(realObject)
			{				
				// The selection modifier is chosen by the parent's tag; groups use their own
				// modifier.
				if(ParentObject.CompareTag("PlacementGroup"))
				{
					DefaultModifier.SelectGroupModifier.AddObject(this);
				}
				else
				{
					DefaultModifier.SelectModifier.AddObject(this);
				}
			}
			// Set even without a model, so AfterSetup calls OnSelect again once the prefab arrives
			// and adds it to the modifier then.
			selected = true;
			if(!BaseApp.Instance.IsEditing)
			{
				// Outside editing mode, selecting asks WebManager for this object's data info.
				if(WebManager.Instance) WebManager.Instance.GetDataInfo(this);
			}
		}
		
		public override void OnDeselect()
		{
			base.OnDeselect();
			if(!BaseApp.Instance.IsEditing)
			{
				// Outside editing mode the info panel opened by selection is hidden.
				if(DataInfoPanel.Instance) DataInfoPanel.Instance.Show(false);
			}

			if(realObject)
			{		
				if(ParentObject.CompareTag("PlacementGroup"))
				{
					DefaultModifier.SelectGroupModifier.RemoveObject(this);
				}
				else
				{
					DefaultModifier.SelectModifier.RemoveObject(this);
				}
			}
		}

		public void BuildParam(string _name, string _bundleId)
		{
			BuildParam(_name, _bundleId, Vector3.zero, Quaternion.identity, Vector3.one);
		}

		public void BuildParam(string _name, string _bundleId, Vector3 p, Quaternion r)
		{
			// This overload always resets scale to one; the two-argument form uses the identity
			// pose.
			name = _name; bundleId = _bundleId; pos = p; rot = r; scl = Vector3.one;
			Build( );
		}

		public void BuildParam(string _name, string _bundleId, Vector3 p, Quaternion r, Vector3 s)
		{
			name = _name; bundleId = _bundleId; pos = p; rot = r; scl = s;
			Build( );
		}
		
		public override void Build()
		{
			// A second Build is a no-op until Clear resets inited.
			if(inited)
				return;
			if (bundleObj == null) 
			{
				BundleObj bdobj = BundleLibrary.Instance.FindOrCreateBundleObj(bundleId, BundleContentType.Prefab);
				if (bdobj == null) 
				{
					// With no bundle found, a gray 1x1x1 placeholder is shown and inited stays
					// false, so a later Build tries again.
					Debug.LogWarning(bundleId + " not found in BundleLibrary!");
					SetupDumpObject();
					inited = false;
					return;
				}
				bundleObj = bdobj;
			}
			if(!bundleObj.ready)
			{
			    // Requests the bundle only if no request is out yet, but always subscribes, so the
			    // callback replaces the placeholder when loading completes.
			    if(!bundleObj.request)
			    {
				    BundleLibrary.Instance.AddBundleRequest(bundleId);
			    }
				bundleObj.CallbackEvent += BundleCallback;
				regBundleCallback = true;
				SetupDumpObject();
			}
			else
			{
				if(dumpObject) 
				{
					// The bundle is ready, so any placeholder from an earlier attempt is removed
					// before the prefab is instantiated.
					GameObject.Destroy(dumpObject);
					dumpObject = null;
				}
				if(bundleObj.contentType == BundleContentType.Prefab) //prefab
				{				
					SetupPrefabObject();
				}
			}

			// 设置transform
			transform.localPosition = pos;
			// The pose is applied after setup; the model sits at identity under this transform, so
			// it follows this pose.
			transform.localRotation = rot;
			transform.localScale = scl;

			inited = true;
		}
		
		public override void Clear()
		{
			if(!inited)
				return;

			// Leaves the parent's placementList and detaches the transform before the child
			// objects are destroyed.
			BeforeParentChanged();
			transform.parent = null;

			if(dumpObject)
			{
				GameObject.Destroy(dumpObject);
				dumpObject = null;
			}
			if(realObject)
			{
				GameObject.Destroy(realObject);
				realObject = null;
			}
			if(regBundleCallback)
				bundleObj.CallbackEvent -= BundleCallback;

            if (monitorData != null)
            {
                MonitorManager.Instance.DestroyData(monitorData);
                monitorData = null;
            }
			inited = false;
		}

		protected virtual void BundleCallback(BundleState state, float prog, string msg)
		{
			if(state == BundleState.Progress)
			{
				Color clr = bundleObj.color;
				// Alpha rises from 0.15 to 0.9 with progress, e.g. prog 0.5 gives 0.525, so the
				// placeholder fades in while loading.
				clr.a = 0.15f + prog * 0.75f;
				
				dumpMaterial.color = clr;
			}
			if(state == BundleState.Complete)
			{
				if(dumpObject) 
				{
					GameObject.Destroy(dumpObject);
					dumpObject = null;
				}
				if(bundleObj.contentType == BundleContentType.Prefab) //prefab
				{				
					SetupPrefabObject();
				}
			}
			if(state == BundleState.Error)
			{
				Color clr = Color.red;
				// On error the placeholder turns red and uses the same alpha formula.
				clr.a = 0.15f + prog * 0.75f;
				
				dumpMaterial.color = clr;
			}
		}

		// 安装虚拟物体占位
		protected void SetupDumpObject()
		{
			// Unity's cube primitive is centered on its origin, so it is raised by half its height
			// below.
			dumpObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
			dumpObject.name = "DumpObject";
						
			Vector3 pos = gameObject.transform.position;
			Vector3 siz = Vector3.one;
			Color clr = Color.gray;
			if(bundleObj != null)
			{ 
				siz = bundleObj.size;
				clr = bundleObj.color;
			}
			// E.g. a size y of 2 puts the cube's center 1 above the object's origin, so its bottom
			// rests on the origin.
			pos.y += siz.y * 0.5f;
			dumpObject.transform.position = pos;
			dumpObject.transform.parent = gameObject.transform;
			dumpObject.transform.localScale = siz;
            // A transparent shader lets the progress alpha set by BundleCallback show.
            dumpMaterial = new Material(Shader.Find("Transparent/Diffuse"));
			dumpMaterial.color = clr;
			dumpObject.GetComponent<Renderer>().material = dumpMaterial;
			
			bodySize = ObjectUtil.CalculateColliderBounds (transform).size;
			// Clamping keeps every axis positive so the BodySize setter can divide by it.
			bodySize.x = Mathf.Clamp(bodySize.x, 1e-6f, 999999.0f);
			bodySize.y = Mathf.Clamp(bodySize.y, 1e-6f, 999999.0f);
			bodySize.z = Mathf.Clamp(bodySize.z, 1e-6f, 999999.0f);
			AfterSetup();
		}
		
		// 安装Prefab物体
		public void SetupPrefabObject()
		{
			// The instance is activated and reset to identity under this object, so its pose comes
			// from this transform.
			realObject = GameObject.Instantiate(bundleObj.prefab);
            
			if(!realObject.activeSelf)   // 默认隐藏
				realObject.SetActive(true);
			realObject.name = "RealObject";
			Transform transaction = realObject.transform;
			transaction.parent = gameObject.transform;
			transaction.localPosition = Vector3.zero;
			transaction.localRotation = Quaternion.identity;
			transaction.localScale = Vector3.one;
			// A direct child named Body becomes the main object; otherwise the whole instance is.
			Transform constbodyTrans = realObject.transform.FindChild("Body"); // Prefab预制物体中收录了Body属性
			if(constbodyTrans != null)
			{
				bodyObj = constbodyTrans.gameObject;
			}
			else
			{
				bodyObj = realObject;
			}
			
			bodySize = ObjectUtil.CalculateColliderBounds (realObject.transform).size;
			bodySize.x = Mathf.Clamp(bodySize.x, 1e-6f, 999999.0f);
			bodySize.y = Mathf.Clamp(bodySize.y, 1e-6f, 999999.0f);
			bodySize.z = Mathf.Clamp(bodySize.z, 1e-6f, 999999.0f);
			AfterSetup();
		}

		public Vector3 GetCenter()
		{
			// Raises the world position by half the scaled height, e.g. y 0 with BodySize y 4
			// gives 2; this assumes the origin is at the model's bottom, as with the placeholder.
			Vector3 tmpSize = BodySize;
			Vector3 tmpCenter = transform.position;
			tmpCenter.y += tmpSize.y / 2;
			return tmpCenter;
		}

		//完成安装物体的后续操作
		protected virtual void AfterSetup()
		{
			// Shared finish for both setup paths; with only a placeholder, realObject is null and
			// the renderer cache is left as it was.
			if(realObject) 
				realObject.layer = isPickEnabled ? Global.LayerMaskDefault : Global.LayerMaskIgnoreRaycast;

			if(realObject) 
			{				 
				// Renderers are cached first because SetColor returns early without them; passing
				// true includes inactive children.
				cachedRenderers = realObject.GetComponentsInChildren<Renderer>(true);
				if(cachedRenderers != null)
				{
					foreach(Renderer r in cachedRenderers) {
						r.enabled = isShown;
					}
				}
			}

			if(color != DefaultColor)
			{
				SetColor(color);
			}

			// Reapplies a texture id set before the model existed, e.g. by LoadJson or Clone.
			if(!string.IsNullOrEmpty(customTexID))
			{
				SetCustomTexture(customTexID);
			}

			if(selected) 
			{
				OnSelect();
			}
		}
		
		public override BaseObject Clone(string cloneId)
		{
			return Clone(cloneId, parentObject);
		}
		
		public override BaseObject Clone(string cloneId, BaseObject cloneParent)
		{
			// The clone is created under the given parent but not built; the caller must run
			// Build, which then applies the copied pose and bundle.
			Placement p = manager.CreateObject<Placement>(cloneId, cloneParent);
			
			p.name = name;
			
			p.bundleId = bundleId;
			
			// The pose is read from the live transform, so the clone gets the current pose, not
			// the pending fields; description, scene id and monitor data are not copied.
			p.pos = transform.localPosition;
			p.rot = transform.localRotation;
			p.scl = transform.localScale;

			p.bodySize = bodySize;

			p.color = color;
			p.customTexID = customTexID;
			p.propertyDict = new Dictionary<string, string>(propertyDict);
						
			return p;
		}
		
		public override void SaveJson(LitJson.JsonWriter jsonWriter)
		{
			base.SaveJson(jsonWriter);
		
			jsonWriter.WritePropertyName ("name");
			jsonWriter.Write (name);

			if (!string.IsNullOrEmpty (description)) {
				jsonWriter.WritePropertyName ("description");
				jsonWriter.Write (this.description);
			}
			
			// 位移
			jsonWriter.WritePropertyName("pos"); 
			jsonWriter.Write(StringConverter.ToString(transform.localPosition));

			// 旋转
			if(!transform.rotation.Equals(Quaternion.identity))
			{
				jsonWriter.WritePropertyName("rot"); 
				jsonWriter.Write(StringConverter.ToString(transform.localRotation));
			}
			// 缩放
			if(transform.localScale != Vector3.one)
			{
				jsonWriter.WritePropertyName("scl"); 
				jsonWriter.Write(StringConverter.ToString(transform.localScale));
			}

			// 引用资源和颜色
			jsonWriter.WritePropertyName("bundleId");
			jsonWriter.Write(bundleId);

			if(color != DefaultColor)
			{
				jsonWriter.WritePropertyName ("color");
				jsonWriter.Write (StringConverter.ToString(color, "G"));
			}
			if(!string.IsNullOrEmpty(customTexID))
			{
				jsonWriter.WritePropertyName ("customTex");
				jsonWriter.Write(customTexID);
			}

			// Written only if monitor data has been created, under the "monitorData" key.
			if( this.monitorData != null ){
				jsonWriter.WritePropertyName ("monitorData");
				jsonWriter.WriteObjectStart();
                this.monitorData.SaveJson( jsonWriter );
				jsonWriter.WriteObjectEnd();
			}

			if (!string.IsNullOrEmpty (this.sceneID)) {
				jsonWriter.WritePropertyName ("sceneId");
				jsonWriter.Write (this.sceneID);
			}
		}
		
		public override void LoadJson(LitJson.JsonData jsonData)
		{
			// Loading fills only the pending fields; Build must run afterwards to apply them to
			// the transform and model.
			base.LoadJson(jsonData);
			if( jsonData.Inst_Object.ContainsKey( "name" ) ){
				name = jsonData["name"].ToString();
			}

			// Objects with a user id are also registered with UserObjectManager.
			if (!string.IsNullOrEmpty(userID))	// user 模型单独放在这个字典
				UserObjectManager.Instance.AddObject(this);

			if (jsonData.Inst_Object.ContainsKey ("description")) {
				description = jsonData ["description"].ToString ();
			}

			// 位置
			pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
			
			// 天空盒和地面中的建筑物体无需保存旋转数据
			if(jsonData.Inst_Object.ContainsKey("rot"))
				rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
			// 天空盒和地面中的建筑物体无需保存缩放数据
			if(jsonData.Inst_Object.ContainsKey("scl"))
				scl = StringConverter.ParseVector3(jsonData["scl"].ToString());

			// 引用资源和颜色
            bundleId = jsonData["bundleId"].ToString();

			// color, customTexID and sceneID are reset first, so a missing key means the default,
			// not a leftover value.
			color = DefaultColor;
			if(jsonData.Inst_Object.ContainsKey("color"))
				color = StringConverter.ParseColor(jsonData["color"].ToString());
			
			customTexID = string.Empty;
			if(jsonData.Inst_Object.ContainsKey("customTex"))
				customTexID = jsonData["customTex"].ToString();

			// 监控相关
			if( jsonData.Inst_Object.ContainsKey( "monitor" ) )
			{
			}

			// 场景编号
			sceneID = string.Empty;
			if(jsonData.Inst_Object.ContainsKey("sceneId"))
				sceneID = jsonData["sceneId"].ToString();
		}
		
		/// <summary>
		/// Same content as SaveJson with shorter keys, and the bundle stored as an index from
		/// SceneLoader's used-bundle table.
		/// </summary>
		public override void SaveJson_Simplify(LitJson.JsonWriter jsonWriter )
		{
			base.SaveJson_Simplify(jsonWriter);

			// 描述
			if (!string.IsNullOrEmpty (description)) {
				jsonWriter.WritePropertyName ("des");
				jsonWriter.Write(this.description);
			}

			// 位置
			jsonWriter.WritePropertyName("pos");
			jsonWriter.Write(StringConverter.ToString(transform.localPosition));

			jsonWriter.WritePropertyName("name");
			jsonWriter.Write(name);

			// 旋转
			if(!transform.rotation.Equals(Quaternion.identity))
			{
				jsonWriter.WritePropertyName("rot");
				jsonWriter.Write(StringConverter.ToString(transform.localRotation));
			}

			// 缩放
			if(transform.localScale != Vector3.one)
			{
				jsonWriter.WritePropertyName("scl");
				jsonWriter.Write(StringConverter.ToString(transform.localScale));
			}

			// 资源Id
			jsonWriter.WritePropertyName("bIdx");
			// LoadJson_Simplify maps this index back through the same SceneLoader table, so a
			// round trip needs that table unchanged.
			jsonWriter.Write(SceneLoader.Instance.GetUsedIndexByBundleId(this.bundleId));

			// 颜色
			if(color != DefaultColor)
			{
				jsonWriter.WritePropertyName ("col"); 
				jsonWriter.Write (StringConverter.ToString(color, "G"));
			}

			// 自定义贴图
			if(!string.IsNullOrEmpty(customTexID))
			{
				jsonWriter.WritePropertyName("cusTex");
				jsonWriter.Write(customTexID);
			}

			if( this.monitorData != null ){
				jsonWriter.WritePropertyName ("monitor");
				jsonWriter.WriteObjectStart();
                this.monitorData.SaveJson( jsonWriter );
				jsonWriter.WriteObjectEnd();
			}


			// 场景编号
			if (!string.IsNullOrEmpty (this.sceneID)) {
				jsonWriter.WritePropertyName ("scId");
				jsonWriter.Write (this.sceneID);
			}
		}
		
		public override void LoadJson_Simplify(LitJson.JsonData jsonData)
		{
			base.LoadJson_Simplify(jsonData);
			
			if (!string.IsNullOrEmpty(userID))	// user 模型单独放在这个字典
				UserObjectManager.Instance.AddObject(this);

			if (jsonData.Inst_Object.ContainsKey ("des")) {
				description = jsonData ["des"].ToString ();
			}

			if( jsonData.Inst_Object.ContainsKey( "name" ) ){
				name = jsonData["name"].ToString();
			}

			// 位置
			pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
			
			// 天空盒和地面中的建筑物体无需保存旋转数据
			if(jsonData.Inst_Object.ContainsKey("rot"))
				rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());

			// 天空盒和地面中的建筑物体无需保存缩放数据
			if(jsonData.Inst_Object.ContainsKey("scl"))
				scl = StringConverter.ParseVector3(jsonData["scl"].ToString());

			// 引用资源和颜色
			bundleId = SceneLoader.Instance.GetBundleIdByUsedIndex(int.Parse(jsonData["bIdx"].ToString()));

			color = DefaultColor;
			if(jsonData.Inst_Object.ContainsKey("col"))
				color = StringConverter.ParseColor(jsonData["col"].ToString());

			customTexID = string.Empty;
			if(jsonData.Inst_Object.ContainsKey("cusTex"))
				customTexID = jsonData["cusTex"].ToString();

			// 监控相关
			if( jsonData.Inst_Object.ContainsKey( "monitor" ) )
			{
				// Loading monitor data creates it, so it is written again on the next save.
				GetOrCreateMonitorData().LoadJson(jsonData["monitor"]);
			}

			// 场景编号
			sceneID = string.Empty;
			if(jsonData.Inst_Object.ContainsKey("scId"))
				sceneID = jsonData["scId"].ToString();
		}


		// 装饰物体的备忘录模式类
		public class PlacementMemento : IMemento
		{
			/// <summary>
			/// Snapshot of id, parent id, name, bundle, local pose and color; custom texture,
			/// description and scene id are not kept.
			/// </summary>
			protected string _id;
			protected string _parentId;
			
			protected string _name;
			protected string _bundleId;
			protected Vector3 _pos, _scl;
			protected Quaternion _rot;
			protected Color _clr;

			public PlacementMemento()
			{
				
			}
			
			public PlacementMemento(Placement m)
			{
				_id = m.ID;
				// Reads ParentObject.ID, so the placement needs a parent when the snapshot is
				// taken.
				_parentId = m.ParentObject.ID;
				_name = m.name;
				_bundleId = m.bundleId;
				_clr = m.color;
				_pos = m.transform.localPosition;
				_scl = m.transform.localScale;
				_rot = m.transform.localRotation;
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
				return typeof(Placement).Name;
			}
			
			public void SerializeToJson(LitJson.JsonWriter jsonWriter)
			{
				// Writes every field unconditionally, unlike SaveJson, which leaves default values
				// out.
				jsonWriter.WritePropertyName("type"); jsonWriter.Write(ObjectFactory.CLSID_PLACEMENT);
				jsonWriter.WritePropertyName("id"); jsonWriter.Write(_id);
				jsonWriter.WritePropertyName("pID"); jsonWriter.Write(_parentId);
				
				jsonWriter.WritePropertyName("bID"); jsonWriter.Write(_bundleId);
				jsonWriter.WritePropertyName("name"); jsonWriter.Write(_name);
				jsonWriter.WritePropertyName("pos"); jsonWriter.Write(StringConverter.ToString(_pos));
				jsonWriter.WritePropertyName("rot"); jsonWriter.Write(StringConverter.ToString(_rot));
				jsonWriter.WritePropertyName("scl"); jsonWriter.Write(StringConverter.ToString(_scl));
				jsonWriter.WritePropertyName("col"); jsonWriter.Write(StringConverter.ToString(_clr));
			}
			
			public void DeseriallizeFromJson(LitJson.JsonData jsonData)
			{
				_id = jsonData["id"].ToString(); _parentId = jsonData["pID"].ToString();
				
				_bundleId = jsonData["bID"].ToString(); _name = jsonData["name"].ToString();
				_pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
				_rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
				_scl = StringConverter.ParseVector3(jsonData["scl"].ToString());
				// Only color is optional here; a missing "col" falls back to DefaultColor.
				_clr = jsonData.ContainsKey("col") ? StringConverter.ParseColor(jsonData["col"].ToString()) : DefaultColor;
			}
			
			public void Restore(Placement pm)
			{
				pm.name = _name;
				pm.bundleId = _bundleId;
				// The parent is looked up and assigned only when the placement has none; an
				// existing parent is kept.
				if(pm.ParentObject == null)
				{
					pm.ParentObject = ObjectManager.Instance.FindObject<BaseObject>(_parentId);
				}
				// Only the pending fields change; Build must run again for the transform to show
				// them.
				pm.pos = _pos; pm.rot = _rot; pm.scl = _scl;
				pm.color = _clr;
			}
			
		}
	}
}

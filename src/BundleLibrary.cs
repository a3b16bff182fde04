/*
 * Keeps a singleton catalog of bundle entries read from JSON, downloads their content (asset
 * bundles, JSON text or JPG textures) and shares materials, shaders and textures between bundles
 * through MD5- or name-keyed caches. LoadJsonString and AddJsonData fill bundleDict and
 * bundleList; AddBundleRequest builds a URL from HostUrl, creates the WWW and queues it. Update
 * polls active requests on a throttled tick, hands finished ones to InitBundle, InitString or
 * InitTexture, and notifies the entry's callbacks. At most five requests are polled at once; the
 * rest wait in a FIFO queue. A separate coroutine path downloads per-user custom textures under
 * its own limit of five.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor {
	public class BundleLibrary :MonoBehaviour {
		
		/// <summary>
		/// Time accumulated since the last polling pass in Update; reset to zero each time a pass
		/// runs.
		/// </summary>
		private float delay = 0;
		/// <summary>
		/// bundleDict is the lookup by id. bundleList only receives entries added through
		/// AddJsonData, while AddBundleObj and FindOrCreateBundleObj add to the dictionary alone,
		/// so the two can differ.
		/// </summary>
		private Dictionary<string, BundleObj> bundleDict = new Dictionary<string, BundleObj>();
		private List<BundleObj> bundleList = new List<BundleObj>();
		/// <summary>
		/// requestList holds the polled requests (at most five). requestNameList holds every id
		/// requested since the last Clear and is not pruned when a request finishes or fails, so a
		/// repeated AddBundleRequest for the same id is ignored until Clear.
		/// </summary>
		private List<WebRequest> requestList = new List<WebRequest> ();
		private HashSet<string> requestNameList = new HashSet<string> ();
		private Queue<WebRequest> waitRequestList = new Queue<WebRequest> ();

		/// <summary>
		/// Shared caches: materials and textures are keyed by MD5 and shaders by name. The first
		/// object registered under a key wins and later bundles reuse it.
		/// </summary>
		private Dictionary<string , Material> materialDic = new Dictionary<string, Material>();
		private Dictionary<string , Shader> shaderDic = new Dictionary<string, Shader>();
		private Dictionary<string , Texture> textureDic = new Dictionary<string, Texture>();
		/// <summary>
		/// Scratch list for InitBundle: materials that became the cached instance for their MD5 and
		/// still need their shader and textures remapped.
		/// </summary>
		private List<Material> setMats = new List<Material>();

		public List<BundleObj> BundleList { get { return bundleList; } }

		public string HostUrl { get; set; }

		public static BundleLibrary Instance { get; private set; }
		public static BundleObj DefaultBundleObject;

		void Awake() {
			Instance = this;
		}

		void Start() {
			
		}

		/// <summary>
		/// Resets every queue and cache and drops the references held by entries in bundleList;
		/// entries that exist only in bundleDict are just removed from the dictionary.
		/// </summary>
		public void Clear() {
			requestNameList.Clear ();
			requestList.Clear ();
			waitRequestList.Clear ();
			materialDic.Clear ();
			shaderDic.Clear ();
			textureDic.Clear ();
			setMats.Clear ();
			for(int i=0; i<bundleList.Count; i++) {
				BundleObj obj = bundleList[i];
				if(obj.prefab != null) {
					obj.prefab = null;
				}
				if(obj.assetBundle != null) {
					obj.assetBundle.Unload(true);
					obj.assetBundle = null;
				}
				if(obj.texture != null) {
					obj.texture = null;
				}
				if(obj.icon != null) {
					obj.icon = null;
				}

				obj.ClearDictionary();
			}
			bundleDict.Clear();
			bundleList.Clear();
		}

		/// <summary>
		/// Counts ids requested since the last Clear, finished ones included, unlike
		/// CurrentRequestAndWaitListCount.
		/// </summary>
		public int GetRequestCount() {
			return requestNameList.Count;
		}

		public int CurrentRequestAndWaitListCount() {
			return requestList.Count + waitRequestList.Count;
		}

		public int GetWaitRequestCount() {
			return waitRequestList.Count;
		}

		public void Update() {
			delay += Time.deltaTime;
			if(delay < 0.05f) {   // 为了减轻压力，所以20hz的回调就可以了
				return;
			}
			delay = 0;

			// Every polled request first reports progress to the entry. A finished request is
			// routed by contentType; an unfinished one is dropped only when expires is nonzero and
			// the level time has passed it.
			for(int i=0; i<requestList.Count; i++) {
				WebRequest request = requestList[i];
				BundleObj obj = request.bundleObj;
				WWW www = request.handle; 
				obj.OnCallback(BundleState.Progress, www.progress, string.Empty);

				if (www.isDone) {
					if (!string.IsNullOrEmpty(www.error)) {
						// When callback objects are registered they are notified instead of the
						// entry's own OnCallback; the same choice is repeated for each result
						// below.
						if(obj.CallBackObjs.Count > 0) {
							for(int j=0; j<obj.CallBackObjs.Count; j++) {
								obj.CallBackObjs[j].OnBundleCallBack(BundleState.Error, www.progress, www.error);
							}
						} else {
							obj.OnCallback(BundleState.Error, www.progress, www.error);
						}

						Debug.LogError (www.error);
						// ready is set even on failure, so ready alone does not mean the content
						// downloaded.
						obj.ready = true;
						Debug.LogWarning("--------- BundleObject: " + obj.id + "下载失败！！");
					} else {
						switch(obj.contentType) {
						case BundleContentType.Prefab:
							// Version "2" bundles are read from raw bytes in a coroutine, and
							// their Complete callbacks fire later, after this request has already
							// left requestList. Other versions were fetched through
							// LoadFromCacheOrDownload and are initialised and reported at once.
							if(obj.version.Equals("2")) { // 预处理
								StartCoroutine(InitBundleCoroutine(www, obj));
							}
							else {
								InitBundle(www.assetBundle, obj);
								if(obj.CallBackObjs.Count > 0) {
									for(int j=0; j<obj.CallBackObjs.Count; j++) {
										obj.CallBackObjs[j].OnBundleCallBack(BundleState.Complete, 1, "success");
									}
								} else {
									obj.OnCallback(BundleState.Complete, 1, "success");
								}

							}
							break;
						case 1:
							InitString(www.text, obj);
							break;
						case BundleContentType.tex_2d:
							InitTexture(www, obj);
							break;
						}
					}
					requestList.RemoveAt (i);
					i--; //移除掉当前一项，则i--指向下一项
				} else if (request.expires != 0 && Time.timeSinceLevelLoad > request.expires) {
					if(obj.CallBackObjs.Count > 0) {
						for(int j=0; j<obj.CallBackObjs.Count; j++) {
							obj.CallBackObjs[j].OnBundleCallBack(BundleState.Expires, www.progress, "Request timed out...");
						}
					} else {
						obj.OnCallback(BundleState.Expires, www.progress, "Request timed out...");
					}
					
					Debug.LogError ("Request timed out...");
					requestList.RemoveAt (i);
					i--; //移除掉当前一项，则i--指向下一项
				}

			}

			// Only one waiting request is promoted per pass, so with ten waiting and free slots it
			// takes ten passes (about half a second) to move them all in.
			if(requestList.Count < 5 && waitRequestList.Count > 0) {
				WebRequest newRequest = waitRequestList.Dequeue();
				requestList.Add(newRequest);
			}
		}

		/// <summary>
		/// Stores the downloaded text on the entry, marks it ready and notifies.
		/// </summary>
		private void InitString(string txt, BundleObj bundleObj) {
			bundleObj.jsonString = txt;
			bundleObj.ready = true;
			if(bundleObj.CallBackObjs.Count > 0) {
				for(int j=0; j<bundleObj.CallBackObjs.Count; j++) {
					bundleObj.CallBackObjs[j].OnBundleCallBack(BundleState.Complete, 1, "success");
				}
			} else {
				bundleObj.OnCallback(BundleState.Complete, 1, "success");
			}

		
		}

		/// <summary>
		/// An entry whose type is the enum's zero value gets a copy of
		/// DefaultResources.WallBodyMaterial; any other type gets a fresh material on the Diffuse
		/// shader. The texture is kept on the entry, and the WWW is disposed before notifying.
		/// </summary>
		private void InitTexture(WWW www, BundleObj bundleObj) {
			bundleObj.texture = www.texture;
			if(bundleObj.type == 0) {
				bundleObj.material = new Material(DefaultResources.WallBodyMaterial);
			}
			else {
				bundleObj.material = new Material(Shader.Find("Diffuse"));
			}
			bundleObj.ready = true;
			www.Dispose();
			if(bundleObj.CallBackObjs.Count > 0) {
				for(int j=0; j<bundleObj.CallBackObjs.Count; j++) {
					bundleObj.CallBackObjs[j].OnBundleCallBack(BundleState.Complete, 1, "success");
				}
			} else {
				bundleObj.OnCallback(BundleState.Complete, 1, "success");
			}
		}
		

		/// <summary>
		/// Passes the downloaded bytes through KASUMI.DecryptData in place, loads the result as an
		/// asset bundle without blocking, then initialises it, frees the WWW, unloads unused assets
		/// and forces a collection before the Complete callbacks run.
		/// </summary>
		private IEnumerator InitBundleCoroutine(WWW www, BundleObj bundleObj) {
			byte[] binary = www.bytes;
			KASUMI.DecryptData(ref binary);
			
			AssetBundleCreateRequest req = AssetBundle.CreateFromMemory(binary);
			yield return req;
			
			InitBundle(req.assetBundle, bundleObj);
			
			www.Dispose();
			Resources.UnloadUnusedAssets();
			GC.Collect();
			
			if(bundleObj.CallBackObjs.Count > 0) {
				for(int i=0; i<bundleObj.CallBackObjs.Count; i++) {
					bundleObj.CallBackObjs[i].OnBundleCallBack(BundleState.Complete, 1, "success");
				}
			} else {
				bundleObj.OnCallback(BundleState.Complete, 1, "success");
			}

		}


		/// <summary>
		/// The bundle's main TextAsset feeds CreateMD5FormText; only when that returns true are
		/// materials remapped onto shared instances. The prefab is the GameObject tagged Respawn,
		/// whose tag is then reset; if several carry it the last one wins. ready and assetBundle
		/// are set only when such a prefab is found.
		/// </summary>
		private void InitBundle(AssetBundle assetBundle, BundleObj bundleObj) {
			UnityEngine.Object[] objArr = assetBundle.LoadAllAssets ();

			bool token = false;
			setMats.Clear();
			TextAsset textAsset = assetBundle.mainAsset as TextAsset;
			if(textAsset != null) {
				token = bundleObj.CreateMD5FormText(textAsset.text);
			} else {
				string str = bundleObj.title + " don't have TextAsset!";
				Debug.Log(str);
			}
			for (int i = 0; i < objArr.Length; i++) {
				UnityEngine.Object obj = objArr[i];
				// An exact type match, so only plain GameObject assets qualify here.
				if(obj.GetType() == typeof(GameObject) ) {
					GameObject go = obj as GameObject;
					if(!go.CompareTag("Respawn"))
						continue;
					go.tag = "Untagged";
					bundleObj.prefab = go;
					bundleObj.ready = true;
					bundleObj.assetBundle = assetBundle;

				}  else if(obj is Texture) {
					Texture texture = obj as Texture;
					// Textures with a known MD5 are cached; a texture whose MD5 is already cached
					// from an earlier bundle is left unused.
					string md5 = bundleObj.GetTextureMD5(texture.name);
					if(!string.IsNullOrEmpty(md5)) {
						CreateTextureMap(md5, texture);
					}
					
				} else if(obj is Material) {
					Material mat = obj as Material;
					string md5 = bundleObj.GetMaterialMD5(mat.name);
					if(!string.IsNullOrEmpty(md5)) {
						// CreateMaterialMap returns the given material only when it is the first
						// one for that MD5; only those are queued for remapping, and duplicates
						// are replaced on the renderers further down.
						Material newMat = CreateMaterialMap(md5, mat);
						if(newMat == mat) {
							setMats.Add(mat);
						}
					}
				}
			}
			
			if(token) {
				for(int i=0; i<setMats.Count; i++) {
					Material mat = setMats[i];
					// Shaders are shared by name: the first shader object seen for a name is
					// reused by later materials.
					mat.shader = GetMapShader(mat.shader.name, mat.shader);
					// With no slot list for the shader the material keeps its own textures.
					// Otherwise each slot texture with a known MD5 is swapped for the cached one;
					// if nothing is cached under that MD5, GetMapTexture returns null and the slot
					// is set to null.
					string[] textureTypes = GetTextureTypes(mat);
					if(textureTypes == null) {
						mat = null;
					} else {
						for(int j=0; j<textureTypes.Length; j++) {
							Texture texture = mat.GetTexture(textureTypes[j]);
							if(texture != null) {
								string md5 = bundleObj.GetTextureMD5(texture.name);
								if(!string.IsNullOrEmpty(md5)) {
									mat.SetTexture(textureTypes[j], GetMapTexture(md5));
								}
							}
						}
					}
				}
				setMats.Clear();

				// Includes inactive children. Each shared material with a known MD5 is replaced by
				// the cached instance; for example, if two bundles carry a material with the same
				// MD5, the second bundle's renderers end up using the first bundle's Material, so
				// editing it changes both.
				Renderer[] renders = bundleObj.prefab != null ? bundleObj.prefab.GetComponentsInChildren<Renderer>(true) : new Renderer[0];
				for(int i=0; i<renders.Length; i++) {
					Material[] rendermats = renders[i].sharedMaterials;
					for(int j=0; j<rendermats.Length; j++) {
						Material rendermat = rendermats[j];
						if(rendermat == null) {
							continue;
						}
						string md5 = bundleObj.GetMaterialMD5(rendermat.name);
						if(!string.IsNullOrEmpty(md5)) {
							rendermat = CreateMaterialMap(md5, rendermat);
						}

						if(rendermat == null) {
							continue;
						}
						rendermats[j] = rendermat;
					}
					// sharedMaterials hands back a copy of the array, so the edited array must be
					// assigned back for the change to reach the renderer.
					renders[i].sharedMaterials = rendermats;
				}
				if(renders.Length > 0) {
					// The entry's material is the first renderer's first shared material.
					bundleObj.material = renders[0].sharedMaterial;
				}
				
				
			}
			
			// Unloading with false frees the bundle data but keeps the loaded assets, so the
			// prefab and materials remain usable.
			assetBundle.Unload(false);

			// Size and center come from the prefab's bounds, replacing any size read from the
			// JSON.
			if(bundleObj.prefab != null) {
				Bounds bound = ObjectUtil.CalculateBounds(bundleObj.prefab);
				bundleObj.size = bound.size;
				bundleObj.center = bound.center;
			}
		}

		/// <summary>
		/// Only the presence of "state" is checked, not its value. Entries are expected three
		/// levels down: content[i].children[j].children[k], each leaf carrying an "id".
		/// </summary>
		public void LoadJsonString(string jsonString) {
			if(string.IsNullOrEmpty(jsonString)) {
				Debug.Log("bundleLibString is null!");
				return;
			}
			JsonData jsonData = JsonMapper.ToObject (jsonString);
			if(!jsonData.Inst_Object.ContainsKey ("state")) {
				Debug.Log("json didnt contain state: " + jsonString);
				return;
			}

			JsonData dataArray = jsonData ["content"];
			int len1 = dataArray.Count;
			for (int i = 0; i < len1; i++) {
				JsonData data = dataArray [i];
				JsonData childArray = data ["children"];
				for (int j = 0; j < childArray.Count; j++) {
					JsonData childJson = childArray[j];
					JsonData bundleArray = childJson ["children"];
					for(int k=0; k<bundleArray.Count; k++) {
						JsonData bundleData = bundleArray[k];
						string id = bundleData["id"].ToString();
						AddJsonData(id, bundleData);
					}		
				}
			}
		}

		public void LoadUserSetting(string jsonString) {
			
		}

		/// <summary>
		/// Known keys are copied onto a new entry and others are ignored. An ext other than bundle
		/// or jpg leaves contentType at its default; type is parsed by enum name ignoring case and
		/// throws on an unknown name. A duplicate id keeps the first entry and discards this one.
		/// </summary>
		public void AddJsonData(string id, JsonData jsonData) {
			BundleObj bundleObj = new BundleObj ();
			bundleObj.id = id;
			bundleObj.color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 0);
			foreach (var kv in jsonData.Inst_Object) {
				if (kv.Key == "prefab") {
					bundleObj.prefabName = kv.Value.ToString();
				} else if (kv.Key == "title") {
					bundleObj.title = kv.Value.ToString();
				} else if (kv.Key == "version") {
					bundleObj.version = kv.Value.ToString();
				} else if (kv.Key == "size") {
					string size = kv.Value.ToString();
					bundleObj.size = StringConverter.ParseVector3(size, ',');
				} else if (kv.Key == "ext") {
					string ext = kv.Value.ToString();
					if(ext == "bundle") {
						bundleObj.contentType = BundleContentType.Prefab;
					} else if(ext == "jpg") {
						bundleObj.contentType = BundleContentType.tex_2d;
					}
				} else if (kv.Key == "type") {
					string type = kv.Value.ToString();
					bundleObj.type = (BundleType)Enum.Parse(typeof(BundleType), type, true);
				} else if (kv.Key == "above") {
					string above = kv.Value.ToString();
					bundleObj.above = float.Parse(above);
				} else if (kv.Key == "udcb") {
					string title = kv.Value.ToString();
					bundleObj.titleKey = title;
				} else if (kv.Key == "clsid") {
					bundleObj.clsId = kv.Value.ToString();
				}
			}
			if (!bundleDict.ContainsKey(bundleObj.id)) {
				bundleDict.Add(bundleObj.id, bundleObj);
				bundleList.Add(bundleObj);
			}
		}

		/// <summary>
		/// URL example: HostUrl "h", id "A1", version "3" and prefab content give
		/// "h/A1.bundle?v=3". Prefabs not at version "2" go through the download cache with the
		/// version parsed as an int, so a non-numeric version throws there.
		/// </summary>
		public void AddBundleRequest(string bundleId) {
			if(requestNameList.Contains(bundleId)) {
				return;
			}
			
			BundleObj bundleObj = FindBundleObj (bundleId);
			if (bundleObj == null) {
				Debug.LogError (bundleId + "Not found");
				return;
			}
			WebRequest request = new WebRequest();
			string url = HostUrl + "/" + bundleObj.id;
			switch (bundleObj.contentType) {
			case BundleContentType.Prefab:
				url += ".bundle?v=" + bundleObj.version;
				break;
			case 1:
				url += ".json?v=" + bundleObj.version;
				break;
			case BundleContentType.tex_2d:
				url += ".jpg?v=" + bundleObj.version;
				break;
			}
			switch(bundleObj.contentType) {
			case BundleContentType.Prefab:
				request.handle = bundleObj.version.Equals("2") ? new WWW(url) : WWW.LoadFromCacheOrDownload(url, int.Parse(bundleObj.version));
				break;
			case 1:
				request.handle = new WWW(url);
				break;
			case BundleContentType.tex_2d:
				request.handle = new WWW(url);				
				break;
			default:
				request.handle = new WWW(url);
				break;
			}
			request.bundleObj = bundleObj;
			
			bundleObj.request = true;

			requestNameList.Add (bundleId);
			// The WWW is already created at this point, so a queued request's download has started
			// even though Update does not poll it yet.
			if(requestList.Count < 5) {
				requestList.Add(request);
			} else {
				waitRequestList.Enqueue(request);
			}
		}

		/// <summary>
		/// Adds to the lookup only; the entry does not appear in BundleList.
		/// </summary>
		public bool AddBundleObj(BundleObj obj) {
			if(bundleDict.ContainsKey(obj.id)) {
				return false;
			}
			bundleDict.Add(obj.id, obj);
			return true;
		}

		public void RemoveBundleObj(string id) {
			bundleDict.Remove(id);
		}

		public BundleObj FindBundleObj(string bundleId) {
			if (!bundleDict.ContainsKey(bundleId)) {
				return null;
			}
			return bundleDict [bundleId];
		}

		/// <summary>
		/// A created entry gets version "3" and is added to the lookup only, not to BundleList.
		/// </summary>
		public BundleObj FindOrCreateBundleObj(string bundleId, int contentType) {
			if(!bundleDict.ContainsKey(bundleId)) {
				BundleObj obj = new BundleObj();
				obj.id = bundleId;
				obj.contentType = contentType;
				obj.version = "3";
				
				bundleDict.Add(bundleId, obj);
			}
			return bundleDict[bundleId];
		}

		/// <summary>
		/// Returns a new list, so callers may change it without affecting the catalog.
		/// </summary>
		public List<string> GetBundleNameList() {
			List<string> list = new List<string>();
			foreach(string name in bundleDict.Keys) {
				list.Add(name);
			}
			return list;
		}

		public Texture2D FindTexure(string name) {
			return null;
		}

		/// <summary>
		/// Returns a fresh, ready entry that is not registered. Object-like types get a unit size
		/// and a cube primitive created in the scene; Wall and Floor get the default texture; other
		/// types get neither.
		/// </summary>
		public BundleObj GetDefaultBundleObj(BundleType type) {

			BundleObj bundleObj = new BundleObj();
			bundleObj.type = type;
			bundleObj.ready = true;
			switch(type) {
			case BundleType.WallPrefab:
			case BundleType.Door:
			case BundleType.Window:
			case BundleType.Placement:
			case BundleType.Building:
			case BundleType.Shape:
				bundleObj.size = new Vector3(1,1,1);
				bundleObj.prefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
				break;
			case BundleType.Wall:
			case BundleType.Floor:
				bundleObj.texture = DefaultResources.WallDefaultTexture;
				break;
			}
			return bundleObj;
		}

		/// <summary>
		/// Returns the cached shader for the name, or caches and returns the given one.
		/// </summary>
		public Shader GetMapShader(string shaderName, Shader shader) {
			if(shaderDic.ContainsKey(shaderName)) {
				return shaderDic[shaderName];
			}
			Shader newShader = shader;
			shaderDic.Add(shaderName, newShader);
			return newShader;
		}

		/// <summary>
		/// Returns null when nothing is cached under the MD5.
		/// </summary>
		public Texture GetMapTexture(string md5) {
			if(textureDic.ContainsKey(md5)) {
				return textureDic[md5];
			}
			return null;
		}

		public Material GetMapMaterial(string md5) {
			if(materialDic.ContainsKey(md5)) {
				return materialDic[md5];
			}
			return null;
		}

		public Texture  CreateTextureMap(string md5, Texture tex) {  // return the current texture
			Texture texture = GetMapTexture(md5);
			if(texture != null) {
				return texture;
			}
			Texture newTexture = tex;
			textureDic.Add(md5, newTexture);
			return newTexture;
		}

		public Material CreateMaterialMap(string md5, Material mat) { // return the this layer material
			Material newMat = GetMapMaterial(md5);
			if(newMat != null) {
				return newMat;
			} else {
				newMat = mat;
				materialDic.Add(md5, newMat);
			}
			return newMat;
		}

		/// <summary>
		/// Removing a key lets the next bundle's asset with that MD5 become the cached one.
		/// </summary>
		public void RemoveTextureMap(string md5) {
			textureDic.Remove(md5);
		}

		public void RemoveMaterialMap(string md5) {
			materialDic.Remove(md5);
		}

		/// <summary>
		/// Lists the texture property names InitBundle remaps for each shader. A shader missing
		/// here logs and returns null, so its textures are not shared; the two pure-colour shaders
		/// return null without logging.
		/// </summary>
		public string[] GetTextureTypes(Material mat) {
			switch(mat.shader.name) {
			case "Xdroid/CubeLightmap" :
				return new string[]{"_MainTex", "_Cube", "_LightMap" };
			case "Xdroid/LowLightStrengthen" :
				return new string[]{"_MainTex", "_Cube", "_LightMap" };
			case "FX/Glass" :
				return new string[]{"_ReflectionMap" };
			case "Custom/NoLighting" :
				return new string[]{"_MainTex" , "_LightMap" };
			case "Custom/ShadowDecal" :
				return new string[]{"_MainTex" };
			case "Diffuse" :
			case "Legacy Shaders/Diffuse" :
				return new string[]{"_MainTex" };
			case "Legacy Shaders/Specular" :
				return new string[]{"_MainTex" };	
			case "Bumped Diffuse" :
			case "Legacy Shaders/Bumped Diffuse" :
				return new string[]{"_MainTex" , "_BumpMap" };
			case "Bumped Specular" :
			case "Legacy Shaders/Bumped Specular" :
				return new string[]{"_MainTex" , "_BumpMap" };
			case "Transparent/Diffuse" :
			case "Legacy Shaders/Transparent/Diffuse" :
				return new string[]{"_MainTex" };
			case "Self-Illumin/Diffuse" :
			case "Legacy Shaders/Self-Illumin/Diffuse" :
				return new string[]{"_MainTex" , "_Illum" };
			case "Legacy Shaders/Self-Illumin/Bumped Specular" :
				return new string[]{"_MainTex" , "_Illum" , "_BumpMap" };
			case "Unlit/Transparent" :
			case "Unlit/Texture" :
			case "Unlit/Transparent Cutout" :
				return new string[]{"_MainTex" };
			case "Legacy Shaders/Transparent/Specular" :
				return new string[]{"_MainTex" };
			case "Lightmapped/Diffuse" :
			case "Legacy Shaders/Lightmapped/Diffuse" :
				return new string[]{"_MainTex" , "_LightMap" };
			case "Legacy Shaders/Lightmapped/Bumped Diffuse" :
				return new string[]{"_MainTex" , "_BumpMap" , "_LightMap" };
			case "Mobile/Diffuse" :
				return new string[]{"_MainTex" };
			case "Reflective/Diffuse" :
			case "Legacy Shaders/Reflective/Diffuse" :
				return new string[]{"_MainTex" , "_Cube" };
			case "Legacy Shaders/Reflective/Bumped Diffuse" :
				return new string[]{"_MainTex" , "_Cube" , "_BumpMap" };
			case "Reflective/Bumped Specular" :
			case "Legacy Shaders/Reflective/Bumped Specular" :
				return new string[]{"_MainTex" , "_Cube" , "_BumpMap" };
			case "Mobile/Unlit (Supports Lightmap)" :
				return new string[]{"_MainTex" };
			case "Mobile/Particles/VertexLit Blended" :
				return new string[]{"_MainTex" };
			case "Particles/Additive" :
			case "Particles/Alpha Blended" :
			case "Particles/VertexLit Blended" :
			case "Particles/Additive_Layer" :
				return new string[]{"_MainTex" };
			case "Custom/PureColour" :
				return null;
			case "Custom/PureColourAlpha" :
				return null;
			case "Standard" :
				return new string[]{"_MainTex" ,"_MetallicGlossMap","_BumpMap","_ParallaxMap","_OcclusionMap","_EmissionMap","_DetailMask","_DetailAlbedoMap","_DetailNormalMap"};
			case "Standard (Specular setup)" :
				return new string[]{"_MainTex" ,"_SpecGlossMap","_BumpMap","_ParallaxMap","_OcclusionMap","_EmissionMap","_DetailMask","_DetailAlbedoMap","_DetailNormalMap"};
			default :
				Debug.Log("Shader : " + mat.shader.name + " 没有被注册到 BundleLibrary 里.");
				return null;
			}
		}

		/// <summary>
		/// Scans BundleList in order and returns the first match: entries with a titleKey match on
		/// it alone, others match on title. With no match a fixed fallback id is returned.
		/// </summary>
		public string GetBundleIDByTitleKey(string title) {
			BundleObj wallBundle = null;
			for(int i=0; i<BundleList.Count; i++) {
				BundleObj bundle = BundleList[i];
				if(string.IsNullOrEmpty(bundle.titleKey)) {
					if(bundle.title.Equals(title)) {
						wallBundle = bundle;
						break;
					}
				} else if(bundle.titleKey.Equals(title)) {
					wallBundle = bundle;
					break;
				}
			}
			if(wallBundle == null) {
				Debug.LogWarning("can not find bundle id by title " + title);
				// @以下共用@AAAF8EFE155F474B824AB939F9DAA4F5@木制；栅栏
				return "AAAF8EFE155F474B824AB939F9DAA4F5";
			} else {
				return wallBundle.id;
			}

		}
	

	
		/// <summary>
		/// Pairs a WWW with its entry; expires is an absolute Time.timeSinceLevelLoad deadline, and
		/// zero means no timeout.
		/// </summary>
		private class WebRequest {
			public WWW handle;
			public BundleObj bundleObj;
			public float expires;
		}

		#region 动态加载外来图片 加载中心纹理
		
		private static Dictionary<string, int> ez = new Dictionary<string, int>();

		/// <summary>
		/// Number of custom-texture coroutines running, kept at five or fewer; extra entries wait
		/// in waitQueue and are started first in, first out.
		/// </summary>
		private int loadCount = 0;
		private List<BundleObj> waitQueue = new List<BundleObj>();

		/// <summary>
		/// Returns 1 for an empty id, -1 when an existing entry with this id is not Custom, 2 while
		/// pending (starting the download on the first call) and 0 when ready. Example: texID
		/// "a/b/pic.png" with userID "42" gives id "userimage/42/CustomTexture/pic.png". On a
		/// failed download ready stays false and request stays true, so later calls keep returning
		/// 2 without requesting again.
		/// </summary>
		public int DownloadCustomTexture(string texID, out BundleObj customTexObj) {
			customTexObj = null;
			if(string.IsNullOrEmpty(texID)) {
				return 1;
			}
			string fileName = texID.Substring(texID.LastIndexOf("/") + 1);

			string fullName = string.Format("userimage/{0}/CustomTexture/{1}", UserInfo.userID, fileName);
			if(UserInfo.userID == string.Empty) {
				Debug.LogError(" userID is null" );
			}

			customTexObj = BundleLibrary.Instance.FindBundleObj(fullName);
			if(customTexObj == null) {
				BundleObj obj = new BundleObj();
				obj.id = fullName;
				obj.title = fileName;
				obj.icon = null;
				obj.texture = null;
				obj.type = BundleType.Custom;
				obj.ready = false;
				obj.request = false;
				obj.contentType = BundleContentType.tex_2d;
				
				BundleLibrary.Instance.AddBundleObj(obj);
				customTexObj = obj;
			}
			
			if(customTexObj.type != BundleType.Custom) {
				Debug.LogWarning(fullName + " not Custom Texture!");
				return -1;
			}
			if(!customTexObj.ready) {   // 没加载完
				if(!customTexObj.request) {   // 没提交请求
					customTexObj.request = true;
					StartDownloadCustomTexture(customTexObj);
				}
				return 2;
			}
			else {
				return 0;
			}
		}

		
		protected void StartDownloadCustomTexture(BundleObj obj) {
			if(loadCount < 5) {
				StartCoroutine(_StartDownloadCustomTexture(obj));
				loadCount++;
			} else {
				waitQueue.Add(obj);
			}
		}

		/// <summary>
		/// Starts queued downloads until five are running or the queue is empty.
		/// </summary>
		void NextDownLoad(BundleObj obj) {
			while(loadCount < 5) {
				if(waitQueue.Count > 0) {
					StartCoroutine(_StartDownloadCustomTexture(waitQueue[0]));
					waitQueue.RemoveAt(0);
					loadCount++;
				} else {
					break;
				}
			}



		}

		/// <summary>
		/// On success the material shader follows the extension: "pic.png" gets
		/// Transparent/Diffuse, "pic.jpg" gets Diffuse, and listeners hear through OnTextureChange
		/// rather than OnCallback. The running count drops after success or failure, and the next
		/// queued download is started.
		/// </summary>
		IEnumerator _StartDownloadCustomTexture(BundleObj obj) {
			string url = obj.id;
			url = "http://www.texture-host.example/" + url;
			WWW www = new WWW(url);
			yield return www;
			
			if (!string.IsNullOrEmpty(www.error)) {
				Debug.LogError("_DownloadCustomTexture " + obj.id + ":" + www.error);
			} else {
				obj.texture = www.texture;
				if(obj.type == BundleType.Custom) {
					obj.ready = true;
					string suffix = obj.id.Substring(obj.id.LastIndexOf(".") + 1);
					string shaderName = (suffix == "png") ? "Transparent/Diffuse" : "Diffuse";
					obj.material = new Material(Shader.Find(shaderName));
					obj.material.mainTexture = obj.texture;
					obj.OnTextureChange(BundleState.Complete, www.progress, string.Empty);					
				}
				www.Dispose();
			}
			loadCount--;
			NextDownLoad(obj);
		}
		#endregion
	}
}

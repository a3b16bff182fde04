/*
 * Builds and manages a tiled, textured floor surface under a room. A caller passes vertex, normal,
 * UV and triangle arrays to CreateMesh. It divides the UVs by the block size, so the texture
 * repeats once per block. It then builds a top mesh with a collider on this object and a flipped
 * bottom mesh on a child object. Tile rotation and offset are kept as matrices, combined and
 * pushed to the material's "_Transform" property. Field changes from LoadJson, BuildParam or a
 * memento are only stored until Build routes them through the property setters. Those setters
 * reach the renderer only once CreateMesh has cached it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

///地板
namespace Dranonor
{
    public class Floor : BaseObject
    {
        public static Color DefaultColor = Color.white;
        public static Vector2 DefaultBlockSize = new Vector2(0.6f, 0.6f);
        public static float DefaultHeight = 0.01f;
        /// <summary>
        /// Starts half transparent. SetColor keeps alpha at 0.5 while it is 0.5, and switching to
        /// the transparent material forces alpha back to 0.5.
        /// </summary>
        protected Color color = new Color(1, 1, 1, 0.5f);
        protected Material material = DefaultResources.FloorMaterial;
        /// <summary>
        /// Assigned in Awake and returned by GetDefaultTexture; shown whenever no bundle texture is
        /// set or it is still loading.
        /// </summary>
        protected Texture2D DefaultTexture;

        protected Texture2D texture;
        protected Mesh mesh;
        protected BundleObj bundleObj;

        /// <summary>
        /// An empty ID means the default texture; TextureBundleID turns null into empty.
        /// </summary>
        protected string bundleID = string.Empty;
        protected float height = DefaultHeight;
        /// <summary>
        /// World size of one texture tile. UVs and offsets are divided by it, so neither component
        /// may be zero.
        /// </summary>
        protected Vector2 blockSize = DefaultBlockSize;
        /// <summary>
        /// Kept in world units; the BlockOffset setter converts it into a fraction of a tile.
        /// </summary>
        protected Vector2 blockOffset = Vector2.zero;
        protected float blockAngle = 0;
        /// <summary>
        /// When false, the floor is drawn only in show mode 2, with the transparent material.
        /// </summary>
        protected bool showState = true;

        /// <summary>
        /// Set while subscribed to a bundle's load callback, so Clear knows it must unsubscribe.
        /// </summary>
        private bool waitLoad = false;
        /// <summary>
        /// Three UV matrices: rotMat rotates about the tile center, moveMat shifts by the offset,
        /// and transMat = moveMat * rotMat is what the shader receives.
        /// </summary>
        private Matrix4x4 rotMat = Matrix4x4.identity;
        private Matrix4x4 moveMat = Matrix4x4.identity;
        private Matrix4x4 transMat = Matrix4x4.identity;
        /// <summary>
        /// Child object carrying the downward-facing bottom mesh. CreateMesh creates it once and
        /// reuses it on later calls.
        /// </summary>
        private GameObject floorButtom = null;
        /// <summary>
        /// Null until CreateMesh runs. Every setter that touches the renderer skips that step while
        /// it is null.
        /// </summary>
        protected MeshRenderer cacheRenderer = null;

        public override string Cls
        {
            get { return "Floor"; }
        }
        public override int ClsID
        {
            get { return ObjectFactory.CLSID_FLOOR; }
        }
        public override string TagString
        {
            get
            {
                return "Floor";
            }
        }

        /// <summary>
        /// An alpha of exactly 0.5 is treated as the translucent state and carried over. For
        /// example, with color (1,1,1,0.5), SetColor(Color.green) stores (0,1,0,0.5). For any other
        /// current alpha, the caller's alpha is kept as is.
        /// </summary>
        public void SetColor(Color color)
        {
            if (this.color.a == 0.5f)
            {
                this.color = color;
                this.color.a = 0.5f;
            }
            else
            {
                this.color = color;
            }
            var renderer = this.cacheRenderer;
            if (renderer != null)
                renderer.material.color = this.color;
        }

        public string TextureBundleID
        {
            get { return bundleID; ; }
            set
            {

                // Null and empty both fall into the default-texture branch below, which applies
                // immediately and loads nothing.
                string bundleName = string.Empty;
                if (!string.IsNullOrEmpty(value))
                    bundleName = value;

                if (bundleName == string.Empty)
                {
                    bundleID = bundleName;
                    texture = GetDefaultTexture();

                    var renderer = this.cacheRenderer;
                    if (renderer != null)
                    {
                        renderer.material.mainTexture = texture;
                    }
                    return;
                }

                bool shouldLoad = false;

                // The new ID is stored before the lookup, so it remains set (and is saved) even if
                // the bundle turns out to be missing or of the wrong type.
                if (this.bundleID != bundleName)
                {
                    this.bundleID = bundleName;
                    shouldLoad = true;
                }

                // The same ID is reloaded if an earlier lookup failed or left no texture. An
                // unchanged, loaded ID does nothing.
                if (this.bundleObj == null || this.texture == null)
                    shouldLoad = true;

                if (shouldLoad)
                {
                    // Returns null for an ID unknown to the library, leaving the previous texture
                    // on screen.
                    bundleObj = GetBundleObj(this.bundleID);
                    if (bundleObj == null)
                        return;
                    if (bundleObj.contentType != BundleContentType.tex_2d)
                    {
                        Debug.LogWarning("bundle type not textrue");
                        return;
                    }
                    // GetBundleObj has already subscribed BundleCallback, which swaps in the real
                    // texture once loading completes.
                    if (!bundleObj.ready)
                    {
                        texture = GetDefaultTexture();
                    }
                    else
                    {
                        texture = bundleObj.texture;
                    }

                    var renderer = this.cacheRenderer;
                    if (renderer != null)
                    {
                        renderer.material.mainTexture = texture;
                    }
                }
            }
        }
        public float Height
        {
            get { return height; }
            set { height = value; ; }
        }
        public Vector2 BlockSize
        {
            get { return blockSize; }
            set
            {
                blockSize = value;
            }
        }
        public Vector2 BlockOffset
        {
            get { return blockOffset; }
            set
            {
                blockOffset = value;
                // The offset is converted to tile units with the current block size. For example,
                // offset (0.3, 0) with size (0.6, 0.6) shifts the UVs by half a tile. Changing
                // BlockSize later does not rescale it until BlockOffset is set again.
                moveMat = Matrix4x4.TRS(new Vector3(blockOffset.x / blockSize.x, blockOffset.y / blockSize.y, 0), Quaternion.identity, Vector3.one);
                FlushUVTransformToShader();
            }
        }
        public float BlockAngle
        {
            get { return blockAngle; }
            set
            {
                blockAngle = value;
                {
                    // Rotates about the UV center rather than the origin. m2 moves (0.5,0.5) to
                    // the origin, m1 rotates, and m3 moves it back. For example, at 90 degrees the
                    // UV point (1,0.5) goes to (0.5,0), then (0,0.5), then (0.5,1).
                    Vector3 center = new Vector3(0.5f, 0.5f, 0);
                    Quaternion rotation = Quaternion.Euler(0, 0, blockAngle);
                    Matrix4x4 m1 = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
                    Matrix4x4 m2 = Matrix4x4.TRS(-center, Quaternion.identity, Vector3.one);
                    Matrix4x4 m3 = Matrix4x4.TRS(center, Quaternion.identity, Vector3.one);
                    rotMat = m3 * m1 * m2;
                    FlushUVTransformToShader();
                }

            }
        }


        /// <summary>
        /// Only records the flag. Renderer visibility is driven by StateShow, ShowBody and
        /// SimpleShow.
        /// </summary>
        public override void Show(bool bShow)
        {
            if (bShow == isShown)
                return;

            isShown = bShow;
        }

        //编辑地板样式
        public virtual bool StateShow
        {
            get { return showState; }
            // Reapplies visibility for the current show mode: the body first, then the bottom
            // child if CreateMesh has made it.
            set
            {
                showState = value;

                ShowBody();

                if (floorButtom != null)
                    ShowButtom();
            }
        }
        public Room GetRoom()
        {
            return this.ParentObject as Room;
        }

        public override void OnSelect()
        {
            // Resulting color is (0.25, 1, 0.5). SetColor then replaces the alpha with 0.5 if the
            // floor is currently translucent.
            Color color = Color.green;
            color.b = 0.5f;
            color.r = 0.25f;
            SetColor(color);

            selected = true;
        }

        public override void OnDeselect()
        {
            // Deselecting also passes through SetColor, so an alpha of 0.5 survives the return to
            // white.
            SetColor(DefaultColor);
            selected = false;
        }

        /// <summary>
        /// Unity calls this on creation, so the defaults and the "Floor" raycast layer are in place
        /// before any BuildParam or LoadJson.
        /// </summary>
        private void Awake()
        {
            bundleID = string.Empty;
            blockSize = GetDefaultBlockSize();
            height = GetDefaultHeight();
            this.gameObject.layer = LayerMask.NameToLayer("Floor");
            DefaultTexture = DefaultResources.FloorTexture;
        }
        /// <summary>
        /// GetDefaultTexture, GetDefaultHeight and GetDefaultBlockSize are override points; Roof
        /// replaces them with its own defaults and its own height rule.
        /// </summary>
        protected virtual Texture2D GetDefaultTexture()
        {
            return DefaultTexture;
        }
        protected virtual float GetDefaultHeight()
        {
            return DefaultHeight;
        }
        protected virtual Vector2 GetDefaultBlockSize()
        {
            return DefaultBlockSize;
        }


        public override IMemento CreateMemento()
        {
            return new FloorMemento(this);
        }
        /// <summary>
        /// Only copies the stored fields into this floor. Build has to run afterwards for the
        /// renderer and transform to reflect them.
        /// </summary>
        public override void RestoreMemento(IMemento mem)
        {
            FloorMemento mementoFloor = mem as FloorMemento;
            mementoFloor.Restore(this);
        }
        /// <summary>
        /// Mirrors the logical parent into the transform hierarchy, so the floor moves with its
        /// parent object.
        /// </summary>
        protected override void NotifyParentChanged()
        {
            this.transform.parent = parentObject.transform;
        }
        /// <summary>
        /// Resets every parameter to defaults. Only the texture is applied to the renderer at once;
        /// the rest waits for Build.
        /// </summary>
        public virtual void BuildParam()
        {
            this.TextureBundleID = string.Empty;
            this.BlockSize = GetDefaultBlockSize();
            this.height = GetDefaultHeight();
            this.blockAngle = 0;
            this.blockOffset = Vector2.zero;
            this.showState = true;
        }
        /// <summary>
        /// Sets a custom tile size and texture. Angle, offset, height and visibility go back to
        /// defaults.
        /// </summary>
        public virtual void BuildParam(float blockWidth, float blockHeight, string texBundleID)
        {
            this.TextureBundleID = texBundleID;
            BlockSize = new Vector2(blockWidth, blockHeight);
            this.height = GetDefaultHeight();
            this.blockAngle = 0;
            this.blockOffset = Vector2.zero;
            this.showState = true;
        }
        public override void Build()
        {
            // Re-assigning each stored field through its own property makes the setters apply it:
            // position, UV matrices, texture load and visibility.
            Height = height;//此处Height 调用了Height 的Set  height 对应属性的值
            // The floor's height is applied as its local Y position relative to the parent.
            Vector3 pos = this.transform.localPosition;
            pos.y = this.Height;
            this.transform.localPosition = pos;
            BlockAngle = blockAngle;
            // BlockOffset reads the blockSize already in the field, so setting BlockSize on the
            // next line does not change the offset matrix.
            BlockOffset = blockOffset;
            BlockSize = blockSize;
            TextureBundleID = bundleID;
            StateShow = showState;
        }

        public override BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            // The clone is not created here. An object with cloneId must already be registered in
            // ObjectManager, and only its parameters are overwritten.
            Floor clone = ObjectManager.Instance.FindObject<Floor>(cloneId);
            clone.TextureBundleID = this.TextureBundleID;
            clone.BlockSize = this.BlockSize;
            // Offset, angle, height and visibility go straight into fields, so the clone needs
            // Build to apply them.
            clone.blockOffset = this.BlockOffset;
            clone.blockAngle = this.BlockAngle;
            clone.height = this.Height;
            clone.showState = this.StateShow;
            return clone;
        }
        public override void Clear()
        {
            // Drops a pending bundle subscription, so a load that finishes later cannot write to a
            // cleared floor.
            if (waitLoad)
            {
                waitLoad = false;
                bundleObj.CallbackEvent -= new BundleObj.CallbackDelegate(this.BundleCallback);
            }

            this.transform.parent = null;

            inited = false;
        }

        /// <summary>
        /// Writes only values that differ from the defaults. LoadJson resets to defaults before
        /// reading, so a missing key means the default.
        /// </summary>
        public override void SaveJson(JsonWriter jsonWriter)
        {
            base.SaveJson(jsonWriter);

            if (this.TextureBundleID != string.Empty)
            {
                jsonWriter.WritePropertyName("BundleID");
                jsonWriter.Write(this.TextureBundleID);
            }
            if (this.BlockSize != GetDefaultBlockSize())
            {
                jsonWriter.WritePropertyName("Size");
                // The size is written as a Vector3 with z = 0; ParseVector2 reads it back.
                jsonWriter.Write(StringConverter.ToString((Vector3)this.BlockSize, "G"));
            }
            if (this.BlockOffset != Vector2.zero)
            {
                jsonWriter.WritePropertyName("Offset");
                jsonWriter.Write(StringConverter.ToString((Vector3)this.BlockOffset, "G"));
            }
            if (this.BlockAngle != 0f)
            {
                jsonWriter.WritePropertyName("Angle");
                jsonWriter.Write(this.BlockAngle.ToString("G"));
            }
            if (this.Height != GetDefaultHeight())
            {
                jsonWriter.WritePropertyName("Height");
                jsonWriter.Write(this.Height.ToString("G"));
            }
            // Show is written only when it is false, since true is the default LoadJson assumes.
            if (!this.StateShow)
            {
                jsonWriter.WritePropertyName("Show");
                jsonWriter.Write(this.StateShow.ToString());
            }
        }

        /// <summary>
        /// Resets every field first, then overrides it from whichever known keys are present. Other
        /// keys are ignored. Nothing reaches the renderer until Build.
        /// </summary>
        public override void LoadJson(JsonData jsonData)
        {
            bundleID = string.Empty;
            blockSize = GetDefaultBlockSize();
            blockOffset = Vector2.zero;
            blockAngle = 0;
            height = GetDefaultHeight();
            showState = true;
            foreach (KeyValuePair<string, JsonData> item in jsonData.Inst_Object)
            {
                string key = item.Key.ToString();

                if (key.Equals("BundleID"))
                {
                    bundleID = item.Value.ToString();
                }
                else if (key.Equals("Size"))
                {
                    blockSize = StringConverter.ParseVector2(jsonData["Size"].ToString());
                }
                else if (key.Equals("Offset"))
                {
                    blockOffset = StringConverter.ParseVector2(jsonData["Offset"].ToString());
                }
                else if (key.Equals("Angle"))
                {
                    blockAngle = float.Parse(jsonData["Angle"].ToString());
                }

                else if (key.Equals("Height"))
                {
                    height = float.Parse(jsonData["Height"].ToString());
                }

                else if (key.Equals("Show"))
                {
                    showState = bool.Parse(jsonData["Show"].ToString());
                }
            }

        }

        /// <summary>
        /// Same content as SaveJson under short keys. The bundle ID is replaced by its index in
        /// SceneLoader's table of used bundles.
        /// </summary>
        public override void SaveJson_Simplify(JsonWriter jsonWriter)
        {
            base.SaveJson(jsonWriter);

            if (this.TextureBundleID != string.Empty)
            {
                jsonWriter.WritePropertyName("bIdx");
                jsonWriter.Write(SceneLoader.Instance.GetUsedIndexByBundleId(this.TextureBundleID));
            }
            if (this.BlockSize != GetDefaultBlockSize())
            {
                jsonWriter.WritePropertyName("sz");
                jsonWriter.Write(StringConverter.ToString((Vector3)this.BlockSize, "G"));
            }
            if (this.BlockOffset != Vector2.zero)
            {
                jsonWriter.WritePropertyName("os");
                jsonWriter.Write(StringConverter.ToString((Vector3)this.BlockOffset, "G"));
            }
            if (this.BlockAngle != 0f)
            {
                jsonWriter.WritePropertyName("al");
                jsonWriter.Write(this.BlockAngle.ToString("G"));
            }
            if (this.Height != GetDefaultHeight())
            {
                jsonWriter.WritePropertyName("ht");
                jsonWriter.Write(this.Height.ToString("G"));
            }
            if (!this.StateShow)
            {
                jsonWriter.WritePropertyName("s");
                jsonWriter.Write(this.StateShow.ToString());
            }
        }

        public override void LoadJson_Simplify(JsonData jsonData)
        {
            bundleID = string.Empty;
            blockSize = GetDefaultBlockSize();
            blockOffset = Vector2.zero;
            blockAngle = 0;
            height = GetDefaultHeight();
            showState = true;
            foreach (KeyValuePair<string, JsonData> item in jsonData.Inst_Object)
            {
                string key = item.Key.ToString();

                if (key.Equals("bIdx"))
                {
                    // Turns the stored index back into a bundle ID through the same SceneLoader
                    // table used when saving.
                    bundleID = SceneLoader.Instance.GetBundleIdByUsedIndex(int.Parse(item.Value.ToString()));
                }
                else if (key.Equals("sz"))
                {
                    blockSize = StringConverter.ParseVector2(jsonData["sz"].ToString());
                }
                else if (key.Equals("os"))
                {
                    blockOffset = StringConverter.ParseVector2(jsonData["os"].ToString());
                }
                else if (key.Equals("al"))
                {
                    blockAngle = float.Parse(jsonData["al"].ToString());
                }

                else if (key.Equals("ht"))
                {
                    height = float.Parse(jsonData["ht"].ToString());
                }

                else if (key.Equals("s"))
                {
                    showState = bool.Parse(jsonData["s"].ToString());
                }
            }

        }

        //创建网格
        public virtual void CreateMesh(Vector3[] vertices, Vector3[] normals, Vector2[] uvs, int[] tris)
        {
            // Works on a copy, so the caller's UV array is not scaled. With block size 0.6, a UV
            // of 1.2 becomes 2, so the texture repeats twice across that span.
            Vector2[] uvscale = (Vector2[])uvs.Clone();
            for (int i = 0; i < uvscale.Length; i++)
            {
                uvscale[i].x = uvscale[i].x / blockSize.x;
                uvscale[i].y = uvscale[i].y / blockSize.y;
            }
            CreateMesh(vertices, normals, uvscale, tris, this.gameObject, texture);
            // Cached here and used by every later color, texture, matrix and visibility update.
            this.cacheRenderer = this.gameObject.GetComponent<MeshRenderer>();

            if (floorButtom == null)
            {
                floorButtom = new GameObject("floorButtom");
                floorButtom.transform.parent = this.transform;
                floorButtom.transform.localPosition = Vector3.zero;
            }

            // The bottom face reuses the same vertices and scaled UVs and is always given the
            // default texture.
            Vector3 buttomNormal = Vector3.down;
            Vector3[] buttomNormals = new Vector3[normals.Length];
            for (int i = 0; i < buttomNormals.Length; i++)
                buttomNormals[i] = buttomNormal;

            int[] tri = (int[])tris.Clone();

            // Reversing the index array turns each triangle (a,b,c) into (c,b,a). This flips the
            // winding, so the bottom face is visible from below.
            System.Array.Reverse(tri);

            CreateMesh(vertices, buttomNormals, uvscale, tri, floorButtom, GetDefaultTexture());
        }
        //创建网格
        protected virtual void CreateMesh(Vector3[] vertices, Vector3[] normals, Vector2[] uvs, int[] tris, GameObject body, Texture2D tex)
        {
            if (body == null)
                body = this.gameObject;
            MeshFilter meshFilter = body.GetComponent<MeshFilter>();
            Mesh mesh = null;

            if (meshFilter != null)
                mesh = meshFilter.mesh;


            if (meshFilter == null)
            {
                meshFilter = body.AddComponent<MeshFilter>();
                mesh = new Mesh();
                mesh.MarkDynamic();
                mesh.vertices = vertices;
                mesh.normals = normals;
                mesh.uv = uvs;
                mesh.triangles = tris;

                // RecalculateNormals recomputes normals from the triangle winding, replacing the
                // normals array assigned just above.
                mesh.RecalculateNormals();
                mesh.RecalculateBounds();
                mesh.Optimize();

                meshFilter.mesh = mesh;

                MeshRenderer renderer = body.AddComponent<MeshRenderer>();
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = true;
                renderer.material = DefaultResources.FloorMaterial;
                if (tex != null)
                    renderer.material.mainTexture = tex;
                else
                    renderer.material.mainTexture = GetDefaultTexture();

                // Only the top surface gets a collider, so picking and raycasts hit the top mesh
                // alone.
                if (body != floorButtom)
                {
                    MeshCollider collider = body.AddComponent<MeshCollider>();
                    collider.sharedMesh = null;
                    collider.sharedMesh = mesh;
                }

            }
            else
            {
                mesh.vertices = vertices;
                mesh.normals = normals;
                mesh.uv = uvs;
                mesh.triangles = tris;

                mesh.RecalculateNormals();  //添加对法线 和box的重新计算
                mesh.RecalculateBounds();
                mesh.Optimize();

                MeshRenderer renderer = body.GetComponent<MeshRenderer>();
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = true;
                // Each rebuild puts back the opaque FloorMaterial. Any transparent material chosen
                // by ShowBody is lost until visibility is reapplied.
                renderer.material = DefaultResources.FloorMaterial;
                if (tex != null)
                    renderer.material.mainTexture = tex;
                else
                    renderer.material.mainTexture = GetDefaultTexture();
            }
        }

        protected void FlushUVTransformToShader()
        {
            // In this product the UV is first rotated about the tile center, then shifted by the
            // offset.
            transMat = moveMat * rotMat;

            {
                var renderer = this.cacheRenderer;
                if (renderer != null)
                {
                    // Has no effect before CreateMesh, because the renderer is still null then.
                    // Build calls the angle and offset setters again to push the matrix once it
                    // exists.
                    renderer.material.SetMatrix("_Transform", transMat);
                }
            }
        }
        /// <summary>
        /// Looks up the bundle and also stores it in the bundleObj field. If it is not loaded yet,
        /// a load is requested (unless one is already pending) and BundleCallback is subscribed,
        /// with waitLoad set.
        /// </summary>
        protected virtual BundleObj GetBundleObj(string bundleID)
        {
            BundleObj obj = BundleLibrary.Instance.FindBundleObj(bundleID);
            if (obj == null)
            {
                Debug.LogError(bundleID + " not found in BundleLibrary!");
                return null;
            }
            bundleObj = obj;
            if (!bundleObj.ready)
            {
                if (!bundleObj.request)
                    BundleLibrary.Instance.AddBundleRequest(bundleID);
                bundleObj.CallbackEvent += new BundleObj.CallbackDelegate(this.BundleCallback);
                waitLoad = true;
            }
            return bundleObj;
        }
        protected virtual void BundleCallback(BundleState state, float prog, string msg)
        {
            // Progress and other states are ignored; only completion replaces the texture.
            if (state == BundleState.Complete)
            {
                texture = bundleObj.texture;

                var renderer = this.cacheRenderer;
                if (renderer != null)
                {
                    renderer.material.mainTexture = texture;
                }
            }
        }

        /// <summary>
        /// The parameterless forms derive the show mode from the floor plan context and pass it to
        /// the mode-specific versions.
        /// </summary>
        public virtual void ShowBody()
        {
            int mode = GetTempShow();
            ShowBody(mode);
        }
        public virtual void ShowButtom()
        {
            int mode = GetTempShow();
            ShowButtom(mode);
        }
        /// <summary>
        /// Show modes come from GetTempShow. A shown floor is hidden only in mode 3 and otherwise
        /// drawn with the opaque material. A hidden floor is drawn only in mode 2, with the
        /// transparent material at alpha 0.5.
        /// </summary>
        public virtual void ShowBody(int showMode)
        {
            var renderer = this.cacheRenderer;
            if (renderer != null)
            {

                if (StateShow)
                {
                    if (showMode == 3)
                    {
                        renderer.enabled = false;
                        return;
                    }

                    renderer.enabled = true;

                    // The material, texture and UV matrix are reassigned only when the material
                    // differs from the opaque one.
                    if (renderer.material != DefaultResources.FloorMaterial)
                    {
                        renderer.material = DefaultResources.FloorMaterial;
                        renderer.material.mainTexture = texture;
                        FlushUVTransformToShader();
                    }

                }
                else
                {
                    if (showMode == 0 || showMode == 1 || showMode == 3)
                    {
                        renderer.enabled = false;
                        return;
                    }
                    renderer.enabled = true;

                    if (renderer.material != DefaultResources.FloorTransMaterial)
                    {
                        renderer.material = DefaultResources.FloorTransMaterial;
                        color.a = 0.5f;
                        renderer.material.color = color;
                        renderer.material.mainTexture = texture;
                        FlushUVTransformToShader();
                    }
                }
            }
        }
        /// <summary>
        /// Same mode rules as ShowBody, applied to the bottom child. Switching materials here
        /// assigns the bundle texture in place of the default texture given at creation.
        /// </summary>
        protected void ShowButtom(int showMode)
        {
            if (floorButtom == null)
                return;
            var renderer = floorButtom.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                if (StateShow)
                {
                    if (showMode == 3)
                    {
                        renderer.enabled = false;
                        return;
                    }
                    renderer.enabled = true;

                    if (renderer.material != DefaultResources.FloorMaterial)
                    {
                        renderer.material = DefaultResources.FloorMaterial;
                        renderer.material.mainTexture = texture;
                        FlushUVTransformToShader();
                    }
                }
                else
                {
                    if (showMode == 0 || showMode == 1 || showMode == 3)
                    {
                        renderer.enabled = false;
                        return;
                    }
                    renderer.enabled = true;

                    if (renderer.material != DefaultResources.FloorTransMaterial)
                    {
                        renderer.material = DefaultResources.FloorTransMaterial;
                        color.a = 0.5f;
                        renderer.material.color = color;
                        renderer.material.mainTexture = texture;
                        FlushUVTransformToShader();
                    }
                }
            }
        }
        /// <summary>
        /// Returns 0 when there is no current building. For another floor plan, it returns 3 if
        /// that plan sits above the current one (higher Offset) and 2 otherwise. On the current
        /// plan, it returns 2 when the level panel's temporary-show toggle is on and 1 when it is
        /// off. Assumes the parent is a Room whose parent is a FloorPlan.
        /// </summary>
        protected int GetTempShow()
        {
            if (Building.current == null)
                return 0;
            var pFloorPlan = GetRoom().ParentObject as FloorPlan;
            if (FloorPlan.current != pFloorPlan)
            {
                if (FloorPlan.current.Offset < pFloorPlan.Offset)
                    return 3;
                else
                    return 2;
            }
            else
            {
                if (LevelPanel.Instance.tempShowToggle)
                    return 2;
                else
                    return 1;
            }
        }
        /// <summary>
        /// Sets renderer visibility and picking directly for both top and bottom, without the
        /// show-mode rules.
        /// </summary>
        public void SimpleShow(bool show)
        {
            var renderer = this.cacheRenderer;
            if (renderer != null)
            {
                renderer.enabled = show;
            }
            if (floorButtom != null)
            {
                MeshRenderer r = floorButtom.GetComponent<MeshRenderer>();
                if (r != null)
                {
                    r.enabled = show;
                }
            }

            PickEnabled = show;
        }

        public override void SetPickEnabled(bool bEnable)
        {
            base.SetPickEnabled(bEnable);

            // The "Ignore Raycast" layer keeps a non-pickable floor out of raycast selection.
            this.gameObject.layer = bEnable ? LayerMask.NameToLayer("Floor") : LayerMask.NameToLayer("Ignore Raycast");
        }

        /// <summary>
        /// Snapshot of a floor's ID, parent ID and parameters, used for restore and serialized with
        /// short keys.
        /// </summary>
        public class FloorMemento : IMemento
        {
            private string id;
            private string parentID;

            protected string bundleID;

            private float height = Floor.DefaultHeight;

            private Vector2 blockSize = DefaultBlockSize;
            private Vector2 blockOffset = Vector2.zero;
            private float blockAngle = 0;
            /// <summary>
            /// Unlike the floor's own JSON, here "show" is written only when true, so a missing key
            /// reads as hidden.
            /// </summary>
            private bool showState = false;

            public FloorMemento()
            {
            }

            /// <summary>
            /// Requires the floor to already have a parent object, since its ID is read here.
            /// </summary>
            public FloorMemento(Floor m)
            {
                this.id = m.ID;
                this.parentID = m.parentObject.ID;

                this.bundleID = m.bundleID;

                this.height = m.height;

                this.blockSize = m.blockSize;
                this.blockOffset = m.blockOffset;
                this.blockAngle = m.blockAngle;
                this.showState = m.showState;

            }

            public string GetID()
            {
                return this.id;
            }

            public string GetParentID()
            {
                return parentID;
            }

            public string MementoType()
            {
                return typeof(Floor).Name;
            }

            /// <summary>
            /// The type, id, pID and bID keys are always written. The other values appear only when
            /// they differ from Floor's defaults.
            /// </summary>
            public void SerializeToJson(JsonWriter jsonWriter)
            {
                jsonWriter.WritePropertyName("type");
                jsonWriter.Write(ObjectFactory.CLSID_FLOOR);
                jsonWriter.WritePropertyName("id");
                jsonWriter.Write(this.id);

                jsonWriter.WritePropertyName("pID");
                jsonWriter.Write(this.parentID);

                jsonWriter.WritePropertyName("bID");
                jsonWriter.Write(this.bundleID);

                if (this.height != Floor.DefaultHeight)
                {
                    jsonWriter.WritePropertyName("h");
                    jsonWriter.Write((double)this.height);
                }
                if (this.blockSize != Floor.DefaultBlockSize)
                {
                    jsonWriter.WritePropertyName("size");
                    jsonWriter.Write(StringConverter.ToString(this.blockSize));
                }
                if (this.blockOffset != Vector2.zero)
                {
                    jsonWriter.WritePropertyName("offset");
                    jsonWriter.Write(StringConverter.ToString(this.blockOffset));
                }
                if (this.blockAngle != 0)
                {
                    jsonWriter.WritePropertyName("angle");
                    jsonWriter.Write((double)this.blockAngle);
                }
                if (this.showState)
                {
                    jsonWriter.WritePropertyName("show");
                    jsonWriter.Write("1");
                }


            }

            /// <summary>
            /// The id, pID and bID keys must be present. Optional keys that are absent leave the
            /// field defaults in place.
            /// </summary>
            public void DeseriallizeFromJson(JsonData jsonData)
            {
                this.id = jsonData["id"].ToString();
                this.parentID = jsonData["pID"].ToString();

                this.bundleID = jsonData["bID"].ToString();

                if (jsonData.ContainsKey("h"))
                    this.height = (float)(double)jsonData["h"]; // written as a double above

                if (jsonData.ContainsKey("size"))
                    this.blockSize = StringConverter.ParseVector2(jsonData["size"].ToString());
                if (jsonData.ContainsKey("offset"))
                    this.blockOffset = StringConverter.ParseVector2(jsonData["offset"].ToString());
                if (jsonData.ContainsKey("angle"))
                    this.blockAngle = (float)(double)jsonData["angle"];
                if (jsonData.ContainsKey("show"))
                    this.showState = true;
            }

            public void Restore(Floor m)
            {
                m.ID = this.id;
                // The parent is looked up by ID, so it must be registered in ObjectManager before
                // restoring.
                m.ParentObject = ObjectManager.Instance.FindObject<BaseObject>(this.parentID);

                // Fields are written directly, bypassing the setters, so Build is needed to show
                // the restored state.
                m.bundleID = this.bundleID;

                m.height = this.height;
                m.blockSize = this.blockSize;
                m.blockOffset = this.blockOffset;
                m.blockAngle = this.blockAngle;
                m.showState = this.showState;

            }
        }


    }
}

/*
 * A Floor variant drawn as a ceiling: it takes its height from the owning floor plan, builds its
 * mesh to face downward, and switches its renderer, material and raycast layer by view mode.
 * BuildParam resets the texture and tiling to defaults. CreateMesh caches the renderer. ShowBody
 * and SimpleShow act on the renderer only once that cache is filled.
 */
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// 天花板类
    /// </summary>
    public class Ceiling : Floor
    {
        /// <summary>
        /// Static, so one default tile size is shared by all ceilings; Awake and BuildParam both
        /// read it.
        /// </summary>
        public static Vector2 DefaultBlockSize = new Vector2(0.6f, 0.6f);

        #region 重载基类的虚函数
        public override string Cls
        {
            get { return typeof(Ceiling).Name; }
        }
        public override int ClsID
        {
            get { return (int)E_ClassType.CEILING; }
        }
        public override string TagString
        {
            get { return "Ceiling"; }
        }

        protected override Texture2D GetDefaultTexture()
        {
            return DefaultTexture;
        }
        protected override float GetDefaultHeight()
        {
            // Requires the room's parent to be a FloorPlan; the 0.1 offset places the ceiling just
            // below the plan height, e.g. a height of 2.8 gives 2.7.
            FloorPlan fp = (GetRoom().ParentObject as FloorPlan);
            return fp.Height - 0.1f;
        }
        protected override Vector2 GetDefaultBlockSize()
        {
            return DefaultBlockSize;
        }

        /// <summary>
        /// 根据参数重新绘制
        /// </summary>
        public override void BuildParam()
        {
            //天花板建时，给当前贴图一个缺省值
            TextureBundleID = string.Empty;
            BlockSize = DefaultBlockSize;
            height = GetDefaultHeight();
            blockAngle = 0;
            blockOffset = Vector2.zero;

            // Any nonzero value shows the ceiling; only 0 hides it.
            int showsta = GetTempShow();
            if (showsta == 0)
            {
                showState = false;
            }
            else
            {
                showState = true;
            }
        }

        public override void CreateMesh(Vector3[] vertices,
                Vector3[] normals, Vector2[] uvs, int[] tris)
        {
            // 计算贴图uv
            Vector2[] newUvs = (Vector2[])uvs.Clone();
            // Dividing by block size repeats the texture once per block, e.g. a uv.x of 1.2 with a
            // block width of 0.6 becomes 2.0, two repeats.
            for (int i = 0; i < newUvs.Length; i++)
            {
                newUvs[i].x = newUvs[i].x / blockSize.x;
                newUvs[i].y = newUvs[i].y / blockSize.y;
            }
            // 计算贴图法线
            Vector3[] newNormals = new Vector3[normals.Length];
            // Incoming normals are ignored; every normal points down, so lighting treats the
            // surface as seen from below.
            for (int i = 0; i < newNormals.Length; i++)
            {
                newNormals[i] = Vector3.down;
            }
            // 计算正反面三角面
            int[] newTris = (int[])tris.Clone();
            // Reversing the whole index array reverses each triangle's vertex order, flipping its
            // winding so faces render from below.
            System.Array.Reverse(newTris);

            CreateMesh(vertices, newNormals, newUvs, newTris, gameObject, texture);
            // ShowBody and SimpleShow do nothing until this cache is set.
            cacheRenderer = gameObject.GetComponent<MeshRenderer>();
        }
        #endregion

        private void Awake()
        {
            // 设置缺省bundle
            bundleID = string.Empty;
            blockSize = GetDefaultBlockSize();
            // A class default for now; BuildParam later replaces it with the floor plan's height
            // minus 0.1.
            height = FloorPlan.DefaultHeight;
            gameObject.layer = LayerMask.NameToLayer(typeof(Ceiling).Name);
            // 初始化天花板贴图

            DefaultTexture = DefaultResources.CeilingTexture;

        }

        // 显示模式0 2d测量 1 3d测量 2 3d漫游(默认) 3 3d俯视
        public override void ShowBody(int showMode)
        {

            Renderer render = cacheRenderer;
            if (render != null)
            {
                // When shown, the ceiling is hidden in modes 1 and 3 and opaque otherwise. When
                // not shown, it is also hidden in mode 0 and drawn half transparent in any
                // remaining mode.
                if (StateShow)
                {
                    if ((showMode == 1) || (showMode == 3))
                    {
                        render.enabled = false;
                    }
                    else
                    {
                        render.enabled = true;
                        // Material, texture and UV transform are reassigned only when the material
                        // differs, so repeated calls in the same mode skip them.
                        if (render.material != DefaultResources.FloorMaterial)
                        {
                            render.material = DefaultResources.FloorMaterial;
                            render.material.mainTexture = texture;
                            FlushUVTransformToShader();
                        }
                    }
                }
                else
                {
                    if ((showMode == 0) || (showMode == 1) || (showMode == 3))   //2d new add
                    {
                        render.enabled = false;
                    }
                    else
                    {
                        render.enabled = true;
                        if (render.material != DefaultResources.FloorTransMaterial)
                        {
                            render.material = DefaultResources.FloorTransMaterial;
                            // Alpha is written into the stored color field before it is applied,
                            // so the field keeps 0.5 afterwards.
                            color.a = 0.5f;
                            render.material.color = color;
                            render.material.mainTexture = texture;
                            FlushUVTransformToShader();
                        }
                    }
                }

                // 2 为 Ignore Raycast 层
                gameObject.layer = render.enabled ? LayerMask.NameToLayer("Ceiling")
                   : 2;
            }

        }

        /// <summary>
        /// Unlike ShowBody, this sets visibility directly and changes neither material nor layer.
        /// </summary>
        public void SimpleShow(bool show)
        {
            Renderer render = cacheRenderer;
            if (render != null)
            {
                render.enabled = show;
            }
            PickEnabled = show;
        }
        public override void SetPickEnabled(bool bEnable)
        {
            base.SetPickEnabled(bEnable);
            // Matches ShowBody: a ceiling that can't be picked leaves the Ceiling layer and goes
            // to layer 2, so raycasts pass through it.
            gameObject.layer = bEnable ? LayerMask.NameToLayer("Ceiling")
                : 2;
        }

    }

}

/*
 * Turns the floor surface into a roof with its own defaults: a 2×2 tile, a height just below the
 * floor plan's height, the roof texture and the "Roof" layer. CreateMesh builds only the top
 * surface, without the bottom child. ShowBody also hides a shown roof in mode 1 and keeps the
 * layer matched to the renderer, so hidden roofs are not raycast.
 */
using UnityEngine;

///屋顶
namespace Dranonor
{
    public class Roof : Floor
    {
        /// <summary>
        /// Hides Floor.DefaultBlockSize. GetDefaultBlockSize and BuildParam return this value for
        /// roofs.
        /// </summary>
        public static Vector2 DefaultBlockSize = new Vector2(2, 2);
        public override string Cls
        {
            get { return "Roof"; }
        }
        public override int ClsID
        {
            get { return ObjectFactory.CLSID_ROOF; }
        }

        public override string TagString
        {
            get
            {
                return "Roof";
            }
        }

        protected override Texture2D GetDefaultTexture()
        {
            return DefaultTexture;
        }

        protected override float GetDefaultHeight()
        {
            // Needs a Room parent inside a FloorPlan. For example, a floor plan height of 3 gives
            // a roof height of 2.9.
            FloorPlan floorPlan = GetRoom().ParentObject as FloorPlan;
            return floorPlan.Height - 0.1f;
        }

        protected override Vector2 GetDefaultBlockSize()
        {
            return Roof.DefaultBlockSize;
        }

        public override void BuildParam()
        {
            this.TextureBundleID = string.Empty;
            this.BlockSize = Roof.DefaultBlockSize;
            this.height = GetDefaultHeight();
            this.blockAngle = 0;
            this.blockOffset = Vector2.zero;
            // A roof created with no current building (mode 0) starts hidden; otherwise it starts
            // shown.
            int mode = GetTempShow();
            if (mode == 0)
            {
                this.showState = false;
            }
            else
            {
                this.showState = true;
            }
        }
        //创建网格
        public override void CreateMesh(Vector3[] vertices, Vector3[] normals, Vector2[] uvs, int[] tris)
        {
            Vector2[] uvscale = (Vector2[])uvs.Clone();
            for (int i = 0; i < uvscale.Length; i++)
            {
                uvscale[i].x = uvscale[i].x / blockSize.x;
                uvscale[i].y = uvscale[i].y / blockSize.y;
            }
            CreateMesh(vertices, normals, uvscale, tris, this.gameObject, texture);
            this.cacheRenderer = this.gameObject.GetComponent<MeshRenderer>();
        }
        private void Awake()
        {
            bundleID = string.Empty;
            blockSize = GetDefaultBlockSize();
            // Uses FloorPlan.DefaultHeight rather than GetDefaultHeight, which would read the
            // parent floor plan.
            height = FloorPlan.DefaultHeight;
            this.gameObject.layer = LayerMask.NameToLayer("Roof");
            DefaultTexture = DefaultResources.RoofTexture;
        }
        /// <summary>
        /// Compared with Floor, a shown roof is also hidden in mode 1, the current floor plan
        /// without the temporary-show toggle.
        /// </summary>
        public override void ShowBody(int showMode)
        {
            var renderer = this.cacheRenderer;
            if (renderer != null)
            {
                if (StateShow)
                {
                    if (showMode == 1 || showMode == 3)
                    {
                        renderer.enabled = false;
                    }
                    else
                    {
                        renderer.enabled = true;

                        if (renderer.material != DefaultResources.FloorMaterial)
                        {
                            renderer.material = DefaultResources.FloorMaterial;
                            renderer.material.mainTexture = texture;
                            FlushUVTransformToShader();
                        }
                    }

                }
                else
                {
                    if (showMode == 0 || showMode == 1 || showMode == 3)
                    {
                        renderer.enabled = false;
                    }
                    else
                    {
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

                // Keeps raycast picking in step with visibility: an enabled roof is on "Roof", a
                // disabled one on "Ignore Raycast".
                this.gameObject.layer = renderer.enabled ? LayerMask.NameToLayer("Roof") : LayerMask.NameToLayer("Ignore Raycast");

            }
        }

        /// <summary>
        /// Uses the new modifier, so calls made through a Floor reference reach Floor.SimpleShow
        /// instead.
        /// </summary>
        public void SimpleShow(bool show)
        {
            var renderer = this.cacheRenderer;
            if (renderer != null)
            {
                renderer.enabled = show;
            }
            PickEnabled = show;
        }

        public override void SetPickEnabled(bool bEnable)
        {
            base.SetPickEnabled(bEnable);

            this.gameObject.layer = bEnable ? LayerMask.NameToLayer("Roof") : LayerMask.NameToLayer("Ignore Raycast");
        }

    }
}

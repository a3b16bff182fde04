// Base of the lofted objects (Loft, Route, PipeLine, LeakWaterLine): the section extruded along the path into one mesh.
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// Holds the path, section, colour, texture and tiling; Build adds the mesh components, and
    /// Extrude turns the current path and section into one mesh that the filter and the collider
    /// share.
    /// </summary>
    public abstract class BaseLoft : BaseObject
    {
        /// <summary>
        /// 路径点（相对于transform.position）
        /// </summary>
        protected List<Vector3> mPathPoints = new List<Vector3>();
        /// <summary>
        /// 截面点
        /// </summary>
        protected List<Vector2> mSectionPoints = new List<Vector2>();
        /// <summary>
        /// 主体贴图一次重复的长宽（米）
        /// </summary>
        protected Vector2 mBodyMatScale = new Vector2(1, 1);
        /// <summary>
        /// Tint given to every material that Extrude creates, and to every current material when
        /// SetColor runs after a build.
        /// </summary>
        protected Color mColor = Color.white;
        protected Texture mTex = null;
        protected Material bodyMat = null;
        /// <summary>
        /// Set only by a finished Extrude; until then SetColor, SetTexture and SetBodyMatScale just
        /// store their values for the next extrusion.
        /// </summary>
        protected bool mBuildedFlag = false;
        protected Mesh mMesh = null;

        public List<Vector3> PathPoints
        {
            get { return mPathPoints; }
        }

        public virtual List<Vector2> SectionPoints
        {
            get { return mSectionPoints; }
            set { mSectionPoints = value; }
        }

        public virtual void SetColor(Color color)
        {
            mColor = color;
            if (mBuildedFlag)
            {
                Material[] mats = GetComponent<MeshRenderer>().materials;
                for (int i = 0; i < mats.Length; ++i)
                {
                    mats[i].color = color;
                }
            }
        }

        public Color GetColor()
        {
            return mColor;
        }

        public void SetTexture(Texture tex)
        {
            mTex = tex;
            if (mBuildedFlag)
            {
                // Only material 0, the body, takes the texture.
                GetComponent<MeshRenderer>().materials[0].mainTexture = tex;
            }
        }

        public void SetBodyMatScale(Vector2 scale)
        {
            mBodyMatScale = scale;
            if (mBuildedFlag)
            {
                // The tiling goes into the mesh's UVs, so a built loft is extruded again to apply
                // it.
                Extrude();
            }
        }

        public override void Build()
        {
            // The missing MeshFilter marks the first call, so later builds keep the existing
            // components and the renderer's visibility.
            if (GetComponent<MeshFilter>() == null)
            {
                gameObject.AddComponent<MeshFilter>();
                gameObject.AddComponent<MeshRenderer>().enabled = isShown;
                gameObject.AddComponent<MeshCollider>();
            }
            // A path of one point or none leaves no mesh and the loft unbuilt.
            if (mPathPoints.Count > 1)
            {
                Draw();
            }
        }

        public virtual void Draw()
        {
            Extrude();
        }

        /// <summary>
        /// 截面沿路径放样，生成网格（主体、起始封盖、结束封盖三个子网格）
        /// </summary>
        protected void Extrude()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            // A section of fewer than three points gives no new mesh and leaves any previous one
            // in place.
            if (filter == null || mSectionPoints.Count < 3)
            {
                return;
            }
            List<Vector3> path = new List<Vector3>();
            for (int i = 0; i < mPathPoints.Count; ++i)
            {
                // Each stored offset is added to the world position and brought back into local
                // space, which undoes the object's rotation and scale.
                Vector3 p = transform.InverseTransformPoint(transform.position + mPathPoints[i]);
                // Consecutive points closer than 1e-5 m are dropped, so (0,0,0), (0,0,0), (1,0,0)
                // extrude as two points.
                if (path.Count == 0 || (p - path[path.Count - 1]).sqrMagnitude > 1e-10f)
                {
                    path.Add(p);
                }
            }
            if (path.Count < 2)
            {
                return;
            }
            Mesh mesh = new Mesh();
            mesh.name = name;
            // A zero or negative tiling length falls back to one metre a repeat.
            float u = mBodyMatScale.x > 0 ? mBodyMatScale.x : 1;
            float v = mBodyMatScale.y > 0 ? mBodyMatScale.y : 1;
            LoftAlgorithm.extuder(ref mesh, mSectionPoints, path, true, false, false, true, 0, 1, 2, u, v, 1, 1, 1, 1, false, 0, 0);
            mesh.RecalculateBounds();
            mMesh = mesh;
            filter.sharedMesh = mesh;
            // The collider shares the mesh, so picking follows the new shape.
            MeshCollider collider = GetComponent<MeshCollider>();
            if (collider != null)
            {
                collider.sharedMesh = mesh;
            }

            MeshRenderer render = GetComponent<MeshRenderer>();
            // Materials are remade only when their count differs from the submesh count, so a
            // re-extrusion keeps the existing materials and their colours; new ones copy bodyMat,
            // or else use Diffuse.
            if (render.sharedMaterials == null || render.sharedMaterials.Length != mesh.subMeshCount)
            {
                Material[] mats = new Material[mesh.subMeshCount];
                for (int i = 0; i < mats.Length; ++i)
                {
                    mats[i] = bodyMat != null ? new Material(bodyMat) : new Material(Shader.Find("Diffuse"));
                    mats[i].color = mColor;
                }
                render.materials = mats;
            }
            render.materials[0].mainTexture = mTex;
            mBuildedFlag = true;
        }
    }
}

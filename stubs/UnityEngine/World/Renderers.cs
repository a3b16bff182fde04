// Stand-in for UnityEngine.MeshFilter, Renderer, MeshRenderer, LineRenderer, TextMesh, TextAlignment (Unity engine): components that keep what would be drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        Mesh mMesh;

        public Mesh sharedMesh { get { return mMesh; } set { mMesh = value; } }

        public Mesh mesh
        {
            get
            {
                if (mMesh == null)
                {
                    mMesh = new Mesh();
                    mMesh.mOwner = this;
                }
                else if (!ReferenceEquals(mMesh.mOwner, this))
                {
                    mMesh = mMesh.Copy();
                    mMesh.mOwner = this;
                }
                return mMesh;
            }
            set { mMesh = value; }
        }
    }

    public class Renderer : Component
    {
        Material[] mMaterials = new Material[0];
        bool mEnabled = true;

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
            set
            {
                if (mMaterials.Length == 0)
                {
                    mMaterials = new Material[1];
                }
                mMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mMaterials.Clone(); }
            set { mMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        Material Own(int i)
        {
            Material m = mMaterials[i];
            if (m != null && !ReferenceEquals(m.mOwner, this))
            {
                m = new Material(m);
                m.name = mMaterials[i].name + " (Instance)";
                m.mOwner = this;
                mMaterials[i] = m;
            }
            return m;
        }

        public Material material
        {
            get { return mMaterials.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mMaterials.Length; i++)
                {
                    Own(i);
                }
                return (Material[])mMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }

        internal virtual Bounds LocalBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds();
        }

        public Bounds bounds
        {
            get { return WorldMath.TransformBounds(WorldMath.LocalToWorld(transform), LocalBounds()); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] mPositions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return mPositions.Length; }
            set { Array.Resize(ref mPositions, Math.Max(0, value)); }
        }

        public void SetVertexCount(int count) { positionCount = count; }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < mPositions.Length)
            {
                mPositions[index] = position;
            }
        }

        public Vector3 GetPosition(int index) { return mPositions[index]; }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, mPositions, Math.Min(positions.Length, mPositions.Length));
        }

        /// <summary>
        /// This stub always moves the positions by the transform, even with useWorldSpace on. Unity
        /// takes world-space positions as they stand when it works out a line's bounds.
        /// </summary>
        internal override Bounds LocalBounds()
        {
            if (mPositions.Length == 0)
            {
                return new Bounds();
            }
            Bounds b = new Bounds(mPositions[0], Vector3.zero);
            foreach (Vector3 p in mPositions)
            {
                b.Encapsulate(p);
            }
            return b;
        }
    }

    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public Font font { get; set; }
        public Color color { get; set; } = Color.white;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public float characterSize { get; set; } = 1f;
    }
}

// Stand-in for UnityEngine.Mesh and MeshTopology (Unity engine): vertex and index data with bounds and normals computed for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }

    public sealed class Mesh : Object
    {
        internal Vector3[] mVertices = new Vector3[0];
        Vector3[] mNormals = new Vector3[0];
        Vector2[] mUv = new Vector2[0];
        Vector2[] mUv2 = new Vector2[0];
        Color[] mColors = new Color[0];
        List<int[]> mIndices = new List<int[]> { new int[0] };
        List<MeshTopology> mTopology = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds mBounds;
        internal object mOwner;

        public Mesh()
        {
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.mVertices = mVertices;
            m.mNormals = mNormals;
            m.mUv = mUv;
            m.mUv2 = mUv2;
            m.mColors = mColors;
            m.mBounds = mBounds;
            m.mIndices = new List<int[]>(mIndices);
            m.mTopology = new List<MeshTopology>(mTopology);
            m.name = name + " Instance";
            return m;
        }

        static T[] Dup<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices
        {
            get { return Dup(mVertices); }
            set
            {
                mVertices = Dup(value);
                RecalculateBounds();
            }
        }

        public int vertexCount { get { return mVertices.Length; } }
        public Vector3[] normals { get { return Dup(mNormals); } set { mNormals = Dup(value); } }
        public Vector2[] uv { get { return Dup(mUv); } set { mUv = Dup(value); } }
        public Vector2[] uv2 { get { return Dup(mUv2); } set { mUv2 = Dup(value); } }
        public Color[] colors { get { return Dup(mColors); } set { mColors = Dup(value); } }

        public Bounds bounds { get { return mBounds; } set { mBounds = value; } }

        public int subMeshCount
        {
            get { return mIndices.Count; }
            set
            {
                mIndices = new List<int[]>(mIndices);
                mTopology = new List<MeshTopology>(mTopology);
                while (mIndices.Count < value)
                {
                    mIndices.Add(new int[0]);
                    mTopology.Add(MeshTopology.Triangles);
                }
                if (value >= 0 && mIndices.Count > value)
                {
                    mIndices.RemoveRange(value, mIndices.Count - value);
                    mTopology.RemoveRange(value, mTopology.Count - value);
                }
            }
        }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                for (int i = 0; i < mIndices.Count; i++)
                {
                    all.AddRange(TrianglesOf(i));
                }
                return all.ToArray();
            }
            set
            {
                mIndices = new List<int[]> { Dup(value) };
                mTopology = new List<MeshTopology> { MeshTopology.Triangles };
                RecalculateBounds();
            }
        }

        int[] TrianglesOf(int submesh)
        {
            int[] idx = mIndices[submesh];
            if (mTopology[submesh] == MeshTopology.Triangles)
            {
                return idx;
            }
            if (mTopology[submesh] != MeshTopology.Quads)
            {
                return new int[0];
            }
            List<int> t = new List<int>();
            for (int i = 0; i + 3 < idx.Length; i += 4)
            {
                t.AddRange(new[] { idx[i], idx[i + 1], idx[i + 2], idx[i], idx[i + 2], idx[i + 3] });
            }
            return t.ToArray();
        }

        void CheckSubmesh(int submesh)
        {
            if (submesh < 0 || submesh >= mIndices.Count)
            {
                throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
            }
        }

        public int[] GetTriangles(int submesh)
        {
            CheckSubmesh(submesh);
            return Dup(TrianglesOf(submesh));
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            SetIndices(triangles, MeshTopology.Triangles, submesh);
        }

        public int[] GetIndices(int submesh)
        {
            CheckSubmesh(submesh);
            return Dup(mIndices[submesh]);
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            CheckSubmesh(submesh);
            mIndices = new List<int[]>(mIndices);
            mTopology = new List<MeshTopology>(mTopology);
            mIndices[submesh] = Dup(indices);
            mTopology[submesh] = topology;
        }

        public void Clear()
        {
            mVertices = new Vector3[0];
            mNormals = new Vector3[0];
            mUv = new Vector2[0];
            mUv2 = new Vector2[0];
            mColors = new Color[0];
            mIndices = new List<int[]> { new int[0] };
            mTopology = new List<MeshTopology> { MeshTopology.Triangles };
            mBounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (mVertices.Length == 0)
            {
                mBounds = new Bounds();
                return;
            }
            Vector3 min = mVertices[0], max = mVertices[0];
            foreach (Vector3 v in mVertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            mBounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[mVertices.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = mVertices[t[i]], b = mVertices[t[i + 1]], c = mVertices[t[i + 2]];
                Vector3 f = Vector3.Cross(b - a, c - a);
                n[t[i]] += f;
                n[t[i + 1]] += f;
                n[t[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = n[i].normalized;
            }
            mNormals = n;
        }

        /// <summary>
        /// MarkDynamic does nothing in this stub, unlike Unity, which gives the mesh buffers for
        /// frequent updates.
        /// </summary>
        public void MarkDynamic()
        {
        }

        /// <summary>
        /// Optimize leaves vertex and index order unchanged in this stub, unlike Unity, which
        /// reorders them for rendering.
        /// </summary>
        public void Optimize()
        {
        }
    }
}

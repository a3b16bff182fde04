// Stand-in for UnityEngine.Bounds (Unity engine): axis-aligned box by center and extents.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        Vector3 mCenter;
        Vector3 mExtents;

        public Bounds(Vector3 center, Vector3 size)
        {
            mCenter = center;
            mExtents = size * 0.5f;
        }

        public Vector3 center { get { return mCenter; } set { mCenter = value; } }
        public Vector3 extents { get { return mExtents; } set { mExtents = value; } }
        public Vector3 size { get { return mExtents * 2f; } set { mExtents = value * 0.5f; } }
        public Vector3 min { get { return mCenter - mExtents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return mCenter + mExtents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            mExtents = (max - min) * 0.5f;
            mCenter = min + mExtents;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public void Expand(float amount)
        {
            mExtents += new Vector3(amount, amount, amount) * 0.5f;
        }

        public void Expand(Vector3 amount)
        {
            mExtents += amount * 0.5f;
        }

        public bool Contains(Vector3 p)
        {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }

        public bool Intersects(Bounds o)
        {
            Vector3 a = min, b = max, oa = o.min, ob = o.max;
            return a.x <= ob.x && b.x >= oa.x && a.y <= ob.y && b.y >= oa.y && a.z <= ob.z && b.z >= oa.z;
        }

        /// <summary>
        /// Not part of Unity's public Bounds API: a slab test of the ray o + t*d against the box
        /// from bmin to bmax that keeps the latest entry distance and the axis it came from. For
        /// example, o=(0,0,-5), d=(0,0,1) and a box of ±1 give tHit 4 and normal (0,0,-1). When the
        /// origin is already inside, it reports tHit 0 and the reversed direction as the normal.
        /// </summary>
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 bmin, Vector3 bmax, out float tHit, out Vector3 normal)
        {
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axisNear = -1;
            float signNear = 0f;
            tHit = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < bmin[i] || o[i] > bmax[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (bmin[i] - o[i]) / d[i];
                float t2 = (bmax[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                    s = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    axisNear = i;
                    signNear = s;
                }
                tFar = Math.Min(tFar, t2);
                if (tNear > tFar)
                {
                    return false;
                }
            }
            if (tFar < 0f)
            {
                return false;
            }
            if (tNear < 0f || axisNear < 0)
            {
                tHit = 0f;
                normal = -d.normalized;
                return true;
            }
            tHit = tNear;
            normal[axisNear] = signNear;
            return true;
        }

        public static bool operator ==(Bounds a, Bounds b) { return a.mCenter == b.mCenter && a.mExtents == b.mExtents; }
        public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
        public override bool Equals(object other) { return other is Bounds && this == (Bounds)other; }
        public override int GetHashCode() { return mCenter.GetHashCode() ^ (mExtents.GetHashCode() << 2); }

        public override string ToString()
        {
            return "Center: " + mCenter.ToString() + ", Extents: " + mExtents.ToString();
        }
    }
}

/*
 * Double-precision 3D vector with the few arithmetic operators the geometry code needs, conversion
 * to and from Unity's float Vector3, and value equality that compares the three components
 * exactly.
 */
using System;
using UnityEngine;

// A point in double precision for the room and polygon algorithms; a value type compared by value.
public struct DVector3 : IEquatable<DVector3>
{
    public double x;
    public double y;
    public double z;

    public DVector3(double x, double y, double z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public DVector3(Vector3 v)
        : this(v.x, v.y, v.z)
    {
    }

    public static DVector3 zero
    {
        get { return new DVector3(0, 0, 0); }
    }

    public Vector3 ToVector3()
    {
        // Each component is narrowed to float, so digits beyond float precision are lost on the
        // way back to Unity.
        return new Vector3((float)x, (float)y, (float)z);
    }

    public static DVector3 operator +(DVector3 a, DVector3 b)
    {
        return new DVector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static DVector3 operator +(DVector3 a, Vector3 b)
    {
        return new DVector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static DVector3 operator -(DVector3 a, DVector3 b)
    {
        return new DVector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static DVector3 operator /(DVector3 a, double d)
    {
        // Dividing by zero follows IEEE rules and yields infinities or NaN rather than throwing.
        return new DVector3(a.x / d, a.y / d, a.z / d);
    }

    public static bool operator ==(DVector3 a, DVector3 b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(DVector3 a, DVector3 b)
    {
        return !a.Equals(b);
    }

    public bool Equals(DVector3 other)
    {
        // Exact comparison with no tolerance: values that differ only by rounding are unequal, and
        // a component holding NaN makes a vector unequal even to itself.
        return x == other.x && y == other.y && z == other.z;
    }

    public override bool Equals(object obj)
    {
        return obj is DVector3 && Equals((DVector3)obj);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(x, y, z);
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ", " + z + ")";
    }
}

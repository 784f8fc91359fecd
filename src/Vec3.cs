/*
 * A small 3D float vector used for positions, velocities and sizes, with component-wise add and
 * subtract, scaling by a number on its right, and length; as a struct it is copied on every
 * assignment.
 */
using System;

namespace MonsterRunner3D
{
    public struct Vec3
    {
        public float X, Y, Z;

        public Vec3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vec3 operator +(Vec3 a, Vec3 b) { return new Vec3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vec3 operator -(Vec3 a, Vec3 b) { return new Vec3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vec3 operator *(Vec3 a, float k) { return new Vec3(a.X * k, a.Y * k, a.Z * k); }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public Vec3 Normalize()
        {
            // A zero vector gives 1/0, which is infinity, times 0, so every component comes out
            // NaN.
            return this * (1f / Length());
        }
    }
}

// Stand-in for UnityEngine.Matrix4x4: the affine part a transform's local-to-world matrix needs
// (TRS builds translate * rotate * scale; MultiplyPoint3x4 applies it to a point).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        // Row-major names as in Unity (mRowColumn); the bottom row of an affine matrix is 0 0 0 1.
        internal float m00, m01, m02, m03;
        internal float m10, m11, m12, m13;
        internal float m20, m21, m22, m23;
        internal float m30, m31, m32, m33;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
            float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
            float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
            Matrix4x4 m;
            m.m00 = (1f - 2f * (yy + zz)) * s.x;
            m.m01 = 2f * (xy - wz) * s.y;
            m.m02 = 2f * (xz + wy) * s.z;
            m.m03 = pos.x;
            m.m10 = 2f * (xy + wz) * s.x;
            m.m11 = (1f - 2f * (xx + zz)) * s.y;
            m.m12 = 2f * (yz - wx) * s.z;
            m.m13 = pos.y;
            m.m20 = 2f * (xz - wy) * s.x;
            m.m21 = 2f * (yz + wx) * s.y;
            m.m22 = (1f - 2f * (xx + yy)) * s.z;
            m.m23 = pos.z;
            m.m30 = 0f;
            m.m31 = 0f;
            m.m32 = 0f;
            m.m33 = 1f;
            return m;
        }

        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(
                m00 * point.x + m01 * point.y + m02 * point.z + m03,
                m10 * point.x + m11 * point.y + m12 * point.z + m13,
                m20 * point.x + m21 * point.y + m22 * point.z + m23);
        }
    }
}

// Stand-in for UnityEngine.Quaternion (Unity is not available here): the members this project calls, with Unity's semantics.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Unity's Euler order: a rotation of z degrees about Z, then x about X, then y about Y (q = qy * qx * qz).
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * (Math.PI / 360.0), hy = y * (Math.PI / 360.0), hz = z * (Math.PI / 360.0);
            double sx = Math.Sin(hx), cx = Math.Cos(hx), sy = Math.Sin(hy), cy = Math.Cos(hy), sz = Math.Sin(hz), cz = Math.Cos(hz);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
                if (n > 1e-20) { qx /= n; qy /= n; qz /= n; qw /= n; }
                double m00 = 1 - 2 * (qy * qy + qz * qz), m01 = 2 * (qx * qy - qw * qz), m02 = 2 * (qx * qz + qw * qy);
                double m10 = 2 * (qx * qy + qw * qz), m11 = 1 - 2 * (qx * qx + qz * qz), m12 = 2 * (qy * qz - qw * qx);
                double m22 = 1 - 2 * (qx * qx + qy * qy);
                double ex, ey, ez;
                if (m12 > -0.999998 && m12 < 0.999998)
                {
                    ex = Math.Asin(-m12);
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else if (m12 <= -0.999998)
                {
                    ex = Math.PI / 2; ey = Math.Atan2(m01, m00); ez = 0;   // gimbal lock: only y - z is defined, z is set to 0
                }
                else
                {
                    ex = -Math.PI / 2; ey = Math.Atan2(-m01, m00); ez = 0; // gimbal lock: only y + z is defined, z is set to 0
                }
                return new Vector3(Deg0To360(ex), Deg0To360(ey), Deg0To360(ez));
            }
            set => this = Euler(value);
        }
        static float Deg0To360(double rad)
        {
            double d = rad * (180.0 / Math.PI);
            if (d < 0) d += 360.0;
            if (d >= 360.0) d -= 360.0;
            float f = (float)d;
            return f >= 360f ? 0f : f;
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double ax = axis.x, ay = axis.y, az = axis.z;
            double mag = Math.Sqrt(ax * ax + ay * ay + az * az);
            if (mag < 1e-6) return identity;
            double half = angle * (Math.PI / 360.0), s = Math.Sin(half) / mag;
            return new Quaternion((float)(ax * s), (float)(ay * s), (float)(az * s), (float)Math.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double fx = forward.x, fy = forward.y, fz = forward.z;
            double fm = Math.Sqrt(fx * fx + fy * fy + fz * fz);
            if (fm < 1e-5) return identity; // Unity logs "Look rotation viewing vector is zero"
            fx /= fm; fy /= fm; fz /= fm;
            double ux = upwards.x, uy = upwards.y, uz = upwards.z;
            double rx = uy * fz - uz * fy, ry = uz * fx - ux * fz, rz = ux * fy - uy * fx; // right = up x forward
            double rm = Math.Sqrt(rx * rx + ry * ry + rz * rz);
            if (rm < 1e-5) return FromToRotation(Vector3.forward, new Vector3((float)fx, (float)fy, (float)fz));
            rx /= rm; ry /= rm; rz /= rm;
            double vx = fy * rz - fz * ry, vy = fz * rx - fx * rz, vz = fx * ry - fy * rx;  // up' = forward x right
            return FromMatrix(rx, vx, fx, ry, vy, fy, rz, vz, fz);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            double ax = fromDirection.x, ay = fromDirection.y, az = fromDirection.z;
            double bx = toDirection.x, by = toDirection.y, bz = toDirection.z;
            double am = Math.Sqrt(ax * ax + ay * ay + az * az), bm = Math.Sqrt(bx * bx + by * by + bz * bz);
            if (am < 1e-5 || bm < 1e-5) return identity;
            ax /= am; ay /= am; az /= am; bx /= bm; by /= bm; bz /= bm;
            double c = ax * bx + ay * by + az * bz;
            double kx = ay * bz - az * by, ky = az * bx - ax * bz, kz = ax * by - ay * bx;
            double s = Math.Sqrt(kx * kx + ky * ky + kz * kz);
            if (c > 0.999999) return identity;
            if (c < -0.999999 || s < 1e-9)
            {
                // opposite directions: half a turn about an axis perpendicular to 'from' (taken against its smallest component)
                double px = Math.Abs(ax), py = Math.Abs(ay), pz = Math.Abs(az);
                double ex = 0, ey = 0, ez = 0;
                if (px < py) { if (px < pz) ex = 1; else ez = 1; } else { if (py < pz) ey = 1; else ez = 1; }
                kx = ey * az - ez * ay; ky = ez * ax - ex * az; kz = ex * ay - ey * ax;
                s = Math.Sqrt(kx * kx + ky * ky + kz * kz);
                kx /= s; ky /= s; kz /= s;
                c = -1; s = 0;
            }
            else { kx /= s; ky /= s; kz /= s; }
            double t = 1 - c;
            return FromMatrix(
                c + t * kx * kx, t * kx * ky - s * kz, t * kx * kz + s * ky,
                t * kx * ky + s * kz, c + t * ky * ky, t * ky * kz - s * kx,
                t * kx * kz - s * ky, t * ky * kz + s * kx, c + t * kz * kz);
        }

        // Rotation matrix (row-major m[row][col]) to quaternion: w >= 0 when the trace is positive, else the largest diagonal term is positive.
        static Quaternion FromMatrix(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22)
        {
            double trace = m00 + m11 + m22, qx, qy, qz, qw;
            if (trace > 0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2;
                qw = 0.25 * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s;
            }
            else
            {
                int i = 0;
                if (m11 > m00) i = 1;
                if (m22 > (i == 0 ? m00 : m11)) i = 2;
                if (i == 0)
                {
                    double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2;
                    qx = 0.25 * s; qw = (m21 - m12) / s; qy = (m01 + m10) / s; qz = (m02 + m20) / s;
                }
                else if (i == 1)
                {
                    double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2;
                    qy = 0.25 * s; qw = (m02 - m20) / s; qx = (m01 + m10) / s; qz = (m12 + m21) / s;
                }
                else
                {
                    double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2;
                    qz = 0.25 * s; qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s;
                }
            }
            double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            return new Quaternion((float)(qx / n), (float)(qy / n), (float)(qz / n), (float)(qw / n));
        }

        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            return mag < Mathf.Epsilon ? identity : new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        // Lerp/Slerp take the short way round (b is negated when the dot product is negative) and return a unit quaternion.
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            var r = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
            return Normalize(r);
        }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            double ax = a.x, ay = a.y, az = a.z, aw = a.w, bx = b.x, by = b.y, bz = b.z, bw = b.w;
            double na = Math.Sqrt(ax * ax + ay * ay + az * az + aw * aw), nb = Math.Sqrt(bx * bx + by * by + bz * bz + bw * bw);
            if (na < 1e-20 || nb < 1e-20) return LerpUnclamped(a, b, t);
            ax /= na; ay /= na; az /= na; aw /= na; bx /= nb; by /= nb; bz /= nb; bw /= nb;
            double dot = ax * bx + ay * by + az * bz + aw * bw;
            if (dot < 0) { bx = -bx; by = -by; bz = -bz; bw = -bw; dot = -dot; }
            double wa, wb;
            if (dot > 0.9999995) { wa = 1 - t; wb = t; }
            else
            {
                double theta = Math.Acos(dot), sin = Math.Sin(theta);
                wa = Math.Sin((1 - t) * theta) / sin; wb = Math.Sin(t * theta) / sin;
            }
            double rx = wa * ax + wb * bx, ry = wa * ay + wb * by, rz = wa * az + wb * bz, rw = wa * aw + wb * bw;
            double n = Math.Sqrt(rx * rx + ry * ry + rz * rz + rw * rw);
            return new Quaternion((float)(rx / n), (float)(ry / n), (float)(rz / n), (float)(rw / n));
        }

        public static Quaternion operator *(Quaternion l, Quaternion r) => new Quaternion(
            l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
            l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
            l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x,
            l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
                (xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
                (xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
        }

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        public override string ToString()
            => "(" + Mathf.Fmt(x, "F5") + ", " + Mathf.Fmt(y, "F5") + ", " + Mathf.Fmt(z, "F5") + ", " + Mathf.Fmt(w, "F5") + ")";
    }
}

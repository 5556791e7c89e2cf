// Stand-in for Unity's Quaternion: the members src (and the Transform stand-in) call, with Unity's semantics.
// Unity's conventions: left-handed axes, angles in degrees, Euler(x, y, z) rotates about Z, then X, then Y
// (q = qY * qX * qZ), q * v rotates v, and q1 * q2 applies q2 first.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion : IEquatable<Quaternion>
	{
		public const float kEpsilon = 0.000001f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Euler angles in degrees, each in [0, 360) (Unity lets values within 0.0057 degrees below 0 stay negative).
		public Vector3 eulerAngles
		{
			get { return MakePositive(ToEulerRad(this) * Mathf.Rad2Deg); }
			set { this = Euler(value); }
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Mathf.Deg2Rad * 0.5;
			double hy = y * Mathf.Deg2Rad * 0.5;
			double hz = z * Mathf.Deg2Rad * 0.5;
			Quaternion qX = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qY = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qZ = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qY * qX * qZ;
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		// Rotation of angle degrees around axis (identity for a zero axis).
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			if (axis.sqrMagnitude < 1e-20f)
			{
				return identity;
			}
			axis.Normalize();
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		// The rotation that turns fromDirection onto toDirection (the shortest arc).
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			// Rotation matrix after Moeller & Hughes, "Efficiently Building a Matrix to Rotate One Vector to Another".
			Vector3 from = fromDirection.normalized;
			Vector3 to = toDirection.normalized;
			if (from == Vector3.zero || to == Vector3.zero)
				return identity;
			float[,] m = new float[3, 3];
			float e = Vector3.Dot(from, to);
			if (Math.Abs(e) < 1f - kEpsilon)
			{
				Vector3 v = Vector3.Cross(from, to);
				float h = 1f / (1f + e);
				m[0, 0] = e + h * v.x * v.x;
				m[0, 1] = h * v.x * v.y - v.z;
				m[0, 2] = h * v.x * v.z + v.y;
				m[1, 0] = h * v.x * v.y + v.z;
				m[1, 1] = e + h * v.y * v.y;
				m[1, 2] = h * v.y * v.z - v.x;
				m[2, 0] = h * v.x * v.z - v.y;
				m[2, 1] = h * v.y * v.z + v.x;
				m[2, 2] = e + h * v.z * v.z;
			}
			else
			{
				// (Almost) parallel or opposite: reflect twice, through the axis least aligned with from.
				Vector3 ax = new Vector3(Math.Abs(from.x), Math.Abs(from.y), Math.Abs(from.z));
				Vector3 xAxis;
				if (ax.x < ax.y)
				{
					xAxis = ax.x < ax.z ? Vector3.right : Vector3.forward;
				}
				else
				{
					xAxis = ax.y < ax.z ? Vector3.up : Vector3.forward;
				}
				Vector3 u = xAxis - from;
				Vector3 v = xAxis - to;
				float c1 = 2f / Vector3.Dot(u, u);
				float c2 = 2f / Vector3.Dot(v, v);
				float c3 = c1 * c2 * Vector3.Dot(u, v);
				for (int i = 0; i < 3; i++)
				{
					for (int j = 0; j < 3; j++)
					{
						m[i, j] = -c1 * u[i] * u[j] - c2 * v[i] * v[j] + c3 * v[i] * u[j];
					}
					m[i, i] += 1f;
				}
			}
			return FromMatrix(m);
		}

		// The rotation whose forward (z) axis is forward and whose up (y) axis is as close to upwards as possible.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			if (forward.sqrMagnitude < 1e-20f)
			{
				// Unity logs "Look rotation viewing vector is zero" and returns identity.
				return identity;
			}
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1e-20f)
			{
				// upwards is parallel to forward: any up will do.
				return FromToRotation(Vector3.forward, f);
			}
			r.Normalize();
			Vector3 u = Vector3.Cross(f, r);
			float[,] m = new float[3, 3];
			for (int i = 0; i < 3; i++)
			{
				m[i, 0] = r[i];
				m[i, 1] = u[i];
				m[i, 2] = f[i];
			}
			return FromMatrix(m);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		// The angle in degrees between the two rotations.
		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return IsEqualUsingDot(dot) ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		}

		private static Quaternion Normalize(Quaternion q)
		{
			float mag = (float)Math.Sqrt(Dot(q, q));
			if (mag < Mathf.Epsilon)
			{
				return identity;
			}
			return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}

		// Interpolates (t clamped to [0, 1]) along the shorter way and normalises the result.
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			if (Dot(a, b) < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			Quaternion r = new Quaternion(
				a.x + (b.x - a.x) * t,
				a.y + (b.y - a.y) * t,
				a.z + (b.z - a.z) * t,
				a.w + (b.w - a.w) * t);
			return Normalize(r);
		}

		// Spherical interpolation (t clamped to [0, 1]) along the shorter way.
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			double dot = Dot(a, b);
			if (dot < 0.0)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			double ka;
			double kb;
			if (dot > 0.9995)
			{
				ka = 1.0 - t;
				kb = t;
			}
			else
			{
				double theta = Math.Acos(dot);
				double sinTheta = Math.Sin(theta);
				ka = Math.Sin((1.0 - t) * theta) / sinTheta;
				kb = Math.Sin(t * theta) / sinTheta;
			}
			Quaternion r = new Quaternion(
				(float)(a.x * ka + b.x * kb),
				(float)(a.y * ka + b.y * kb),
				(float)(a.z * ka + b.z * kb),
				(float)(a.w * ka + b.w * kb));
			return Normalize(r);
		}

		// lhs * rhs: rotating by the product is rotating by rhs first, then by lhs.
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		// Rotates point by rotation.
		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			Vector3 q = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 t = 2f * Vector3.Cross(q, point);
			return point + rotation.w * t + Vector3.Cross(q, t);
		}

		// As in Unity: equal when the dot product is above 1 - 1e-6 (so q and -q are not equal).
		public static bool operator ==(Quaternion lhs, Quaternion rhs)
		{
			return IsEqualUsingDot(Dot(lhs, rhs));
		}

		public static bool operator !=(Quaternion lhs, Quaternion rhs)
		{
			return !(lhs == rhs);
		}

		private static bool IsEqualUsingDot(float dot)
		{
			return dot > 1f - kEpsilon;
		}

		public override bool Equals(object other)
		{
			return other is Quaternion && Equals((Quaternion)other);
		}

		public bool Equals(Quaternion other)
		{
			return x == other.x && y == other.y && z == other.z && w == other.w;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}

		// Rotation matrix (m[row, column], columns = images of the x, y, z axes) to quaternion (Shoemake).
		private static Quaternion FromMatrix(float[,] m)
		{
			float[] q = new float[4];
			float trace = m[0, 0] + m[1, 1] + m[2, 2];
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f);
				q[3] = 0.5f * s;
				s = 0.5f / s;
				q[0] = (m[2, 1] - m[1, 2]) * s;
				q[1] = (m[0, 2] - m[2, 0]) * s;
				q[2] = (m[1, 0] - m[0, 1]) * s;
			}
			else
			{
				int i = 0;
				if (m[1, 1] > m[0, 0])
				{
					i = 1;
				}
				if (m[2, 2] > m[i, i])
				{
					i = 2;
				}
				int j = (i + 1) % 3;
				int k = (j + 1) % 3;
				float s = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1f);
				q[i] = 0.5f * s;
				s = 0.5f / s;
				q[3] = (m[k, j] - m[j, k]) * s;
				q[j] = (m[j, i] + m[i, j]) * s;
				q[k] = (m[k, i] + m[i, k]) * s;
			}
			return Normalize(new Quaternion(q[0], q[1], q[2], q[3]));
		}

		// Angles (radians) of the Z, X, Y decomposition: the rotation matrix is Ry * Rx * Rz.
		private static Vector3 ToEulerRad(Quaternion r)
		{
			Quaternion q = Normalize(r);
			double qx = q.x;
			double qy = q.y;
			double qz = q.z;
			double qw = q.w;
			double m12 = 2.0 * (qy * qz - qw * qx);
			double ex = Math.Asin(Math.Max(-1.0, Math.Min(1.0, -m12)));
			double ey;
			double ez;
			if (Math.Abs(m12) < 0.999999)
			{
				ey = Math.Atan2(2.0 * (qx * qz + qw * qy), 1.0 - 2.0 * (qx * qx + qy * qy));
				ez = Math.Atan2(2.0 * (qx * qy + qw * qz), 1.0 - 2.0 * (qx * qx + qz * qz));
			}
			else
			{
				// Gimbal lock (looking straight up or down): put all of the roll into y.
				ey = Math.Atan2(-2.0 * (qx * qz - qw * qy), 1.0 - 2.0 * (qy * qy + qz * qz));
				ez = 0.0;
			}
			return new Vector3((float)ex, (float)ey, (float)ez);
		}

		private static Vector3 MakePositive(Vector3 euler)
		{
			float negativeFlip = -0.0001f * Mathf.Rad2Deg;
			float positiveFlip = 360f + negativeFlip;
			for (int i = 0; i < 3; i++)
			{
				if (euler[i] < negativeFlip)
				{
					euler[i] += 360f;
				}
				else if (euler[i] > positiveFlip)
				{
					euler[i] -= 360f;
				}
				euler[i] += 0f; // turns -0 into 0
			}
			return euler;
		}
	}
}

// Stands in for Unity's Quaternion: rotations as unit quaternions, composed and applied as in
// Unity (Euler turns z, then x, then y; AngleAxis(90, up) turns forward to right).
namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			Vector3 n = axis.normalized;
			float h = angle * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(h));
		}

		public static Quaternion Euler(float x, float y, float z) {
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		// the angles Euler takes back to this rotation, each in [0, 360)
		public Vector3 eulerAngles {
			get {
				// rows of the rotation matrix that the angles are read from
				float m02 = 2 * (x * z + w * y), m12 = 2 * (y * z - w * x), m22 = 1 - 2 * (x * x + y * y);
				float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
				float cosX = Mathf.Sqrt(m10 * m10 + m11 * m11);
				float ex = Mathf.Atan2(-m12, cosX), ey, ez;
				if (cosX > 1e-4f) {
					ey = Mathf.Atan2(m02, m22);
					ez = Mathf.Atan2(m10, m11);
				} else {
					// looking straight up or down: y and z turn about the same axis, so z is 0
					float m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
					ey = Mathf.Atan2(-m20, m00);
					ez = 0;
				}
				return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float Wrap(float angle) {
			angle = Mathf.Repeat(angle, 360);
			return angle >= 360 ? 0 : angle;
		}

		// z looks along forward, x = cross(upwards, z), y = cross(z, x); a zero forward gives identity
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			if (forward.sqrMagnitude < 1e-10f) return identity;
			Vector3 vz = forward.normalized;
			Vector3 vx = Vector3.Cross(upwards, vz);
			// upwards along forward or zero: take world up, or for a vertical forward the up that
			// the shortest turn from forward gives
			if (vx.sqrMagnitude < 1e-10f) vx = Vector3.Cross(Mathf.Abs(vz.y) < 0.9999f ? Vector3.up : vz.y > 0 ? Vector3.back : Vector3.forward, vz);
			vx.Normalize();
			Vector3 vy = Vector3.Cross(vz, vx);
			return FromAxes(vx, vy, vz);
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		// the rotation whose matrix has the columns vx, vy, vz
		static Quaternion FromAxes(Vector3 vx, Vector3 vy, Vector3 vz) {
			float trace = vx.x + vy.y + vz.z;
			if (trace > 0) {
				float s = Mathf.Sqrt(trace + 1) * 2;
				return new Quaternion((vy.z - vz.y) / s, (vz.x - vx.z) / s, (vx.y - vy.x) / s, s / 4);
			}
			if (vx.x > vy.y && vx.x > vz.z) {
				float s = Mathf.Sqrt(1 + vx.x - vy.y - vz.z) * 2;
				return new Quaternion(s / 4, (vy.x + vx.y) / s, (vz.x + vx.z) / s, (vy.z - vz.y) / s);
			}
			if (vy.y > vz.z) {
				float s = Mathf.Sqrt(1 + vy.y - vx.x - vz.z) * 2;
				return new Quaternion((vy.x + vx.y) / s, s / 4, (vz.y + vy.z) / s, (vz.x - vx.z) / s);
			}
			float t = Mathf.Sqrt(1 + vz.z - vx.x - vy.y) * 2;
			return new Quaternion((vz.x + vx.z) / t, (vz.y + vy.z) / t, t / 4, (vx.y - vy.x) / t);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		// clamped t, the short way round, normalised
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			if (Dot(a, b) < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
		}

		// clamped t, the short way round, at an even turning rate
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			float dot = Dot(a, b);
			if (dot < 0) { dot = -dot; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
			if (dot > 0.9995f) return Lerp(a, b, t);
			float angle = Mathf.Acos(dot), sin = Mathf.Sin(angle);
			float wa = Mathf.Sin((1 - t) * angle) / sin, wb = Mathf.Sin(t * angle) / sin;
			return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
		}

		static Quaternion Normalize(Quaternion q) {
			float m = Mathf.Sqrt(Dot(q, q));
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		// (a * b) * v turns v by b, then by a
		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2 * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		// nearly the same rotation, as in Unity
		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
	}
}

using System;

/// <summary>
/// Mutable 3D vector in pitch metres: x along the pitch, y across, z up. Most static functions
/// take a trailing copy flag: true returns a new vector, false changes the first argument and
/// returns it.
/// </summary>
public class v3d
{
	public float vx;
	public float vy;
	public float vz;

	public v3d(float x, float y, float z) {
		vx = x; vy = y; vz = z;
	}

	/// <summary>
	/// 0 is x, 1 is y, 2 is z.
	/// </summary>
	public float this[int i] {
		get {
			switch (i) {
				case 0: return vx;
				case 1: return vy;
				case 2: return vz;
			}
			throw new IndexOutOfRangeException();
		}
		set {
			switch (i) {
				case 0: vx = value; break;
				case 1: vy = value; break;
				case 2: vz = value; break;
				default: throw new IndexOutOfRangeException();
			}
		}
	}

	static v3d dest(v3d a, bool copy) {
		if (copy) { return new v3d(a.vx, a.vy, a.vz); }
		return a;
	}

	public static v3d clone(v3d a) {
		return new v3d(a.vx, a.vy, a.vz);
	}

	public static void copy(v3d src, v3d dst) {
		dst.vx = src.vx; dst.vy = src.vy; dst.vz = src.vz;
	}

	public static void set(v3d v, float x, float y, float z) {
		v.vx = x; v.vy = y; v.vz = z;
	}

	public static v3d add(v3d a, v3d b, bool copy = false) {
		v3d r = dest(a, copy);
		r.vx += b.vx; r.vy += b.vy; r.vz += b.vz;
		return r;
	}

	/// <summary>
	/// a - b.
	/// </summary>
	public static v3d sub(v3d a, v3d b, bool copy = false) {
		v3d r = dest(a, copy);
		r.vx -= b.vx; r.vy -= b.vy; r.vz -= b.vz;
		return r;
	}

	public static v3d scale(v3d a, float s, bool copy = false) {
		v3d r = dest(a, copy);
		r.vx *= s; r.vy *= s; r.vz *= s;
		return r;
	}

	/// <summary>
	/// A zero vector stays zero.
	/// </summary>
	public static v3d normalize(v3d a, bool copy = false) {
		v3d r = dest(a, copy);
		float len = length(r);
		if (len > 0f) {
			r.vx /= len; r.vy /= len; r.vz /= len;
		}
		return r;
	}

	public static v3d negate(v3d a, bool copy = false) {
		v3d r = dest(a, copy);
		r.vx = -r.vx; r.vy = -r.vy; r.vz = -r.vz;
		return r;
	}

	/// <summary>
	/// a × b.
	/// </summary>
	public static v3d cross(v3d a, v3d b, bool copy = false) {
		float x = a.vy * b.vz - a.vz * b.vy;
		float y = a.vz * b.vx - a.vx * b.vz;
		float z = a.vx * b.vy - a.vy * b.vx;
		v3d r = dest(a, copy);
		r.vx = x; r.vy = y; r.vz = z;
		return r;
	}

	public static float dot(v3d a, v3d b) {
		return a.vx * b.vx + a.vy * b.vy + a.vz * b.vz;
	}

	public static float length(v3d a) {
		return MathF.Sqrt(a.vx * a.vx + a.vy * a.vy + a.vz * a.vz);
	}

	public static float lengthSquared(v3d a) {
		return a.vx * a.vx + a.vy * a.vy + a.vz * a.vz;
	}

	public static float getLengthXY(v3d a) {
		return MathF.Sqrt(a.vx * a.vx + a.vy * a.vy);
	}

	/// <summary>
	/// Scales x and y to the given horizontal length and keeps z. A vector with no horizontal part
	/// is left as it is.
	/// </summary>
	public static v3d setLengthXY(v3d a, float len, bool copy = false) {
		v3d r = dest(a, copy);
		float l = getLengthXY(r);
		if (l > 0f) {
			r.vx *= len / l; r.vy *= len / l;
		}
		return r;
	}

	public static float dist(v3d a, v3d b) {
		return MathF.Sqrt(distSquared(a, b));
	}

	public static float distSquared(v3d a, v3d b) {
		float x = a.vx - b.vx, y = a.vy - b.vy, z = a.vz - b.vz;
		return x * x + y * y + z * z;
	}

	public static float xyDistanceTo(v3d a, v3d b) {
		float x = a.vx - b.vx, y = a.vy - b.vy;
		return MathF.Sqrt(x * x + y * y);
	}

	public static v3d flattenZ(v3d a, bool copy = false) {
		v3d r = dest(a, copy);
		r.vz = 0f;
		return r;
	}

	/// <summary>
	/// Turns a position between world and a team's own pitch space: x and y times dir, z kept. It
	/// is its own inverse.
	/// </summary>
	public static v3d pitchPos(int dir, v3d a, bool copy = false) {
		v3d r = dest(a, copy);
		r.vx *= dir; r.vy *= dir;
		return r;
	}

	/// <summary>
	/// Counter-clockwise about z: (1, 0, 0) turned by +π/2 gives (0, 1, 0).
	/// </summary>
	public static v3d rotateXY(v3d a, float ang, bool copy = false) {
		float c = MathF.Cos(ang), s = MathF.Sin(ang);
		float x = a.vx * c - a.vy * s;
		float y = a.vx * s + a.vy * c;
		v3d r = dest(a, copy);
		r.vx = x; r.vy = y;
		return r;
	}

	/// <summary>
	/// Rotates in the x-z plane; a positive angle turns +x toward +z (the sign is a choice, no
	/// caller fixes it).
	/// </summary>
	public static v3d rotateXZ(v3d a, float ang, bool copy = false) {
		float c = MathF.Cos(ang), s = MathF.Sin(ang);
		float x = a.vx * c - a.vz * s;
		float z = a.vx * s + a.vz * c;
		v3d r = dest(a, copy);
		r.vx = x; r.vz = z;
		return r;
	}

	/// <summary>
	/// Tilts the horizontal part up by ang keeping its length: (x·cos, y·cos, lengthXY·sin).
	/// </summary>
	public static v3d rotateZ(v3d a, float ang, bool copy = false) {
		float c = MathF.Cos(ang);
		float z = getLengthXY(a) * MathF.Sin(ang);
		v3d r = dest(a, copy);
		r.vx *= c; r.vy *= c; r.vz = z;
		return r;
	}

	/// <summary>
	/// New vector with vz negated.
	/// </summary>
	public static v3d bounceZ(v3d a) {
		return new v3d(a.vx, a.vy, -a.vz);
	}

	/// <summary>
	/// New vector v reflected about the unit normal n: v - 2(v·n)n.
	/// </summary>
	public static v3d bounce(v3d v, v3d n) {
		float d = 2f * dot(v, n);
		return new v3d(v.vx - d * n.vx, v.vy - d * n.vy, v.vz - d * n.vz);
	}

	public static float degToRad(float deg) {
		return deg * MathF.PI / 180f;
	}

	/// <summary>
	/// Unsigned angle between a and b in radians, 0 when either has no length.
	/// </summary>
	public static float angleTo(v3d a, v3d b) {
		float l = length(a) * length(b);
		if (l == 0f) { return 0f; }
		float c = dot(a, b) / l;
		if (c > 1f) { c = 1f; }
		if (c < -1f) { c = -1f; }
		return MathF.Acos(c);
	}

	/// <summary>
	/// z of a × b: positive when b lies counter-clockwise of a.
	/// </summary>
	public static float xyDirectionTo(v3d a, v3d b) {
		return a.vx * b.vy - a.vy * b.vx;
	}

	/// <summary>
	/// New point: the point on the infinite line through p0 and p1 closest to c.
	/// </summary>
	public static v3d minPointToLine(v3d p0, v3d p1, v3d c) {
		v3d d = sub(p1, p0, true);
		float dd = dot(d, d);
		if (dd == 0f) { return clone(p0); }
		float t = dot(sub(c, p0, true), d) / dd;
		return add(scale(d, t, false), p0, false);
	}

	/// <summary>
	/// New point: the point on the segment a-b closest to p.
	/// </summary>
	public static v3d minPathToLine(v3d p, v3d a, v3d b) {
		v3d d = sub(b, a, true);
		float dd = dot(d, d);
		if (dd == 0f) { return clone(a); }
		float t = dot(sub(p, a, true), d) / dd;
		if (t < 0f) { t = 0f; }
		if (t > 1f) { t = 1f; }
		return add(scale(d, t, false), a, false);
	}

	/// <summary>
	/// Sideways acceleration that bends a ball moving at |vel| so that, after d metres, it lies at
	/// the given angle off its start direction: offset d·tan(angle) = ½·a·(d/v)², so a =
	/// 2·v²·tan(angle)/d. Nothing pins this model; it is a choice.
	/// </summary>
	public static float angleToAccel(v3d vel, float d, float angle) {
		float v2 = lengthSquared(vel);
		return 2f * v2 * MathF.Tan(angle) / d;
	}
}

// Stand-in for the Lime engine: vectors, matrices, rectangles and number helpers.
using System;
using System.Collections.Generic;

namespace Lime
{
	public partial struct Vector2 : IEquatable<Vector2>
	{
		public float X;
		public float Y;
		public static readonly Vector2 Zero = new Vector2(0, 0);
		public static readonly Vector2 One = new Vector2(1, 1);
		public static readonly Vector2 Half = new Vector2(0.5f, 0.5f);
		public static readonly Vector2 Right = new Vector2(1, 0);
		public static readonly Vector2 Down = new Vector2(0, 1);
		public static readonly Vector2 NaN = new Vector2(float.NaN, float.NaN);
		public static readonly Vector2 PositiveInfinity = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
		public static readonly Vector2 NegativeInfinity = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
		public Vector2(float x, float y) { X = x; Y = y; }
		public Vector2(float xy) { X = xy; Y = xy; }
		public float Length => MathF.Sqrt(X * X + Y * Y);
		public float SqrLength => X * X + Y * Y;
		public Vector2 Normalized { get { var l = Length; return l > 0 ? new Vector2(X / l, Y / l) : Zero; } }
		public float Atan2Rad => MathF.Atan2(Y, X);
		public float Atan2Deg => MathF.Atan2(Y, X) * Mathf.RadToDeg;
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.X, -a.Y);
		public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.X * b.X, a.Y * b.Y);
		public static Vector2 operator /(Vector2 a, Vector2 b) => new Vector2(a.X / b.X, a.Y / b.Y);
		public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.X * s, a.Y * s);
		public static Vector2 operator *(float s, Vector2 a) => new Vector2(a.X * s, a.Y * s);
		public static Vector2 operator /(Vector2 a, float s) => new Vector2(a.X / s, a.Y / s);
		public static bool operator ==(Vector2 a, Vector2 b) => a.X == b.X && a.Y == b.Y;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public static explicit operator IntVector2(Vector2 v) => new IntVector2((int)v.X, (int)v.Y);
		public static Vector2 Lerp(float t, Vector2 a, Vector2 b) => new Vector2(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
		public static Vector2 Min(Vector2 a, Vector2 b) => new Vector2(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));
		public static Vector2 Max(Vector2 a, Vector2 b) => new Vector2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
		public static float DotProduct(Vector2 a, Vector2 b) => a.X * b.X + a.Y * b.Y;
		public static float CrossProduct(Vector2 a, Vector2 b) => a.X * b.Y - a.Y * b.X;
		public static float Distance(Vector2 a, Vector2 b) => (a - b).Length;
		public static Vector2 CosSin(float radians) => new Vector2(MathF.Cos(radians), MathF.Sin(radians));
		/// <summary>
		/// This stub returns the exact cosine and sine from CosSin, unlike Lime, whose CosSinRough
		/// trades accuracy for speed, so results here can differ slightly from the engine's.
		/// </summary>
		public static Vector2 CosSinRough(float radians) => CosSin(radians);
		public static Vector2 RotateDeg(Vector2 v, float degrees) => RotateRad(v, degrees * Mathf.DegToRad);
		public static Vector2 RotateRad(Vector2 v, float radians)
		{
			var cs = CosSin(radians);
			return new Vector2(v.X * cs.X - v.Y * cs.Y, v.X * cs.Y + v.Y * cs.X);
		}
		public bool Equals(Vector2 other) => X.Equals(other.X) && Y.Equals(other.Y);
		public override bool Equals(object obj) => obj is Vector2 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public override string ToString() => $"{X}, {Y}";
	}

	public partial struct IntVector2 : IEquatable<IntVector2>
	{
		public int X;
		public int Y;
		public static readonly IntVector2 Zero = new IntVector2(0, 0);
		public static readonly IntVector2 One = new IntVector2(1, 1);
		public IntVector2(int x, int y) { X = x; Y = y; }
		public static IntVector2 operator +(IntVector2 a, IntVector2 b) => new IntVector2(a.X + b.X, a.Y + b.Y);
		public static IntVector2 operator -(IntVector2 a, IntVector2 b) => new IntVector2(a.X - b.X, a.Y - b.Y);
		public static IntVector2 operator -(IntVector2 a) => new IntVector2(-a.X, -a.Y);
		public static IntVector2 operator *(IntVector2 a, int s) => new IntVector2(a.X * s, a.Y * s);
		public static IntVector2 operator /(IntVector2 a, int s) => new IntVector2(a.X / s, a.Y / s);
		public static bool operator ==(IntVector2 a, IntVector2 b) => a.X == b.X && a.Y == b.Y;
		public static bool operator !=(IntVector2 a, IntVector2 b) => !(a == b);
		public static explicit operator Vector2(IntVector2 v) => new Vector2(v.X, v.Y);
		public bool Equals(IntVector2 other) => X == other.X && Y == other.Y;
		public override bool Equals(object obj) => obj is IntVector2 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public override string ToString() => $"{X}, {Y}";
	}

	public partial struct Vector3 : IEquatable<Vector3>
	{
		public float X;
		public float Y;
		public float Z;
		public static readonly Vector3 Zero = new Vector3(0, 0, 0);
		public static readonly Vector3 One = new Vector3(1, 1, 1);
		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
		public Vector3(Vector2 xy, float z) { X = xy.X; Y = xy.Y; Z = z; }
		public float Length => MathF.Sqrt(X * X + Y * Y + Z * Z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.X * s, a.Y * s, a.Z * s);
		public static Vector3 operator *(Vector3 a, Vector3 b) => new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
		public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
		public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);
		public static explicit operator Vector2(Vector3 v) => new Vector2(v.X, v.Y);
		public static Vector3 Lerp(float t, Vector3 a, Vector3 b) => a + (b - a) * t;
		public bool Equals(Vector3 other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
		public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(X, Y, Z);
	}

	public partial struct Vector4 : IEquatable<Vector4>
	{
		public float X;
		public float Y;
		public float Z;
		public float W;
		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
		public bool Equals(Vector4 other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z) && W.Equals(other.W);
		public override bool Equals(object obj) => obj is Vector4 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(X, Y, Z, W);
	}

	public partial struct Quaternion : IEquatable<Quaternion>
	{
		public float X;
		public float Y;
		public float Z;
		public float W;
		public static readonly Quaternion Identity = new Quaternion(0, 0, 0, 1);
		public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			var dot = a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W;
			var sign = 1f;
			if (dot < 0) { dot = -dot; sign = -1f; }
			float k0, k1;
			if (dot > 0.9995f) {
				k0 = 1 - t;
				k1 = t;
			} else {
				var angle = MathF.Acos(dot);
				var sin = MathF.Sin(angle);
				k0 = MathF.Sin((1 - t) * angle) / sin;
				k1 = MathF.Sin(t * angle) / sin;
			}
			k1 *= sign;
			return new Quaternion(a.X * k0 + b.X * k1, a.Y * k0 + b.Y * k1, a.Z * k0 + b.Z * k1, a.W * k0 + b.W * k1);
		}
		public bool Equals(Quaternion other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z) && W.Equals(other.W);
		public override bool Equals(object obj) => obj is Quaternion q && Equals(q);
		public override int GetHashCode() => HashCode.Combine(X, Y, Z, W);
	}

	/// <summary>Affine 2D transform: U and V are the axes, T the translation.</summary>
	public partial struct Matrix32 : IEquatable<Matrix32>
	{
		public Vector2 U;
		public Vector2 V;
		public Vector2 T;
		public static readonly Matrix32 Identity = new Matrix32(new Vector2(1, 0), new Vector2(0, 1), Vector2.Zero);
		public Matrix32(Vector2 u, Vector2 v, Vector2 t) { U = u; V = v; T = t; }
		public static Matrix32 Translation(Vector2 t) => new Matrix32(new Vector2(1, 0), new Vector2(0, 1), t);
		public static Matrix32 Translation(float x, float y) => Translation(new Vector2(x, y));
		public static Matrix32 Scaling(Vector2 s) => new Matrix32(new Vector2(s.X, 0), new Vector2(0, s.Y), Vector2.Zero);
		public static Matrix32 Rotation(float radians)
		{
			var cs = Vector2.CosSin(radians);
			return new Matrix32(new Vector2(cs.X, cs.Y), new Vector2(-cs.Y, cs.X), Vector2.Zero);
		}
		/// <summary>Scale around the center, rotate (radians) and then move by translation.</summary>
		public static Matrix32 Transformation(Vector2 center, Vector2 scaling, float rotation, Vector2 translation)
		{
			var cs = Vector2.CosSin(rotation);
			var m = new Matrix32(new Vector2(scaling.X * cs.X, scaling.X * cs.Y), new Vector2(-scaling.Y * cs.Y, scaling.Y * cs.X), Vector2.Zero);
			m.T = translation - m.TransformVector(center) + center;
			return m;
		}
		public float UX { get => U.X; set => U.X = value; }
		public float UY { get => U.Y; set => U.Y = value; }
		public float VX { get => V.X; set => V.X = value; }
		public float VY { get => V.Y; set => V.Y = value; }
		public float TX { get => T.X; set => T.X = value; }
		public float TY { get => T.Y; set => T.Y = value; }
		public static Vector2 operator *(Matrix32 m, Vector2 v) => m.TransformVector(v);
		public Vector2 TransformVector(Vector2 v) => new Vector2(v.X * U.X + v.Y * V.X + T.X, v.X * U.Y + v.Y * V.Y + T.Y);
		public Vector2 TransformVector(float x, float y) => TransformVector(new Vector2(x, y));
		public Vector2 TransformNormal(Vector2 v) => new Vector2(v.X * U.X + v.Y * V.X, v.X * U.Y + v.Y * V.Y);
		public float CalcDeterminant() => U.X * V.Y - U.Y * V.X;
		public Matrix32 CalcInversed()
		{
			var det = CalcDeterminant();
			if (det == 0)
				return Identity;
			var inv = 1 / det;
			var u = new Vector2(V.Y * inv, -U.Y * inv);
			var v = new Vector2(-V.X * inv, U.X * inv);
			var t = new Vector2(-(T.X * u.X + T.Y * v.X), -(T.X * u.Y + T.Y * v.Y));
			return new Matrix32(u, v, t);
		}
		public Transform2 ToTransform2()
		{
			var scale = new Vector2(U.Length, Math.Sign(CalcDeterminant()) * V.Length);
			return new Transform2 { Translation = T, Scale = scale, Rotation = U.Atan2Deg };
		}
		/// <summary>a * b applies a first, then b.</summary>
		public static Matrix32 operator *(Matrix32 a, Matrix32 b) => new Matrix32(
			b.TransformNormal(a.U), b.TransformNormal(a.V), b.TransformVector(a.T));
		public static Vector2 operator *(Vector2 a, Matrix32 b) => b.TransformVector(a);
		public static bool operator ==(Matrix32 a, Matrix32 b) => a.Equals(b);
		public static bool operator !=(Matrix32 a, Matrix32 b) => !a.Equals(b);
		public bool Equals(Matrix32 other) => U == other.U && V == other.V && T == other.T;
		public override bool Equals(object obj) => obj is Matrix32 m && Equals(m);
		public override int GetHashCode() => HashCode.Combine(U, V, T);
	}

	/// <summary>Affine 3D transform for row vectors (v * M): rows 1-3 are the axes, row 4 the translation.</summary>
	public partial struct Matrix44
	{
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;
		public static readonly Matrix44 Identity = new Matrix44 { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

		public Vector3 Translation => new Vector3(M41, M42, M43);

		public static explicit operator Matrix44(Matrix32 m) =>
			new Matrix44 { M11 = m.U.X, M12 = m.U.Y, M21 = m.V.X, M22 = m.V.Y, M33 = 1, M41 = m.T.X, M42 = m.T.Y, M44 = 1 };

		public static Matrix44 operator *(Matrix44 a, Matrix44 b) => new Matrix44 {
			M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
			M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
			M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
			M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
			M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
			M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
			M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
			M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
			M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
			M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
			M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
			M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
			M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
			M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
			M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
			M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44,
		};

		public Vector3 TransformVector(Vector3 v) => new Vector3(
			v.X * M11 + v.Y * M21 + v.Z * M31 + M41,
			v.X * M12 + v.Y * M22 + v.Z * M32 + M42,
			v.X * M13 + v.Y * M23 + v.Z * M33 + M43);

		/// <summary>The rotation part, with the scale of each axis taken out.</summary>
		public Quaternion Rotation
		{
			get {
				float Len(float x, float y, float z) { var l = MathF.Sqrt(x * x + y * y + z * z); return l == 0 ? 1 : l; }
				float l1 = Len(M11, M12, M13), l2 = Len(M21, M22, M23), l3 = Len(M31, M32, M33);
				float a11 = M11 / l1, a12 = M12 / l1, a13 = M13 / l1, a21 = M21 / l2, a22 = M22 / l2, a23 = M23 / l2, a31 = M31 / l3, a32 = M32 / l3, a33 = M33 / l3;
				var trace = a11 + a22 + a33;
				if (trace > 0) {
					var s = MathF.Sqrt(trace + 1) * 2;
					return new Quaternion((a23 - a32) / s, (a31 - a13) / s, (a12 - a21) / s, s / 4);
				}
				if (a11 > a22 && a11 > a33) {
					var s = MathF.Sqrt(1 + a11 - a22 - a33) * 2;
					return new Quaternion(s / 4, (a21 + a12) / s, (a31 + a13) / s, (a23 - a32) / s);
				}
				if (a22 > a33) {
					var s = MathF.Sqrt(1 + a22 - a11 - a33) * 2;
					return new Quaternion((a21 + a12) / s, s / 4, (a32 + a23) / s, (a31 - a13) / s);
				}
				var t = MathF.Sqrt(1 + a33 - a11 - a22) * 2;
				return new Quaternion((a31 + a13) / t, (a32 + a23) / t, t / 4, (a12 - a21) / t);
			}
		}

		/// <summary>Scale, then rotate, then move.</summary>
		internal static Matrix44 Transformation(Vector3 scale, Quaternion r, Vector3 translation) => new Matrix44 {
			M11 = scale.X * (1 - 2 * (r.Y * r.Y + r.Z * r.Z)), M12 = scale.X * 2 * (r.X * r.Y + r.Z * r.W), M13 = scale.X * 2 * (r.X * r.Z - r.Y * r.W),
			M21 = scale.Y * 2 * (r.X * r.Y - r.Z * r.W), M22 = scale.Y * (1 - 2 * (r.X * r.X + r.Z * r.Z)), M23 = scale.Y * 2 * (r.Y * r.Z + r.X * r.W),
			M31 = scale.Z * 2 * (r.X * r.Z + r.Y * r.W), M32 = scale.Z * 2 * (r.Y * r.Z - r.X * r.W), M33 = scale.Z * (1 - 2 * (r.X * r.X + r.Y * r.Y)),
			M41 = translation.X, M42 = translation.Y, M43 = translation.Z, M44 = 1,
		};

		/// <summary>Inverse of an affine transform; a singular one gives Identity.</summary>
		internal Matrix44 CalcInvertedAffine()
		{
			var c11 = M22 * M33 - M23 * M32;
			var c12 = M13 * M32 - M12 * M33;
			var c13 = M12 * M23 - M13 * M22;
			var det = M11 * c11 + M21 * c12 + M31 * c13;
			if (det == 0)
				return Identity;
			var k = 1 / det;
			var r = new Matrix44 {
				M11 = c11 * k, M12 = c12 * k, M13 = c13 * k,
				M21 = (M23 * M31 - M21 * M33) * k, M22 = (M11 * M33 - M13 * M31) * k, M23 = (M13 * M21 - M11 * M23) * k,
				M31 = (M21 * M32 - M22 * M31) * k, M32 = (M12 * M31 - M11 * M32) * k, M33 = (M11 * M22 - M12 * M21) * k,
				M44 = 1,
			};
			var t = r.TransformVector(Vector3.Zero - Translation);
			r.M41 = t.X;
			r.M42 = t.Y;
			r.M43 = t.Z;
			return r;
		}
	}

	public partial struct Transform2
	{
		public Vector2 Translation;
		public Vector2 Scale;
		public float Rotation;
		public Matrix32 ToMatrix32() => Matrix32.Transformation(Vector2.Zero, Scale, Rotation * Mathf.DegToRad, Translation);
	}

	public partial struct Rectangle : IEquatable<Rectangle>
	{
		public Vector2 A;
		public Vector2 B;
		public static readonly Rectangle Empty = new Rectangle();
		public Rectangle(float left, float top, float right, float bottom) { A = new Vector2(left, top); B = new Vector2(right, bottom); }
		public Rectangle(Vector2 a, Vector2 b) { A = a; B = b; }
		public float Left { get => A.X; set => A.X = value; }
		public float Top { get => A.Y; set => A.Y = value; }
		public float Right { get => B.X; set => B.X = value; }
		public float Bottom { get => B.Y; set => B.Y = value; }
		public float AX { get => A.X; set => A.X = value; }
		public float AY { get => A.Y; set => A.Y = value; }
		public float BX { get => B.X; set => B.X = value; }
		public float BY { get => B.Y; set => B.Y = value; }
		public float Width { get => B.X - A.X; set => B.X = A.X + value; }
		public float Height { get => B.Y - A.Y; set => B.Y = A.Y + value; }
		public Vector2 Size => B - A;
		public Vector2 Center => (A + B) / 2;
		public bool Contains(Vector2 v) => v.X >= A.X && v.Y >= A.Y && v.X < B.X && v.Y < B.Y;
		public Rectangle Normalized => new Rectangle(Math.Min(A.X, B.X), Math.Min(A.Y, B.Y), Math.Max(A.X, B.X), Math.Max(A.Y, B.Y));
		public static Rectangle Intersect(Rectangle a, Rectangle b)
		{
			var x0 = Math.Max(a.A.X, b.A.X);
			var y0 = Math.Max(a.A.Y, b.A.Y);
			var x1 = Math.Min(a.B.X, b.B.X);
			var y1 = Math.Min(a.B.Y, b.B.Y);
			return x1 >= x0 && y1 >= y0 ? new Rectangle(x0, y0, x1, y1) : Empty;
		}
		public static Rectangle Bounds(Rectangle a, Rectangle b) => new Rectangle(Vector2.Min(a.A, b.A), Vector2.Max(a.B, b.B));
		public Rectangle IncludingPoint(Vector2 v) => new Rectangle(Vector2.Min(A, v), Vector2.Max(B, v));
		public Rectangle Transform(Matrix32 m)
		{
			var r = new Rectangle(m.TransformVector(A), m.TransformVector(A));
			r = r.IncludingPoint(m.TransformVector(B));
			r = r.IncludingPoint(m.TransformVector(new Vector2(A.X, B.Y)));
			return r.IncludingPoint(m.TransformVector(new Vector2(B.X, A.Y)));
		}
		public static bool operator ==(Rectangle a, Rectangle b) => a.Equals(b);
		public static bool operator !=(Rectangle a, Rectangle b) => !a.Equals(b);
		public bool Equals(Rectangle other) => A == other.A && B == other.B;
		public override bool Equals(object obj) => obj is Rectangle r && Equals(r);
		public override int GetHashCode() => HashCode.Combine(A, B);
	}

	public partial struct IntRectangle
	{
		public IntVector2 A;
		public IntVector2 B;
		public IntRectangle(int left, int top, int right, int bottom) { A = new IntVector2(left, top); B = new IntVector2(right, bottom); }
		public int Width => B.X - A.X;
		public int Height => B.Y - A.Y;
	}

	public partial struct Size
	{
		public int Width;
		public int Height;
		public Size(int width, int height) { Width = width; Height = height; }
	}

	public partial struct Thickness
	{
		public float Left;
		public float Right;
		public float Top;
		public float Bottom;
		public static readonly Thickness Zero = new Thickness(0);
		public Thickness(float overall) { Left = Right = Top = Bottom = overall; }
		public Thickness(float left, float right, float top, float bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
	}

	public partial struct NumericRange
	{
		public float Median;
		public float Dispersion;
		public NumericRange(float median, float dispersion) { Median = median; Dispersion = dispersion; }
		public float UniformRandomNumber(Random rng = null) => Median + ((float)(rng ?? Mathf.RandomGenerator).NextDouble() * 2 - 1) * Dispersion;
	}

	public static partial class Mathf
	{
		public const float Pi = MathF.PI;
		public const float TwoPi = MathF.PI * 2;
		public const float HalfPi = MathF.PI / 2;
		public const float DegToRad = MathF.PI / 180;
		public const float RadToDeg = 180 / MathF.PI;
		public static Random RandomGenerator = new Random();
		public static float Abs(this float x) => Math.Abs(x);
		public static int Abs(this int x) => Math.Abs(x);
		public static int Sign(this float x) => Math.Sign(x);
		public static int Sign(this int x) => Math.Sign(x);
		public static int Ceiling(this float x) => (int)MathF.Ceiling(x);
		public static int Floor(this float x) => (int)MathF.Floor(x);
		public static int Round(this float x) => (int)MathF.Round(x);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static int Min(int a, int b) => Math.Min(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Clamp(float v, float min, float max) => v < min ? min : (v > max ? max : v);
		public static int Clamp(int v, int min, int max) => v < min ? min : (v > max ? max : v);
		public static double Clamp(double v, double min, double max) => v < min ? min : (v > max ? max : v);
		public static float Lerp(float t, float a, float b) => a + (b - a) * t;
		public static double Lerp(double t, double a, double b) => a + (b - a) * t;
		public static float Sin(float x) => MathF.Sin(x);
		public static float Cos(float x) => MathF.Cos(x);
		public static float Acos(float x) => MathF.Acos(x);
		public static float Sqrt(float x) => MathF.Sqrt(x);
		public static float Pow(float x, float y) => MathF.Pow(x, y);
		public static float Atan2(Vector2 v) => MathF.Atan2(v.Y, v.X);
		/// <summary>Brings an angle in degrees into [-180, 180).</summary>
		public static float Wrap180(float angle)
		{
			angle = Wrap360(angle);
			return angle >= 180 ? angle - 360 : angle;
		}
		/// <summary>Brings an angle in degrees into [0, 360).</summary>
		public static float Wrap360(float angle)
		{
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}
		public static int RandomInt(int min, int max) => RandomGenerator.Next(min, max + 1);
		/// <summary>A number from 0 to max - 1.</summary>
		public static int RandomInt(int max) => RandomGenerator.Next(max);
		public static int RandomInt(this Random rng, int min, int max) => rng.Next(min, max + 1);
		public static float RandomFloat() => (float)RandomGenerator.NextDouble();
		public static float RandomFloat(float min, float max) => min + (float)RandomGenerator.NextDouble() * (max - min);
		public static float RandomFloat(this Random rng) => (float)rng.NextDouble();
		public static float RandomFloat(this Random rng, float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static T RandomItem<T>(this IList<T> list) => list[RandomGenerator.Next(list.Count)];
		public static T RandomItem<T>(this Random rng, IList<T> list) => list[rng.Next(list.Count)];
		public static bool RandomBool(this Random rng) => rng.Next(2) == 0;
	}
}

// Stand-in for the Lime engine: 8-bit RGBA colour.
using System;

namespace Lime
{
	public partial struct Color4 : IEquatable<Color4>
	{
		public byte R;
		public byte G;
		public byte B;
		public byte A;
		public static readonly Color4 White = new Color4(255, 255, 255);
		public static readonly Color4 Black = new Color4(0, 0, 0);
		public static readonly Color4 Red = new Color4(255, 0, 0);
		public static readonly Color4 Green = new Color4(0, 255, 0);
		public static readonly Color4 Blue = new Color4(0, 0, 255);
		public static readonly Color4 Yellow = new Color4(255, 255, 0);
		public static readonly Color4 Orange = new Color4(255, 128, 0);
		public static readonly Color4 Gray = new Color4(128, 128, 128);
		public static readonly Color4 DarkGray = new Color4(64, 64, 64);
		public static readonly Color4 Transparent = new Color4(255, 255, 255, 0);
		public Color4(byte r, byte g, byte b, byte a = 255) { R = r; G = g; B = b; A = a; }
		public Color4(uint abgr) { R = (byte)abgr; G = (byte)(abgr >> 8); B = (byte)(abgr >> 16); A = (byte)(abgr >> 24); }
		public uint ABGR => (uint)(R | G << 8 | B << 16 | A << 24);
		public Color4 Transparentify(float amount) => new Color4(R, G, B, (byte)(A * (1 - amount)));
		public static Color4 FromFloats(float r, float g, float b, float a = 1) =>
			new Color4(ToByte(r), ToByte(g), ToByte(b), ToByte(a));
		public Vector4 ToVector4() => new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
		private static byte ToByte(float v) => (byte)Math.Clamp((int)MathF.Round(v * 255), 0, 255);
		public static Color4 Lerp(float t, Color4 a, Color4 b) => new Color4(
			(byte)(a.R + (b.R - a.R) * t), (byte)(a.G + (b.G - a.G) * t), (byte)(a.B + (b.B - a.B) * t), (byte)(a.A + (b.A - a.A) * t));
		public static Color4 operator *(Color4 a, Color4 b) => new Color4(
			(byte)(a.R * b.R / 255), (byte)(a.G * b.G / 255), (byte)(a.B * b.B / 255), (byte)(a.A * b.A / 255));
		public static bool operator ==(Color4 a, Color4 b) => a.Equals(b);
		public static bool operator !=(Color4 a, Color4 b) => !a.Equals(b);
		public bool Equals(Color4 other) => R == other.R && G == other.G && B == other.B && A == other.A;
		public override bool Equals(object obj) => obj is Color4 c && Equals(c);
		public override int GetHashCode() => (int)ABGR;
		public override string ToString() => $"#{R:X2}{G:X2}{B:X2}{A:X2}";
	}
}

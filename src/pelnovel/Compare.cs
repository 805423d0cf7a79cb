/*
 * Compares doubles with a fixed 0.0001 tolerance, so closer values count as equal; LT and GT need
 * a gap beyond it, and LE and GE accept it.
 */
using System;

namespace pelnovel
{
	/// <summary>Comparisons of doubles within one small tolerance.</summary>
	public static class Compare
	{
		private const double Tolerance = 0.0001;

		public static bool EQ(double a, double b) => Math.Abs(a - b) < Tolerance;

		public static bool NE(double a, double b) => !EQ(a, b);

		/// <summary>
		/// For example, LT(1.0, 1.00005) is false and LE(1.00005, 1.0) is true.
		/// </summary>
		public static bool LT(double a, double b) => a < b - Tolerance;

		public static bool GT(double a, double b) => a > b + Tolerance;

		public static bool LE(double a, double b) => !GT(a, b);

		public static bool GE(double a, double b) => !LT(a, b);

		public static bool ZR(double a) => EQ(a, 0.0);

		public static bool NZ(double a) => !ZR(a);
	}
}

/*
 * Angle constants: multiply radians by RAD_TO_DEG to get degrees.
 */
using System;

namespace pelnovel
{
	public static class Constants
	{
		public const double PI = Math.PI;
		public const double RAD_TO_DEG = 180.0 / Math.PI;
		public const double DEG_TO_RAD = Math.PI / 180.0;
	}
}

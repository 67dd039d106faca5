/*
 * Named numeric constants in double and float precision, shared by the math code. Because they are
 * const fields, their values are copied into each calling assembly at build time, so changing one
 * means rebuilding the callers.
 */
using System;

namespace Accord.Math
{
	public static class Constants
	{
		public const double EulerGamma = 0.5772156649015329;
		public const double DoubleEpsilon = 1.1102230246251565e-16;
		public const float SingleEpsilon = 1.1920929e-07f;
		public const double DoubleSmall = 1.49322178960515E-300;
		public const float SingleSmall = 1.49322E-40f;
		public const double LogMax = 709.782712893384;
		public const double LogMin = -745.1332191019412;
		public const double Catalan = 0.915965594177219;
		public const double LogPI = 1.1447298858494002;
		public const double Log2 = 0.69314718055994529;
		public const double Log3 = 1.0986122886681098;
		public const double LogSqrt2PI = 0.9189385332046728;
		/// <summary>
		/// Exactly twice LogSqrt2PI.
		/// </summary>
		public const double Log2PI = 1.8378770664093456;
		public const double Sqrt2PI = 2.5066282746310007;
		/// <summary>
		/// Half of Sqrt2PI.
		/// </summary>
		public const double SqrtHalfPI = 1.2533141373155003;
		public const double Sqrt2 = 1.4142135623730951;
		/// <summary>
		/// Half of Sqrt2, which is also its reciprocal.
		/// </summary>
		public const double Sqrt2H = 0.7071067811865476;
	}
}

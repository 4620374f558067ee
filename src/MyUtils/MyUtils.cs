using System;
using System.Timers;
using Android.Util;

namespace MyUtils
{
	public class util
	{
		// <summary>
		// Use Log.Debug to display debug status messages.
		// </summary>
		public static void logd (string tag, string str)
		{
			Log.Debug (tag, str);
		}
	}

	class MyMath
	{
		/// <summary>
		/// Squaring loop: 3^5 (bits 101) gives 3·81 = 243. pow = 0 returns 1, and overflow wraps
		/// without error.
		/// </summary>
		public static int IntPow (int x, uint pow)
		{
			int ret = 1;
			while (pow != 0) {
				if ((pow & 1) == 1)
					ret *= x;
				x *= x;
				pow >>= 1;
			}
			return ret;
		}

		public static double Mag (double[] x)
		{
			double h = 0.0;
			for (int i = 0; i < x.Length; i++) {
				h = h + Math.Pow (x [i], 2);
			}
			return Math.Sqrt (h);
		}

		public static float fhanning (int i, int N)
		{
			// Periodic Hann window: 0 at i = 0 and 1 at i = N/2.
			return 0.5f * (1f - (float)Math.Cos (2 * Math.PI * i / N));
		}
	}

	/// <summary>
	/// In-place radix-2 complex FFT of 2^logN points. The forward transform is unscaled; the
	/// inverse divides by the point count, so the two undo each other.
	/// </summary>
	public class FFT2
	{
		readonly int N;

		public FFT2 (int logN)
		{
			N = 1 << logN;
		}

		public void run (ref double[] re, ref double[] im, bool inverse)
		{
			// Bit-reversed order first, so the butterflies below can work in place.
			for (int i = 1, j = 0; i < N; i++) {
				int bit = N >> 1;
				for (; (j & bit) != 0; bit >>= 1)
					j ^= bit;
				j |= bit;
				if (i < j) {
					double t = re [i];
					re [i] = re [j];
					re [j] = t;
					t = im [i];
					im [i] = im [j];
					im [j] = t;
				}
			}
			double sign = inverse ? 1 : -1;
			for (int len = 2; len <= N; len <<= 1) {
				int half = len / 2;
				for (int k = 0; k < half; k++) {
					double wr = Math.Cos (sign * 2 * Math.PI * k / len);
					double wi = Math.Sin (sign * 2 * Math.PI * k / len);
					for (int a = k; a < N; a += len) {
						int b = a + half;
						double xr = re [b] * wr - im [b] * wi;
						double xi = re [b] * wi + im [b] * wr;
						re [b] = re [a] - xr;
						im [b] = im [a] - xi;
						re [a] += xr;
						im [a] += xi;
					}
				}
			}
			if (inverse) {
				for (int i = 0; i < N; i++) {
					re [i] /= N;
					im [i] /= N;
				}
			}
		}
	}
}

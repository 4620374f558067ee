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
			return 0.5f * (1f - (float)Math.Cos (2 * Math.PI * i / (N)));
		}
	}
}

/*
 * Computes a frequency-weighted fourth-power dose value from a magnitude spectrum. fWmax
 * multiplies four weighting factors at one frequency. fVDV_opt1 applies that product to every bin
 * and folds the weighted bins into a fourth-root sum.
 */
using System;

namespace VibrationIso2631
{
	public class Iso2631
	{
		static double f1 = 0.4;
		static double f2 = 100.0;
		static double f3wk = 12.5;
		static double f4wk = 12.5;
		static double f3wd = 2.0;
		static double f4wd = 2.0;
		static double f5 = 2.37;
		static double f6 = 3.35;
		static double Q4 = 0.63;
		static double Q5 = 0.91;
		static double Q6 = 0.91;
		static string tag = "Iso2631";

		static double fHh (double f)
		{
			// High-pass factor: 0 at 0 Hz, rising toward 1. At f = f1 = 0.4 it is sqrt(0.5), about
			// 0.707.
			return Math.Sqrt (Math.Pow (f, 4) / (Math.Pow (f, 4) + Math.Pow (f1, 4)));
		}

		static double fHl (double f)
		{
			// Low-pass factor: 1 at 0 Hz, falling to sqrt(0.5) at f = f2 = 100.
			return Math.Sqrt (Math.Pow (f2, 4) / (Math.Pow (f, 4) + Math.Pow (f2, 4)));
		}

		static double fHt (double f, double f3, double f4)
		{
			// At f = 0, a is 1 and c equals b, so the factor is 1.
			double a = Math.Sqrt ((f * f + f3 * f3) / Math.Pow (f3, 2));
			double b = Math.Pow (f4, 4) * Math.Pow (Q4, 2);
			double c = Math.Pow (f, 4) * Math.Pow (Q4, 2) + 
			               Math.Pow (f, 2) * Math.Pow (f4, 2) * (1 - 2 * Math.Pow (Q4, 2)) + 
				Math.Pow (f4, 4) * Math.Pow (Q4, 2);
			return a * Math.Sqrt (b / c);
		}

		static double fHs (double f)
		{
			return Q6 * Math.Sqrt (
				(Math.Pow (f, 4) * Q5 * Q5 - 2 * Q5 * Q5 * f * f * f5 * f5 + Math.Pow (f5, 4) * Q5 * Q5 + f * f * f5 * f5) /
					(Math.Pow (f, 4) * Q6 * Q6 - 2 * Q6 * Q6 * f * f * f6 * f6 + f * f * f6 * f6 + Math.Pow (f6, 4) * Q6 * Q6)) / Q5;
		}

		static double fHtwd (double f)
		{
			return fHt (f, f3wd, f4wd);
		}

		static double fHtwk (double f)
		{
			return fHt (f, f3wk, f4wk);
		}

		static double fWmax (double f)
		{
			double b = fHtwk (f) * fHs (f);
			return fHh (f) * fHl (f) * b;
		}

		public static double fVDV_opt1 (double[] spec, double fs)
		{
			int idx = 0;
			double accum = 0.0;
			// With 512 bins and fs = 100, df = 10.24.
			double df = 1 / fs * spec.Length * 2;
			foreach (var item in spec) {
				// Each bin is weighted at its own frequency; the bin spacing is fs/Nfft.
				double a = fWmax (idx * fs / (2 * spec.Length));
				// After each bin, the running fourth root keeps accum equal to (sum of item^4 *
				// a^4 * df)^(1/4).
				accum = Math.Pow (
					Math.Pow (accum, 4) + Math.Pow (item, 4) * df * Math.Pow (a, 4),
					0.25);
				idx++;
			}
			// A NaN result reaches callers as 0.
			if (Double.IsNaN (accum)) {
				return 0;
			}
			return accum;
		}
	}
}

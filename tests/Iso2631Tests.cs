using VibrationIso2631;
using Xunit;

namespace Tests
{
	public class Iso2631Tests
	{
		// With 512 bins at fs = 1024 Hz, bin i lies at i Hz.
		static double Dose (int bin)
		{
			var spec = new double [512];
			spec [bin] = 1.0;
			return Iso2631.fVDV_opt1 (spec, 1024);
		}

		[Fact]
		public void DoseIsWeightedAtEachBinsFrequency ()
		{
			// ISO 2631-1's Wk: 0.482 at 1 Hz, 1.036 at 8 Hz.
			Assert.InRange (Dose (1) / Dose (8), 0.482 / 1.036 * 0.99, 0.482 / 1.036 * 1.01);
		}
	}
}

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidStandIn;
using nsMotionSensor;
using Xunit;

// One phone and the app's statics at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Tests
{
	// The app started on the stand-in phone, as the example starts it.
	public class AppTests : IDisposable
	{
		readonly string folder = Path.Combine (Path.GetTempPath (), "phone-" + Guid.NewGuid ());
		Phone phone;

		static MySensorService Service => MyApp.MyAppServiceConnection.Binder.GetService ();

		Phone Start ()
		{
			phone = new Phone (folder);
			phone.Launch (typeof (MyApp).Assembly);
			return phone;
		}

		public void Dispose ()
		{
			phone?.Close ();
			Directory.Delete (folder, true);
		}

		// A sine on the x axis, sampled at 1 kHz.
		string Csv (double hz, double amplitude, double seconds)
		{
			string file = Path.Combine (folder, "trip.csv");
			File.WriteAllLines (file, Enumerable.Range (0, (int)(seconds * 1000)).Select (i => i * 1000000L + ","
				+ (amplitude * Math.Sin (2 * Math.PI * hz * i / 1000)).ToString (CultureInfo.InvariantCulture) + ",0,0"));
			return file;
		}

		static void Until (Func<bool> condition)
		{
			var clock = Stopwatch.StartNew ();
			while (!condition ()) {
				Assert.True (clock.Elapsed.TotalSeconds < 60, "timed out");
				Thread.Sleep (50);
			}
		}

		// The chart's point count and last point, as the screen read shows them.
		static Match Chart (string screen, string title) =>
			Regex.Match (screen, "\"" + title + "\"; (\\d+) points, last \\(([^,]+), ([^)]+)\\)");

		double LastY (string title)
		{
			var m = Chart (phone.Screen (), title);
			return m.Success ? double.Parse (m.Groups [3].Value) : double.NaN;
		}

		[Fact]
		public void MainScreenChartsTheSensor ()
		{
			Start ().PlaySensor (Csv (10, 1, 5));
			Until (() => Service.VdvSum > 0);
			double first = Service.VdvSum;
			Until (() => Service.VdvSum > first);
			var spectrum = Service.mMagx;
			var peak = spectrum.OrderBy (p => p.Y).Last ();
			Assert.InRange (peak.X, 9, 11);
			// The Hann window keeps the leak 20 Hz away from the peak small.
			Assert.True (spectrum.First (p => p.X >= 30).Y < peak.Y / 1000);
			Until (() => LastY ("VDV") >= first);
			Until (() => Math.Abs (LastY ("Linear Acceleration")) > 0);
			string screen = phone.Screen ();
			Assert.Contains ("notification: Motion Sensor", screen);
			Assert.Equal ("1024", Chart (screen, "Linear Acceleration").Groups [1].Value);
		}
	}
}

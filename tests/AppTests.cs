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
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own folder and with it
		/// fresh preferences, sdcard and files.
		/// </summary>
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
			// Every test creates the folder, through the Phone constructor in Start or directly,
			// so the recursive delete finds it.
			Directory.Delete (folder, true);
		}

		// A sine on the x axis, sampled at 1 kHz.
		string Csv (double hz, double amplitude, double seconds)
		{
			string file = Path.Combine (folder, "trip.csv");
			// Row i has timestamp i ms in nanoseconds and x = amplitude·sin(2π·hz·i/1000); for hz
			// 10, row 25 is at 25000000 ns with x equal to the amplitude.
			File.WriteAllLines (file, Enumerable.Range (0, (int)(seconds * 1000)).Select (i => i * 1000000L + ","
				+ (amplitude * Math.Sin (2 * Math.PI * hz * i / 1000)).ToString (CultureInfo.InvariantCulture) + ",0,0"));
			return file;
		}

		static void Until (Func<bool> condition)
		{
			var clock = Stopwatch.StartNew ();
			while (!condition ()) {
				// Fails the test after 60 seconds instead of hanging, checking every 50 ms.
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
			// A chart with no points does not match the pattern, so this gives NaN, and every
			// comparison in Until stays false and keeps it waiting.
			return m.Success ? double.Parse (m.Groups [3].Value) : double.NaN;
		}

		[Fact]
		public void MainScreenChartsTheSensor ()
		{
			Start ().PlaySensor (Csv (10, 1, 5));
			Until (() => Service.VdvSum > 0);
			double first = Service.VdvSum;
			// Waiting for VdvSum to grow past its first positive value means it has been updated
			// again before the spectrum is read.
			Until (() => Service.VdvSum > first);
			var spectrum = Service.mMagx;
			var peak = spectrum.OrderBy (p => p.Y).Last ();
			// The input is a 10 Hz sine, so the strongest bin must lie within 1 Hz of 10.
			Assert.InRange (peak.X, 9, 11);
			// The Hann window keeps the leak 20 Hz away from the peak small.
			Assert.True (spectrum.First (p => p.X >= 30).Y < peak.Y / 1000);
			Until (() => LastY ("VDV") >= first);
			Until (() => Math.Abs (LastY ("Linear Acceleration")) > 0);
			string screen = phone.Screen ();
			Assert.Contains ("notification: Motion Sensor", screen);
			Assert.Equal ("1024", Chart (screen, "Linear Acceleration").Groups [1].Value);
		}

		[Fact]
		public void CalibrationStoresThePeakNoise ()
		{
			Start ().PlaySensor (Csv (3.3, 0.5, 30));
			phone.Menu ("id_calibration");
			phone.Click ("startbutton");
			Until (() => MyApp.noise > 0.3 && Service.VdvSum > 0);
			phone.Click ("startbutton");
			float saved = MyApp.noise;
			Assert.Equal (0, Service.VdvSum);
			Assert.DoesNotContain ("dialog:", phone.Screen ());

			phone.Close ();
			Start ().Menu ("id_calibration");
			Assert.Equal (saved, MyApp.noise);
			phone.Click ("resetbutton");
			phone.Close ();
			Start ();
			Assert.Equal (0, MyApp.noise);
		}

		[Fact]
		public void RoutesAreAddedRenamedDeletedAndSaved ()
		{
			Start ().Menu ("id_save_route");
			phone.Click ("savebutton");
			Assert.Contains ("dialog: Save VDV", phone.Screen ());
			// A repeated name and an empty one add nothing, as the next check shows: only A and B
			// are listed, with the last one added selected.
			foreach (string name in new [] { "A", "A", "", "B" }) {
				phone.Type ("edit_route_add", name);
				phone.Click ("addbutton");
			}
			Assert.Contains ("routespinner Spinner [A, B*]", phone.Screen ());
			phone.Type ("edit_route_add", "C");
			phone.Click ("renamebutton");
			Assert.Contains ("routespinner Spinner [A, C*]", phone.Screen ());
			phone.Click ("delbutton");
			Assert.Contains ("routespinner Spinner [A*]", phone.Screen ());

			Service.VdvSum = 2.5;
			phone.Click ("savebutton");
			Assert.DoesNotContain ("dialog:", phone.Screen ());
			Assert.Equal (new [] { null, 2.5.ToString () }, MyApp.dbconn.QueryVDVSumFromRoute ("A"));
		}

		[Fact]
		public void HistoryChartsTheSavedTotalsOfTheRoutePicked ()
		{
			Start ().Menu ("id_menu_hist");
			Assert.Contains ("\"Total VDV for Route\"; 0 points", phone.Screen ());
			phone.Back ();
			// Rows with no total are stored too; the checks below show the chart counts only rows
			// with a total, one point for A and two for B.
			foreach (var (route, sum) in new (string, double?) [] { ("A", null), ("A", 1.5), ("B", null), ("B", 0.5), ("B", 0.75) })
				MyApp.dbconn.AddRoute (new Route { RouteName = route, VDVSum = sum?.ToString () });
			phone.Menu ("id_menu_hist");
			Assert.Contains ("\"Total VDV for Route\"; 1 points, last (1, 1.5)", phone.Screen ());
			phone.Select ("routespinner", 1);
			Assert.Contains ("\"Total VDV for Route\"; 2 points, last (2, 0.75)", phone.Screen ());
		}

		[Fact]
		public void LongPressExportsTheVdvChart ()
		{
			Start ().PlaySensor (Csv (10, 1, 3));
			Until (() => LastY ("VDV") > 0);
			string screen;
			// The phone's own calls take this re-entrant lock again without blocking, while
			// anything else that takes it, such as RunOnUiThread, is kept from changing the screen
			// between the export and the read, so the file and the chart show the same points.
			lock (Phone.UiLock) {
				phone.LongClick ("id_framelayout_vdv");
				screen = phone.Screen ();
			}
			Assert.Contains ("toast: Data points save successfully", screen);
			string file = Path.Combine (folder, "sdcard", "Download", "MotionSensor", "Vibrometer_");
			var lines = File.ReadAllLines (file);
			var chart = Chart (screen, "VDV");
			Assert.Equal (int.Parse (chart.Groups [1].Value), lines.Length);
			var last = lines [^1].Split (',').Select (double.Parse).ToArray ();
			Assert.Equal (chart.Groups [2].Value + ", " + chart.Groups [3].Value, last [0].ToString ("g4") + ", " + last [1].ToString ("g4"));

			File.Delete (file);
			// A folder in the file's place makes FileWriter fail, and the toast shows the
			// Java.IO.IOException's ToString with the path.
			Directory.CreateDirectory (file);
			phone.LongClick ("id_framelayout_vdv");
			Assert.Contains ("toast: Java.IO.IOException: " + file, phone.Screen ());
			// Without the sdcard folder the storage state reads removed rather than mounted.
			Directory.Delete (Path.Combine (folder, "sdcard"), true);
			phone.LongClick ("id_framelayout_vdv");
			Assert.Contains ("toast: External storage not available", phone.Screen ());
		}

		[Fact]
		public void VdvPointsComeBackInTimestampOrder ()
		{
			// No phone is started here, so the folder for the database file is made by hand and
			// Dispose skips Close.
			Directory.CreateDirectory (folder);
			var db = new Database (Path.Combine (folder, "dbVDV"));
			foreach (string time in new [] { "2016-07-31 9:00:02:000", "2016-07-31 9:00:01:000", "2016-07-31 9:00:03:000" })
				db.AddVDVPoint (db, new VDVPoint { Datetimestamp = time });
			Assert.Equal (new [] { "2016-07-31 9:00:01:000", "2016-07-31 9:00:02:000", "2016-07-31 9:00:03:000" },
				db.QueryAllPoints ().Select (p => p.Datetimestamp));
			db.closeTable ();
		}
	}
}

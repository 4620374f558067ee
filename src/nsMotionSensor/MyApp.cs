/*
 * Holds process-wide settings and shared objects as static properties, so the activity, fragments
 * and service read one copy. The runtime constructs the Application before any activity. The
 * constructor sets the timing, FFT and chart sizes. MySensorMainActivity.OnCreate fills in the
 * screen-based values, the activity, the service connection and the database later.
 */
using Android.App;
using Android.Runtime;
using Android.OS;
using System.Collections.Generic;

namespace nsMotionSensor
{
	[Application]
	public class MyApp : Application
	{
		/// <summary>
		/// Width-to-height ratio used for chart frames.
		/// </summary>
		public static readonly float gratio = 1.62f;
		public static int logN { get; private set; }
		public static int fftUpdateTime { get; private set; }
		public static int chartUpdateTime { get; private set; }
		public static int ChartPoints { get; private set; }
		/// <summary>
		/// Public setter: the calibration dialog raises it, and the main activity loads a saved
		/// value over the default.
		/// </summary>
		public static float noise{ get; set;}
		public static int Nfft{ get; private set;}
		public static int chartUpdateTime_raw {get; private set;}
		public static int chartUpdateTime_calib {get; private set;}
		public static int calibChartPoints{ get; private set;}
		protected static readonly string tag = "Application";
		List<VDVPoint> _VDVpoint;
		public static string dbFileName{ get; set;}
		public static List<VDVPoint> instantaneousVDV{ get; set;}
		public static float TitleFontSize{ get; set;}
		public static float TitleFontSize_Xaxis{ get; set;}
		public static float TitleFontSize_Yaxis{ get; set;}
		public static int ScreenWidth{ get; set;}
		public static int ScreenHeight{ get; set;}
		public static float appAxisTitleDistance{ get; set;}
		public static float appXAxisTitleDistance{ get; set;}
		public static int aWidth{ get; set;}
		public static int aHeight{ get; set;}
		public static float annotVDVFontSize{ get; set;}
		public static float annotVDVLeftPad{ get; set;}
		public static float annotVDVBottomPad{ get; set;}
		public static Activity MyAppAct{ get; set;}
		public static ServiceConnection MyAppServiceConnection{ get; set;}
		public static Database dbconn{ get; set;}

		/// <summary>
		/// Constructor form Xamarin.Android needs to wrap the Java-side Application object.
		/// </summary>
		public MyApp(System.IntPtr javaReference, JniHandleOwnership transfer) : 
		base (javaReference, transfer)
		{
			logN = 10;
			fftUpdateTime = 100;
			// Charts redraw as often as the FFT updates, every 100 ms.
			chartUpdateTime = fftUpdateTime;
			chartUpdateTime_raw = 200;
			chartUpdateTime_calib = 25;
			// 1 << 10 gives an FFT length of 1024.
			Nfft = 1 << logN;
			ChartPoints = 300;
			calibChartPoints = 150;
			noise = 0.01f;
			dbFileName = "dbVDV";
			instantaneousVDV = new List<VDVPoint> ();
			// Stays null until the main activity finds writable storage.
			dbconn = null;
		}

		public override void OnCreate ()
		{
			base.OnCreate ();
		}
	}
}

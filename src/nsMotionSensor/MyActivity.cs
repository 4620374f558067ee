/*
 * Runs the main screen and its dialogs against a background sensor service. The activity starts
 * and binds the service. A timer then pulls the service's raw, spectrum and VDV data onto three
 * charts, every chartUpdateTime ms, on the UI thread. The service is reached only through the
 * binder that ServiceConnection keeps in MyApp, so any screen that reads it needs that binding to
 * have completed. CalibrationFragment tracks the largest acceleration into MyApp.noise and stores
 * it as a preference, and HistoricalFragment charts per-route sums read from the database.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MyFileSystemProcs;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;

namespace nsMotionSensor
{
	/// <summary>
	/// The main screen: starts and binds the sensor service, charts its raw samples, spectrum and
	/// VDV over time, and opens the dialogs from the options menu.
	/// </summary>
	[Activity (Label = "Motion Sensor", MainLauncher = true, Icon = "@drawable/ic_stat")]
	public class MySensorMainActivity : Activity, IDialogInterfaceOnDismissListener
	{
		string tag = "MySensorMainActivity";

		/// <summary>
		/// Three charts built by addChart. The series below are fixed objects that the timer
		/// refills.
		/// </summary>
		PlotModel rawModel, specModel, vdvModel;
		LineSeries sRawx = new LineSeries ();
		LineSeries sRawy = new LineSeries ();
		LineSeries sRawz = new LineSeries ();
		LineSeries sSpec = new LineSeries ();
		LineSeries sVDV = new LineSeries ();

		System.Timers.Timer chartTimer;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView (Resource.Layout.Main);
			// Stored statically so other classes can reach this activity.
			MyApp.MyAppAct = this;

			var metrics = Resources.DisplayMetrics;
			MyApp.ScreenWidth = metrics.WidthPixels;
			MyApp.ScreenHeight = metrics.HeightPixels;
			MyApp.aWidth = metrics.WidthPixels;
			// Chart height follows the width and the 1.62 ratio: a 1080-pixel-wide screen gives
			// 666.
			MyApp.aHeight = (int)(metrics.WidthPixels / MyApp.gratio);
			// Font sizes scale with density, so at density 3 the title is 18.
			MyApp.TitleFontSize = 6 * metrics.Density;
			MyApp.TitleFontSize_Xaxis = 5 * metrics.Density;
			MyApp.TitleFontSize_Yaxis = 5 * metrics.Density;
			MyApp.appAxisTitleDistance = 3 * metrics.Density;

			// CalibrationFragment.savePref stores the noise as text.
			string noise = PreferenceManager.GetDefaultSharedPreferences (this).GetString (GetString (Resource.String.PREF_MAX_NOISE), null);
			if (noise != null) {
				// float.Parse throws on text it cannot read. The stored text comes from
				// float.ToString in CalibrationFragment.savePref.
				MyApp.noise = float.Parse (noise);
			}

			// Null when external storage is not mounted or the folder cannot be made; the database
			// then stays null.
			string dbPath = new MyFile (this).getPathfileName (MyApp.dbFileName);
			if (dbPath != null) {
				MyApp.dbconn = new Database (dbPath);
			} else {
				Toast.MakeText (this, "External storage not available", ToastLength.Long).Show ();
			}

			// The service is bound before any dialog can open: the dialogs fetch it from the binder.
			StartService (new Intent (this, typeof(MySensorService)));
			MyApp.MyAppServiceConnection = new ServiceConnection ();
			// Binding completes asynchronously; the connection gets its Binder only when
			// OnServiceConnected runs.
			BindService (new Intent (this, typeof(MySensorService)), MyApp.MyAppServiceConnection, Bind.AutoCreate);

			// The raw chart holds three series, the others one each.
			rawModel = addChart (Resource.Id.id_framelayout_raw, "Linear Acceleration", "Sample", "m/s^2", sRawx, sRawy, sRawz);
			specModel = addChart (Resource.Id.id_framelayout_spec, "Spectrum", "Frequency, Hz", "m/s^2", sSpec);
			vdvModel = addChart (Resource.Id.id_framelayout_vdv, "VDV", "Elapsed Time, Min", "VDV (m/s^1.75)", sVDV);
			// A long press exports the VDV chart's points.
			FindViewById (Resource.Id.id_framelayout_vdv).LongClick += (sender, e) => {
				// Shows whatever status text SaveLineSeries returns.
				Toast.MakeText (this, new MyFile (this).SaveLineSeries (this, ref sVDV), ToastLength.Long).Show ();
			};

			// The interval is MyApp.chartUpdateTime, 100 ms. Elapsed fires on a pool thread, not
			// the UI thread.
			chartTimer = new System.Timers.Timer (MyApp.chartUpdateTime);
			chartTimer.Elapsed += OnChartTimedEvent;
			chartTimer.AutoReset = true;
			chartTimer.Enabled = true;
		}

		/// <summary>
		/// Builds a chart with a bottom and a left linear axis, adds the given series, and places
		/// its view in the frame with that id. The returned model is kept so the timer can redraw
		/// it.
		/// </summary>
		PlotModel addChart (int frameId, string title, string xTitle, string yTitle, params LineSeries[] series)
		{
			var plotModel = new PlotModel {
				Title = title,
				TitleHorizontalAlignment = TitleHorizontalAlignment.CenteredWithinPlotArea,
				TitleFontSize = MyApp.TitleFontSize
			};
			plotModel.Axes.Add (new LinearAxis () {
				Position = AxisPosition.Bottom,
				TitleFontSize = MyApp.TitleFontSize_Xaxis,
				Title = xTitle,
			});
			plotModel.Axes.Add (new LinearAxis () {
				Position = AxisPosition.Left,
				TitleFontSize = MyApp.TitleFontSize_Yaxis,
				Title = yTitle,
				AxisTitleDistance = MyApp.appAxisTitleDistance,
			});
			foreach (var s in series) {
				plotModel.Series.Add (s);
			}

			var plotView = new PlotView (this);
			// Removes all input bindings, so touch does not pan or zoom the chart.
			plotView.ActualController.UnbindAll ();
			plotView.Model = plotModel;
			FindViewById<FrameLayout> (frameId).AddView (plotView);
			return plotModel;
		}

		void OnChartTimedEvent (object sender, System.Timers.ElapsedEventArgs e)
		{
			// Runs on the timer thread and needs the service to be bound already.
			MySensorService s = MyApp.MyAppServiceConnection.Binder.GetService ();
			// Series and models are used by the UI, so they are changed only inside this callback.
			RunOnUiThread (() => {
				// ItemsSource is given the service's own collections, and the chart reads them
				// when it redraws.
				sRawx.ItemsSource = s.rawx;
				sRawy.ItemsSource = s.rawy;
				sRawz.ItemsSource = s.rawz;
				sSpec.ItemsSource = s.mMagx;
				// Held in Points rather than ItemsSource, since the export writes the series' Points.
				sVDV.Points.Clear ();
				sVDV.Points.AddRange (s.vdvQueue);
				// InvalidatePlot(true) makes each chart reread its data before drawing.
				rawModel.InvalidatePlot (true);
				specModel.InvalidatePlot (true);
				vdvModel.InvalidatePlot (true);
			});
		}

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.menu, menu);
			return true;
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			// Each menu item opens a dialog fragment under its own tag.
			switch (item.ItemId) {
			case Resource.Id.id_calibration:
				new CalibrationFragment ().Show (FragmentManager, "calibration");
				return true;
			case Resource.Id.id_menu_hist:
				HistoricalFragment.newInstance ().Show (FragmentManager, "historical");
				return true;
			case Resource.Id.id_save_route:
				new SaveToVDVDbase ().Show (FragmentManager, "saveroute");
				return true;
			}
			// Unhandled items go to the base class.
			return base.OnOptionsItemSelected (item);
		}

		public void OnDismiss (IDialogInterface dialog)
		{
			Log.Debug (tag, "dialog dismissed");
		}

		protected override void OnDestroy ()
		{
			// The timer is stopped and unhooked first, before the listener is removed and the
			// service is unbound and stopped.
			chartTimer.Stop ();
			chartTimer.Elapsed -= OnChartTimedEvent;
			chartTimer.Dispose ();
			// Needs the binder still held, so it runs before UnbindService.
			MyApp.MyAppServiceConnection.Binder.GetService ().unRegisterAccListener ();
			UnbindService (MyApp.MyAppServiceConnection);
			StopService (new Intent (this, typeof(MySensorService)));
			// dbconn is null when storage was unavailable at start, hence the null check.
			MyApp.dbconn?.closeTable ();
			base.OnDestroy ();
		}
	}

	/// <summary>
	/// Handed to clients on bind; GetService returns the service object passed in.
	/// </summary>
	public class ServiceBinder:Binder
	{
		MySensorService service;

		/// <summary>
		/// Set by ServiceConnection on connect and disconnect.
		/// </summary>
		public bool IsBound { get; set;}

		public ServiceBinder (MySensorService service)
		{
			this.service = service;
		}

		public MySensorService GetService ()
		{
			return service;
		}
	}

	/// <summary>
	/// Keeps the binder that the service hands over, so the dialogs can reach the service.
	/// </summary>
	public class ServiceConnection : Java.Lang.Object, IServiceConnection
	{
		public ServiceBinder Binder { get; private set; }

		public void OnServiceConnected (ComponentName name, IBinder service)
		{
			// The cast expects the binder to be a ServiceBinder; any other type throws
			// InvalidCastException.
			Binder = (ServiceBinder)service;
			Binder.IsBound = true;
		}

		public void OnServiceDisconnected (ComponentName name)
		{
			// Binder stays set after a disconnect, so GetService still returns the last service;
			// only IsBound changes.
			Binder.IsBound = false;
		}
	}

	/// <summary>
	/// Dialog that charts, every chartUpdateTime_raw ms, the largest of the service's three
	/// acceleration readings against elapsed minutes. While started, it raises MyApp.noise to the
	/// highest value seen. Pressing Start clears the history and zeroes noise. Pressing it again
	/// stores noise, stops the timer and stopwatch, calls resetVDV on the service and closes. Reset
	/// zeroes and stores noise without stopping.
	/// </summary>
	public class CalibrationFragment:  DialogFragment
	{
		// define member data

		// field member data
		View mView; // root view

		// class member data
		string tag = "CalibrationFragment";

		// create stopwatch, displays elapsed time of the session
		readonly System.Diagnostics.Stopwatch watch = 
			new System.Diagnostics.Stopwatch ();

		// setup OxyPlot chart
		PlotModel plotModel;
		OxyPlot.Xamarin.Android.PlotView plotView;
		/// <summary>
		/// Only sx is filled by updatePlot; sy and sz are added to the chart without points.
		/// </summary>
		LineSeries sx = new LineSeries ();
		LineSeries sy = new LineSeries ();
		LineSeries sz = new LineSeries ();
		/// <summary>
		/// Rolling history of (minutes, max acceleration), shared by the timer thread and the UI
		/// thread under lock(lax).
		/// </summary>
		List<DataPoint> lax = new List<DataPoint> ();

		// setup timer
		System.Timers.Timer aTimer;

		// setup textviews to display sampling period and noise
		TextView _samplingPeriodTextView;
		TextView _noiseTextView;

		// buttons
		Button start;
		Button reset;

		/// <summary>
		/// False until Start is pressed; noise only grows while it is true.
		/// </summary>
		bool IsStartButtonPressed;

		/// <summary>
		/// Taken in OnCreate, so the service must be bound before the fragment is created.
		/// </summary>
		MySensorService s;

		// We need to get fragment ready to serve our needs
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// Create your fragment here
			Log.Debug (tag, "on create");
			// get the instance of the service
			s = MyApp.MyAppServiceConnection.Binder.GetService ();
		}

		// we have to return a view to serve as the UI of the fragment
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			plotModel = new PlotModel {
				Title = "Linear Acceleration",
				TitleHorizontalAlignment = TitleHorizontalAlignment.CenteredWithinPlotArea,
				TitleFontSize = MyApp.TitleFontSize
			};

			var l_yAxis = new LinearAxis () {
				Key = "kYaxis",
				Position = AxisPosition.Left,
				TitleFontSize = MyApp.TitleFontSize_Yaxis,
				Title = "Linear Acceleration (m/s^2)",
				StringFormat = "0.000",
				AxisTitleDistance = MyApp.appAxisTitleDistance,
			};

			var l_xAxis = new LinearAxis () {
				Key = "kXaxis",
				Position = AxisPosition.Bottom,
				TitleFontSize = MyApp.TitleFontSize_Xaxis,
				Title = "Elapsed Time, Min",
			};

			plotModel.Axes.Add (l_xAxis);
			plotModel.Axes.Add (l_yAxis);
			plotModel.Series.Add (sx);
			plotModel.Series.Add (sy);
			plotModel.Series.Add (sz);

			plotView = new OxyPlot.Xamarin.Android.PlotView (Activity);
			plotView.ActualController.UnbindAll ();
			plotView.Model = plotModel;

			Dialog.SetTitle ("Calibration");
			mView = inflater.Inflate (Resource.Layout.calibration, container, false);

			((LinearLayout)mView.FindViewById (Resource.Id.id_calibration_layout)).AddView (plotView);
			_samplingPeriodTextView = mView.FindViewById<TextView> (Resource.Id.accelerometer_sampling_period_calibration);
			_noiseTextView = mView.FindViewById<TextView> (Resource.Id.id_noise);
			setupTimerEvent ();

			// The stopwatch keeps running across view recreation; only freeResources stops it.
			if (!watch.IsRunning) {
				watch.Start ();
			}

			start = mView.FindViewById<Button> (Resource.Id.startbutton);
			start.Click += Start_Click;
			reset = mView.FindViewById<Button> (Resource.Id.resetbutton);
			reset.Click += Reset_Click;
			return mView;
		}

		void Reset_Click (object sender, EventArgs e)
		{
			MyApp.noise = 0;
			savePref ();
		}

		void Start_Click (object sender, EventArgs e)
		{
			if (!IsStartButtonPressed) {
				IsStartButtonPressed = true;
				start.Text = "Stop";
				lock (lax)
					lax.Clear ();
				// Noise restarts at 0 so the maximum reflects only this run.
				MyApp.noise = 0;
			} else {
				IsStartButtonPressed = false;
				// Order: store noise, stop the timer and stopwatch, reset the service's VDV, then
				// close.
				savePref ();
				freeResources ();
				MyApp.MyAppServiceConnection.Binder.GetService ()?.resetVDV ();
				Dismiss ();
			}
		}

		void setupTimerEvent ()
		{
			// The interval is chartUpdateTime_raw, 200 ms.
			aTimer = new System.Timers.Timer (MyApp.chartUpdateTime_raw);
			aTimer.Elapsed += new System.Timers.ElapsedEventHandler (OnTimedEvent);
			aTimer.AutoReset = true;
			aTimer.Enabled = true;
			Log.Debug (tag, "timer event created");
		}

		void OnTimedEvent (object source, System.Timers.ElapsedEventArgs e)
		{
			// Converts milliseconds to minutes: 1.667e-5 is about 1/60000, so 90000 ms gives about
			// 1.5.
			var curTime = watch.ElapsedMilliseconds * 1.667e-5;
			// getMax starts at 0, so {0.2, -0.5, 0.1} gives 0.2 and all-negative readings give 0.
			float tmpf = getMax (new double[]{ s.AccelX, s.AccelY, s.AccelZ });
			// The list is locked here, on the timer's thread, and where the UI thread clears or copies it.
			lock (lax) {
				lax.Add (new DataPoint (curTime, tmpf));

				// Keeps at most calibChartPoints (150) points by dropping the oldest.
				if (lax.Count > MyApp.calibChartPoints) {
					lax.RemoveAt (0);
				}
			}

			if (IsStartButtonPressed) {
				// Running maximum: noise 0.05 and a reading of 0.08 give 0.08.
				MyApp.noise = getMax (new double[]{ tmpf, MyApp.noise });
			}

			Activity.RunOnUiThread (() => {
				_samplingPeriodTextView.Text = s.getAvgSamplingTime ();
				_noiseTextView.Text = "Noise = " + string.Format ("{0:f}", MyApp.noise);
				// Copies the list under the lock, so the chart gets an array the timer thread does
				// not change.
				lock (lax)
					updatePlot (lax.ToArray ());
			});
		}

		public override void OnPause ()
		{
			base.OnPause ();
			MyUtils.util.logd (tag, "on pause");
			// Pausing stops sampling. A new timer is made only when the view is created again.
			freeResources ();
		}

		void freeResources ()
		{
			if (aTimer != null) {
				aTimer.Stop ();
				// A new delegate for the same method and target compares equal, so this removes
				// the handler added earlier.
				aTimer.Elapsed -= new System.Timers.ElapsedEventHandler (OnTimedEvent);
				aTimer.Dispose ();
				MyUtils.util.logd (tag, "timer disposed");
			}
			// stop the sw
			if (watch.IsRunning) {
				watch.Stop ();
			}
		}

		public void updatePlot (DataPoint[] axlist)
		{
			sx.ItemsSource = axlist;
			plotModel.InvalidatePlot (true);
		}

		float getMax (double[] val)
		{
			// Starts at 0, so the result is never below 0.
			double ret = 0;
			foreach (double d in val) {
				ret = Math.Max (d, ret);
			}
			return (float)ret;
		}

		double getMax (double a, double b, double c) {
			return(Math.Max (a, Math.Max (b, c)));
		}

		void savePref ()
		{
			ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences (Activity);
			ISharedPreferencesEditor editor = prefs.Edit ();
			// Stored as text from float.ToString; MySensorMainActivity.OnCreate parses it back
			// with float.Parse.
			editor.PutString (GetString (Resource.String.PREF_MAX_NOISE), MyApp.noise.ToString ());
			editor.Apply ();
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			MyUtils.util.logd (tag, "ondestroy fired");
			// Dismisses without requiring the fragment state to be saved first.
			DismissAllowingStateLoss();
		}

		public override void OnDismiss (IDialogInterface dialog)
		{
			// Passes the dismissal on to the activity. If the activity does not implement
			// IDialogInterfaceOnDismissListener, the cast throws.
			base.OnDismiss (dialog);
			((IDialogInterfaceOnDismissListener)Activity).OnDismiss (dialog);
		}
	}

	/// <summary>
	/// Dialog that lists the unique route names from the database in a spinner. When a route is
	/// picked, it charts that route's VDV sums against their index.
	/// </summary>
	public class HistoricalFragment: DialogFragment
	{
		// define member data

		// field member data
		View mView; // root view

		// class member data
		string tag = "HistoricaclFragment";

		// setup OxyPlot chart
		PlotModel plotModel;
		OxyPlot.Xamarin.Android.PlotView plotView;
		LineSeries sVDV = new LineSeries ();
		/// <summary>
		/// Last route picked in the spinner.
		/// </summary>
		string mRouteName;

		public static HistoricalFragment newInstance ()
		{
			return new HistoricalFragment ();
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// Create your fragment here
			Log.Debug (tag, "on create");
		}

		// we have to return a view to serve as the UI of the fragment
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			plotModel = new PlotModel {
				Title = "Total VDV for Route",
				TitleHorizontalAlignment = TitleHorizontalAlignment.CenteredWithinPlotArea,
				TitleFontSize = MyApp.TitleFontSize
			};

			var l_yAxis = new LinearAxis () {
				Key = "kYaxis",
				Position = AxisPosition.Left,
				TitleFontSize = MyApp.TitleFontSize_Yaxis,
				Title = "VDV (m/s^1.75)",
				StringFormat = "0.00",
				Minimum = 0,
				AxisTitleDistance = MyApp.appAxisTitleDistance,
			};

			var l_xAxis = new LinearAxis () {
				Key = "kXaxis",
				Position = AxisPosition.Bottom,
				TitleFontSize = MyApp.TitleFontSize_Xaxis,
				TextColor = OxyColors.Transparent,
				TickStyle = TickStyle.None,
			};

			plotModel.Axes.Add (l_xAxis);
			plotModel.Axes.Add (l_yAxis);
			plotModel.Series.Add (sVDV);

			plotView = new OxyPlot.Xamarin.Android.PlotView (Activity);
			plotView.ActualController.UnbindAll ();
			plotView.Model = plotModel;

			Dialog.SetTitle ("Historical VDV");
			mView = inflater.Inflate (Resource.Layout.histfraglayout, container, false);
			var plotframe = mView.FindViewById<FrameLayout> (Resource.Id.id_framelayout_hist);
			// The frame is sized from MyApp.aWidth and aHeight, which the main activity sets.
			plotframe.LayoutParameters.Height = MyApp.aHeight;
			plotframe.LayoutParameters.Width = MyApp.aWidth;
			plotframe.AddView (plotView);

			//spinner for route
			Spinner spinnerRoute = mView.FindViewById<Spinner> (Resource.Id.routespinner);
			// Reads MyApp.dbconn directly, which the main activity sets only when storage was
			// available.
			var routelist = MyApp.dbconn.QueryAllUniqueRouteName ();
			var adapterRoutes = new ArrayAdapter (Activity, Resource.Layout.spinnerrow, Resource.Id.dropdown_textview, routelist);
			spinnerRoute.Adapter = adapterRoutes;
			spinnerRoute.ItemSelected += SpinnerForRoutes_ItemSelected;
			return mView;
		}

		void SpinnerForRoutes_ItemSelected (object sender, AdapterView.ItemSelectedEventArgs e)
		{
			Spinner spinner = (Spinner)sender;
			// Skips an empty spinner. The selected item's text is the route name used in the
			// query.
			if (spinner != null && spinner.Count > 0) {
				mRouteName = spinner.SelectedItem.ToString ();
				var routedata = MyApp.dbconn.QueryVDVSumFromRoute (mRouteName);
				List<DataPoint> sumVDV = new List<DataPoint> ();
				// Starts at index 1, so the first entry is not plotted: {"0.5","0.8","1.1"} gives
				// points (1, 0.8) and (2, 1.1).
				for (int i = 1; i < routedata.Count; i++) {
					// double.Parse uses the current culture and throws on text it cannot read.
					sumVDV.Add (new DataPoint (i, double.Parse (routedata [i])));
				}
				// Builds a new array each time, so the chart keeps no reference to the list.
				sVDV.ItemsSource = sumVDV.ToArray ();
				plotModel.InvalidatePlot (true);
			}
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			MyUtils.util.logd (tag, "ondestroy fired");
			DismissAllowingStateLoss();
		}

		public override void OnDismiss (IDialogInterface dialog)
		{
			base.OnDismiss (dialog);
			((IDialogInterfaceOnDismissListener)Activity).OnDismiss (dialog);
		}
	}
}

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
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Android.Gms.Ads;
using Android.Text;
using Android.Text.Method;

namespace nsMotionSensor
{
	/// <summary>
	/// Binder that carries a direct reference to the service instance.
	/// </summary>
	public class ServiceBinder:Binder
	{
		MySensorService service;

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
	/// Dialog that charts the largest axis acceleration and records its peak as the noise level.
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
		LineSeries sx = new LineSeries ();
		LineSeries sy = new LineSeries ();
		LineSeries sz = new LineSeries ();
		List<DataPoint> lax = new List<DataPoint> ();

		// setup timer
		System.Timers.Timer aTimer;

		// setup textviews to display sampling period and noise
		TextView _samplingPeriodTextView;
		TextView _noiseTextView;

		// buttons
		Button start;
		Button reset;

		bool IsStartButtonPressed;

		MySensorService s;

		// We need to get fragment ready to serve our needs
		public override void OnCreate (Bundle savedInstanceState)
		{
			// The service connection must already be bound when this fragment is created,
			// otherwise fetching the service throws.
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
			// Removes touch gestures so the chart cannot be panned or zoomed.
			plotView.ActualController.UnbindAll ();
			plotView.Model = plotModel;

			Dialog.SetTitle ("Calibration");
			mView = inflater.Inflate (Resource.Layout.calibration, container, false);

			((LinearLayout)mView.FindViewById (Resource.Id.id_calibration_layout)).AddView (plotView);
			_samplingPeriodTextView = mView.FindViewById<TextView> (Resource.Id.accelerometer_sampling_period_calibration);
			_noiseTextView = mView.FindViewById<TextView> (Resource.Id.id_noise);
			setupTimerEvent ();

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
			// The first press clears the chart and restarts the peak from zero. The second press
			// saves the peak, stops sampling, resets the VDV and closes the dialog.
			if (!IsStartButtonPressed) {
				IsStartButtonPressed = true;
				start.Text = "Stop";
				lax.Clear ();
				MyApp.noise = 0;
			} else {
				IsStartButtonPressed = false;
				savePref ();
				freeResources ();
				MyApp.MyAppServiceConnection.Binder.GetService ()?.resetVDV ();
				Dismiss ();
			}
		}

		void setupTimerEvent ()
		{
			// Fires every 200 ms on a worker thread, so view updates in the handler are marshalled
			// to the UI thread.
			aTimer = new System.Timers.Timer (MyApp.chartUpdateTime_raw);
			aTimer.Elapsed += new System.Timers.ElapsedEventHandler (OnTimedEvent);
			aTimer.AutoReset = true;
			aTimer.Enabled = true;
			Log.Debug (tag, "timer event created");
		}

		void OnTimedEvent (object source, System.Timers.ElapsedEventArgs e)
		{
			// 1.667e-5 ≈ 1/60000 converts ms to minutes: 60000 ms gives about 1.0 min.
			var curTime = watch.ElapsedMilliseconds * 1.667e-5;
			// Takes the largest of the three axes, floored at 0 by getMax.
			float tmpf = getMax (new double[]{ s.AccelX, s.AccelY, s.AccelZ });
			lax.Add (new DataPoint (curTime, tmpf));

			// Keeps the newest 150 samples, about 30 s at 200 ms per tick.
			if (lax.Count > MyApp.calibChartPoints) {
				lax.RemoveAt (0);
			}

			if (IsStartButtonPressed) {
				// Noise is a running peak, updated only while started. The Stop press persists it.
				MyApp.noise = getMax (new double[]{ tmpf, MyApp.noise });
			}

			Activity.RunOnUiThread (() => {
				_samplingPeriodTextView.Text = s.getAvgSamplingTime ();
				_noiseTextView.Text = "Noise = " + string.Format ("{0:f}", MyApp.noise);
				updatePlot (lax.ToArray ());
			});
		}

		public override void OnPause ()
		{
			base.OnPause ();
			MyUtils.util.logd (tag, "on pause");
			freeResources ();
		}

		void freeResources ()
		{
			if (aTimer != null) {
				aTimer.Stop ();
				// Removing a newly built delegate works because delegates to the same method and
				// target compare equal.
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

		/// <summary>
		/// Starts from 0, so empty or all-negative input yields 0.
		/// </summary>
		float getMax (double[] val)
		{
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
			// Stored as text under PREF_MAX_NOISE. Apply writes to disk in the background.
			editor.PutString (GetString (Resource.String.PREF_MAX_NOISE), MyApp.noise.ToString ());
			editor.Apply ();
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			MyUtils.util.logd (tag, "ondestroy fired");
			Dismiss();
		}

		public override void OnDismiss (IDialogInterface dialog)
		{
			// Forwards the dismiss to the host activity, which must implement
			// IDialogInterfaceOnDismissListener or the cast throws.
			base.OnDismiss (dialog);
			((IDialogInterfaceOnDismissListener)Activity).OnDismiss (dialog);
		}
	}

	/// <summary>
	/// Dialog that charts stored VDV totals for the route picked in the spinner.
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
		string mRouteName;

		public static HistoricalFragment newInstance ()
		{
			HistoricalFragment fragment = new HistoricalFragment ();
			Bundle args = new Bundle ();
			return fragment;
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
			// Sized from the shared MyApp dimensions rather than from the layout.
			plotframe.LayoutParameters.Height = MyApp.aHeight;
			plotframe.LayoutParameters.Width = MyApp.aWidth;
			plotframe.AddView (plotView);

			//spinner for route
			Spinner spinnerRoute = mView.FindViewById<Spinner> (Resource.Id.routespinner);
			var routelist = MyApp.dbconn.QueryAllUniqueRouteName ();
			var adapterRoutes = new ArrayAdapter (Activity, Resource.Layout.spinnerrow, Resource.Id.dropdown_textview, routelist);
			spinnerRoute.Adapter = adapterRoutes;
			// Android raises ItemSelected for the initial selection too, so the chart fills for
			// the first route without any user action.
			spinnerRoute.ItemSelected += SpinnerForRoutes_ItemSelected;
			return mView;
		}

		void SpinnerForRoutes_ItemSelected (object sender, AdapterView.ItemSelectedEventArgs e)
		{
			Spinner spinner = (Spinner)sender;
			// Guards against an empty route list, where SelectedItem would be null.
			if (spinner != null && spinner.Count > 0) {
				mRouteName = spinner.SelectedItem.ToString ();
				var routedata = MyApp.dbconn.QueryVDVSumFromRoute (mRouteName);
				List<DataPoint> sumVDV = new List<DataPoint> ();
				for (int i = 1; i < routedata.Count; i++) {
					// double.Parse throws on any stored value that is not a number in the current
					// culture.
					sumVDV.Add (new DataPoint (i, double.Parse (routedata [i])));
				}
				sVDV.ItemsSource = sumVDV.ToArray ();
				plotModel.InvalidatePlot (true);
			}
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			MyUtils.util.logd (tag, "ondestroy fired");
			Dismiss();
		}

		public override void OnDismiss (IDialogInterface dialog)
		{
			// Same host-activity contract as in CalibrationFragment.
			base.OnDismiss (dialog);
			((IDialogInterfaceOnDismissListener)Activity).OnDismiss (dialog);
		}
	}
}

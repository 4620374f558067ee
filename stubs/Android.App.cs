// Stand-in for Xamarin's Mono.Android (Android.App, Android.Content, Android.Preferences): only
// what the app calls. Lifecycle, services, dialogs and preferences run on the stand-in phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.App
{
	public class ApplicationAttribute : Attribute { }

	public class ActivityAttribute : Attribute
	{
		public bool MainLauncher;
		public string Label, Icon;
	}

	public class ServiceAttribute : Attribute
	{
		public bool Enabled;
		public string Label, Name;
	}

	public class Application : Context
	{
		public Application (IntPtr javaReference, JniHandleOwnership transfer) { }

		public static Context Context => Phone.Current.Application;

		public virtual void OnCreate () { }
	}

	public class Activity : Context
	{
		internal View Content;

		public FragmentManager FragmentManager { get; }

		public MenuInflater MenuInflater => new MenuInflater ();

		public Activity ()
		{
			FragmentManager = new FragmentManager { Activity = this };
		}

		protected internal virtual void OnCreate (Bundle savedInstanceState) { }

		protected internal virtual void OnResume () { }

		protected internal virtual void OnPause () { }

		protected internal virtual void OnDestroy () { }

		public virtual bool OnCreateOptionsMenu (IMenu menu) => true;

		public virtual bool OnOptionsItemSelected (IMenuItem item) => false;

		public void SetContentView (int layoutResID) => Content = Phone.Current.Inflate (layoutResID, this);

		public View FindViewById (int id) => Content.FindViewById (id);

		public T FindViewById<T> (int id) where T : View => Content.FindViewById<T> (id);

		// Runs under the phone's UI lock, which it also holds while it handles a touch or a read.
		public void RunOnUiThread (Action action)
		{
			// Unlike Android, which runs the action at once only when called on the main thread
			// and otherwise queues it there, this always runs it at once on the caller's thread.
			lock (Phone.UiLock)
				action ();
		}
	}

	public enum StartCommandResult { Sticky = 1 }

	[Flags]
	public enum StartCommandFlags { }

	public abstract class Service : Context
	{
		public abstract IBinder OnBind (Intent intent);

		public virtual StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

		public virtual void OnDestroy () { }

		public void StartForeground (int id, Notification notification) => Phone.Current.Notification = notification;
	}

	public class Notification
	{
		internal string Title;

		public class Builder
		{
			readonly Notification notification = new Notification ();

			public Builder (Context context) { }

			public Builder SetContentIntent (PendingIntent intent) => this;

			public Builder SetContentTitle (string title)
			{
				notification.Title = title;
				return this;
			}

			public Builder SetContentText (string text) => this;

			public Builder SetSmallIcon (int icon) => this;

			public Notification Build () => notification;
		}
	}

	[Flags]
	public enum PendingIntentFlags { UpdateCurrent = 134217728 }

	public class PendingIntent
	{
		public static PendingIntent GetActivity (Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent ();
	}

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		internal string Title;

		public void SetTitle (string title) => Title = title;
	}

	public class FragmentManager
	{
		internal Activity Activity;
	}

	public class DialogFragment : Java.Lang.Object
	{
		internal View View;
		bool dismissed;

		public Activity Activity { get; private set; }

		public Dialog Dialog { get; private set; }

		public virtual void OnCreate (Bundle savedInstanceState) { }

		public virtual View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		public virtual void OnPause () { }

		public virtual void OnDestroy () { }

		public virtual void OnDismiss (IDialogInterface dialog) { }

		public string GetString (int resId) => Activity.GetString (resId);

		public void Show (FragmentManager manager, string tag)
		{
			Activity = manager.Activity;
			OnCreate (null);
			Dialog = new Dialog ();
			View = OnCreateView (new LayoutInflater (Activity), null, null);
			Phone.Current.Dialogs.Add (this);
			// Once laid out, each spinner with items reports its selection, as Android does.
			foreach (var spinner in View.All ().OfType<Spinner> ().Where (s => s.Count > 0))
				spinner.SetSelection (spinner.SelectedItemPosition);
		}

		public void Dismiss ()
		{
			if (dismissed)
				return;
			dismissed = true;
			Phone.Current.Dialogs.Remove (this);
			OnDismiss (Dialog);
			OnPause ();
			OnDestroy ();
		}

		// The stand-in phone saves no instance state, so this is Dismiss.
		public void DismissAllowingStateLoss () => Dismiss ();
	}
}

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string SensorService = "sensor";
		public const string PowerService = "power";

		public Resources Resources => new Resources ();

		public string GetString (int resId) => Phone.Current.GetString (resId);

		public object GetSystemService (string name) => name == SensorService ? Phone.Current.Sensors : new PowerManager ();

		/// <summary>
		/// StartService and BindService run the service's callbacks at once on the caller's thread,
		/// with startId always 1, whereas Android calls them later on the main thread and gives
		/// each start request its own id.
		/// </summary>
		public void StartService (Intent service) => Phone.Current.Service (service).OnStartCommand (service, 0, 1);

		public bool BindService (Intent service, IServiceConnection conn, Bind flags)
		{
			conn.OnServiceConnected (new ComponentName (), Phone.Current.Service (service).OnBind (service));
			return true;
		}

		public void UnbindService (IServiceConnection conn) { }

		public bool StopService (Intent service)
		{
			if (!Phone.Current.Services.Remove (service.Type, out var s))
				return false;
			Phone.Current.Notification = null;
			s.OnDestroy ();
			return true;
		}
	}

	public class Intent
	{
		internal readonly Type Type;

		public Intent (Context packageContext, Type type)
		{
			Type = type;
		}
	}

	[Flags]
	public enum Bind { AutoCreate = 1 }

	public class ComponentName { }

	public interface IServiceConnection
	{
		void OnServiceConnected (ComponentName name, IBinder service);

		void OnServiceDisconnected (ComponentName name);
	}

	public interface IDialogInterface { }

	public interface IDialogInterfaceOnDismissListener
	{
		void OnDismiss (IDialogInterface dialog);
	}

	public interface ISharedPreferences
	{
		string GetString (string key, string defValue);

		ISharedPreferencesEditor Edit ();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString (string key, string value);

		void Apply ();
	}
}

namespace Android.Content.Res
{
	public class Resources
	{
		/// <summary>
		/// Fixed at 1080 by 1920 at density 3, whatever the host; on Android these come from the
		/// device's display.
		/// </summary>
		public DisplayMetrics DisplayMetrics => new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3 };
	}
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences (Context context) => new Preferences ();

		// Kept as "key<TAB>value" lines in a file in the phone's folder, so they outlast the app.
		class Preferences : ISharedPreferences, ISharedPreferencesEditor
		{
			readonly string file = Path.Combine (Phone.Current.Folder, "preferences");
			readonly Dictionary<string, string> values = new Dictionary<string, string> ();

			public Preferences ()
			{
				if (File.Exists (file))
					foreach (var kv in File.ReadAllLines (file).Select (l => l.Split ('\t', 2)))
						values [kv [0]] = kv [1];
			}

			public string GetString (string key, string defValue) => values.TryGetValue (key, out var v) ? v : defValue;

			/// <summary>
			/// Edit hands back this same object, so PutString changes what GetString returns at
			/// once and Apply writes the file before returning; on Android edits show only after
			/// apply or commit, and apply writes to disk in the background.
			/// </summary>
			public ISharedPreferencesEditor Edit () => this;

			public ISharedPreferencesEditor PutString (string key, string value)
			{
				values [key] = value;
				return this;
			}

			public void Apply () => File.WriteAllLines (file, values.Select (kv => kv.Key + "\t" + kv.Value));
		}
	}
}

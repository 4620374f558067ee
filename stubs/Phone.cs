// Stand-in for the phone itself (the host's part, not an Android API): it keeps its storage and
// preferences in a folder, launches the app assembly, plays a sensor CSV (timestamp_ns,x,y,z) to
// the registered listeners, passes touches and menu choices, and reads the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Hardware;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
	public class Phone
	{
		public static Phone Current { get; private set; }

		// Held while the phone handles a touch, a menu choice or a screen read, and by RunOnUiThread.
		public static readonly object UiLock = new object ();

		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

		public readonly string Folder;
		internal readonly string SdCard;
		internal readonly SensorManager Sensors = new SensorManager ();
		internal readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service> ();
		internal readonly List<DialogFragment> Dialogs = new List<DialogFragment> ();
		internal readonly List<string> Toasts = new List<string> ();
		internal Application Application;
		internal Notification Notification;
		Assembly app;
		Type resource;
		Activity activity;
		OptionsMenu menu;
		volatile bool closed;

		// A new phone folder comes with an empty sdcard folder, its external storage.
		public Phone (string folder)
		{
			Folder = Path.GetFullPath (folder);
			SdCard = Path.Combine (Folder, "sdcard");
			if (!Directory.Exists (Folder))
				Directory.CreateDirectory (SdCard);
			Current = this;
		}

		public void Launch (Assembly appAssembly)
		{
			lock (UiLock) {
				app = appAssembly;
				closed = false;
				var types = app.GetTypes ();
				resource = types.Single (t => t.Name == "Resource" && !t.IsNested);
				Application = (Application)Activator.CreateInstance (types.Single (t => t.IsDefined (typeof (ApplicationAttribute))),
					IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
				Application.OnCreate ();
				activity = (Activity)Activator.CreateInstance (types.Single (t => t.GetCustomAttribute<ActivityAttribute> ()?.MainLauncher == true));
				activity.OnCreate (null);
				activity.OnCreateOptionsMenu (menu = new OptionsMenu ());
				activity.OnResume ();
			}
		}

		// Plays the rows on a thread of its own, paced by their timestamps.
		public void PlaySensor (string csvFile)
		{
			var rows = File.ReadLines (csvFile).Where (l => l.Length > 0 && char.IsDigit (l [0]))
				.Select (l => l.Split (',')).ToList ();
			new Thread (() => {
				var clock = System.Diagnostics.Stopwatch.StartNew ();
				long t0 = long.Parse (rows [0] [0]);
				foreach (var row in rows) {
					var e = new SensorEvent {
						Timestamp = long.Parse (row [0]),
						Values = row.Skip (1).Select (v => float.Parse (v, CultureInfo.InvariantCulture)).ToArray ()
					};
					while (!closed && clock.Elapsed.TotalMilliseconds < (e.Timestamp - t0) * 1e-6)
						Thread.Sleep (1);
					if (closed)
						return;
					// Listeners are called on this background thread while the list is locked,
					// unlike Android, which by default delivers sensor events on the main thread.
					lock (Sensors.Listeners)
						foreach (var listener in Sensors.Listeners.ToArray ())
							listener.OnSensorChanged (e);
				}
			}) { IsBackground = true }.Start ();
		}

		public void Menu (string id)
		{
			lock (UiLock)
				activity.OnOptionsItemSelected (menu.Items.FirstOrDefault (i => i.ItemId == ResId ("Id", id))
					?? throw new InvalidOperationException ("no menu item " + id));
		}

		public void Click (string id) => Touch (id, v => v.PerformClick ());

		public void LongClick (string id) => Touch (id, v => v.PerformLongClick ());

		public void Type (string id, string text) => Touch (id, v => ((TextView)v).Text = text);

		public void Select (string id, int index) => Touch (id, v => ((Spinner)v).SetSelection (index));

		public void Back ()
		{
			// With no dialog open Back does nothing here, whereas Android's Back by default
			// finishes the activity.
			lock (UiLock)
				Dialogs.LastOrDefault ()?.Dismiss ();
		}

		// The notification, each view of the activity and of the open dialogs, and the Toasts shown since the last read.
		public string Screen ()
		{
			lock (UiLock) {
				var text = new StringBuilder ();
				if (Notification != null)
					text.AppendLine ("notification: " + Notification.Title);
				Describe (activity.Content, text);
				foreach (var dialog in Dialogs) {
					text.AppendLine ("dialog: " + dialog.Dialog.Title);
					Describe (dialog.View, text);
				}
				lock (Toasts) {
					Toasts.ForEach (t => text.AppendLine ("toast: " + t));
					Toasts.Clear ();
				}
				return text.ToString ();
			}
		}

		public void Close ()
		{
			closed = true;
			lock (UiLock) {
				if (activity == null)
					return;
				while (Dialogs.Count > 0)
					Dialogs [^1].Dismiss ();
				activity.OnPause ();
				activity.OnDestroy ();
				activity = null;
			}
		}

		void Touch (string id, Action<View> action)
		{
			lock (UiLock) {
				var root = Dialogs.Count > 0 ? Dialogs [^1].View : activity.Content;
				action (root.FindViewById (ResId ("Id", id)) ?? throw new InvalidOperationException ("no view " + id + " on the screen"));
			}
		}

		void Describe (View root, StringBuilder text)
		{
			foreach (var v in root.All ())
				text.AppendLine ("  " + (v.Id != 0 ? ResName ("Id", v.Id) : "-") + " " + v.GetType ().Name + v.Read ());
		}

		internal Service Service (Android.Content.Intent intent)
		{
			if (!Services.TryGetValue (intent.Type, out var service))
				Services [intent.Type] = service = (Service)Activator.CreateInstance (intent.Type);
			return service;
		}

		// Resources: the app's Resource class names the ids; its XML files are in the Resources folder beside it.
		FieldInfo [] Fields (string kind) => resource.GetNestedType (kind).GetFields ();

		internal int ResId (string kind, string name) => (int?)Fields (kind).FirstOrDefault (f => f.Name == name)?.GetValue (null)
			?? throw new InvalidOperationException ("no resource " + kind + "." + name);

		internal string ResName (string kind, int id) => Fields (kind).FirstOrDefault (f => (int)f.GetValue (null) == id)?.Name
			?? throw new InvalidOperationException ("no resource " + kind + " 0x" + id.ToString ("x"));

		XElement Xml (string file) => XDocument.Load (Path.Combine (Path.GetDirectoryName (app.Location), "Resources", file)).Root;

		internal string GetString (int id)
		{
			string name = ResName ("String", id);
			return Xml ("values/Strings.xml").Elements ("string").FirstOrDefault (e => (string)e.Attribute ("name") == name)?.Value
				?? throw new InvalidOperationException ("no string " + name + " in values/Strings.xml");
		}

		string Text (XElement x, string attribute)
		{
			string text = (string)x.Attribute (android + attribute);
			return text != null && text.StartsWith ("@string/") ? GetString (ResId ("String", text.Substring (8))) : text;
		}

		internal View Inflate (int layout, Android.Content.Context context) => Build (Xml ("layout/" + ResName ("Layout", layout) + ".axml"), context);

		View Build (XElement x, Android.Content.Context context)
		{
			var type = typeof (View).Assembly.GetType ("Android.Widget." + x.Name.LocalName)
				?? throw new InvalidOperationException ("no view type " + x.Name.LocalName);
			var v = (View)Activator.CreateInstance (type, context);
			string id = (string)x.Attribute (android + "id");
			if (id != null)
				v.Id = ResId ("Id", id.Substring (id.IndexOf ('/') + 1));
			if (v is TextView textView && x.Attribute (android + "text") != null)
				textView.Text = Text (x, "text");
			v.LayoutParameters = new ViewGroup.LayoutParams (Size (x, "layout_width"), Size (x, "layout_height"));
			foreach (var child in x.Elements ())
				((ViewGroup)v).AddView (Build (child, context));
			return v;
		}

		/// <summary>
		/// -2 and -1 are Android's WRAP_CONTENT and MATCH_PARENT; every other value, fixed sizes
		/// included, becomes -1 here, where Android would keep the given size.
		/// </summary>
		static int Size (XElement x, string attribute) => (string)x.Attribute (android + attribute) == "wrap_content" ? -2 : -1;

		internal void InflateMenu (int menuRes, OptionsMenu into)
		{
			foreach (var item in Xml ("menu/" + ResName ("Menu", menuRes) + ".xml").Elements ("item")) {
				string id = (string)item.Attribute (android + "id");
				into.Items.Add (new MenuItem { ItemId = ResId ("Id", id.Substring (id.IndexOf ('/') + 1)), Title = Text (item, "title") });
			}
		}

		internal class OptionsMenu : IMenu
		{
			internal readonly List<MenuItem> Items = new List<MenuItem> ();
		}

		internal class MenuItem : IMenuItem
		{
			public int ItemId { get; set; }

			public string Title;
		}
	}
}

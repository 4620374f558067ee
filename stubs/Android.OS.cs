// Stand-in for Xamarin's Mono.Android (Android.OS, Android.Hardware, Android.Runtime, Android.Util):
// only what the app calls. The sensor is a device: the phone plays a CSV file to its listeners.
using System;
using System.Collections.Generic;
using System.IO;
using AndroidStandIn;

namespace Android.OS
{
	public class Bundle { }

	public interface IBinder { }

	public class Binder : Java.Lang.Object, IBinder { }

	[Flags]
	public enum WakeLockFlags { Partial = 1 }

	public class PowerManager
	{
		public WakeLock NewWakeLock (WakeLockFlags levelAndFlags, string tag) => new WakeLock ();

		public class WakeLock
		{
			/// <summary>
			/// Acquire and Release do nothing here; on Android a held partial wake lock keeps the
			/// CPU running.
			/// </summary>
			public void Acquire () { }

			public void Release () { }
		}
	}

	// External storage is the folder sdcard in the phone's folder: mounted while it exists.
	public static class Environment
	{
		public const string MediaMounted = "mounted";
		public const string MediaMountedReadOnly = "mounted_ro";
		public const string DirectoryDocuments = "Documents";
		public const string DirectoryDownloads = "Download";

		public static string ExternalStorageState => Directory.Exists (Phone.Current.SdCard) ? MediaMounted : "removed";

		public static Java.IO.File GetExternalStoragePublicDirectory (string type) => new Java.IO.File (Path.Combine (Phone.Current.SdCard, type));
	}
}

namespace Android.Hardware
{
	public enum SensorType { LinearAcceleration = 10 }

	public enum SensorDelay { Fastest = 0 }

	public enum SensorStatus { }

	public class Sensor { }

	public class SensorEvent
	{
		public long Timestamp { get; internal set; }

		public IList<float> Values { get; internal set; }
	}

	public interface ISensorEventListener
	{
		void OnAccuracyChanged (Sensor sensor, SensorStatus accuracy);

		void OnSensorChanged (SensorEvent e);
	}

	public class SensorManager
	{
		internal readonly List<ISensorEventListener> Listeners = new List<ISensorEventListener> ();

		public Sensor GetDefaultSensor (SensorType type) => new Sensor ();

		/// <summary>
		/// The rate is ignored: events arrive at the pace of the played CSV rows.
		/// </summary>
		public bool RegisterListener (ISensorEventListener listener, Sensor sensor, SensorDelay rate)
		{
			lock (Listeners)
				Listeners.Add (listener);
			return true;
		}

		public void UnregisterListener (ISensorEventListener listener)
		{
			lock (Listeners)
				Listeners.Remove (listener);
		}
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0 }

	public class GeneratedEnumAttribute : Attribute { }

	public static class ResourceIdManager
	{
		public static void UpdateIdValues () { }
	}
}

namespace Android.Util
{
	public static class Log
	{
		public static void Debug (string tag, string msg) => Console.Error.WriteLine ("D/" + tag + ": " + msg);
	}

	public class DisplayMetrics
	{
		public int WidthPixels, HeightPixels;
		public float Density;
	}
}

/*
 * Finds or creates an application-named folder on shared external storage, builds file paths in
 * it, and exports the X,Y points of a chart series to a text file there. The file property and
 * SaveLineSeries each check the storage state themselves, so neither depends on an earlier call.
 * When storage cannot be written, callers get null or a status message rather than an exception.
 */
using System;
using Android.Content;
using Android.OS;
using System.IO;
using Java.IO;
using OxyPlot.Series;
using nsMotionSensor;

namespace MyFileSystemProcs
{
	public class MyFile
	{
		/// <summary>
		/// Fixed file name, so each SaveLineSeries call rewrites the same file.
		/// </summary>
		static string _baseOfFilename = "Vibrometer_";
		string tag = "MyFile";
		Context _ctx;
		/// <summary>
		/// Holds only the last result of the file getter, which recomputes it on every read.
		/// </summary>
		Java.IO.File _file;
		char dirSeparator = System.IO.Path.DirectorySeparatorChar;

		public MyFile (Context ctx)
		{
			_ctx = ctx;
		}

		/// <summary>
		/// Each read may create the folder as a side effect. It yields null when storage is
		/// unmounted, read-only, or the folder cannot be made.
		/// </summary>
		public Java.IO.File file {
			get {
				string state = Android.OS.Environment.ExternalStorageState;

				if (Android.OS.Environment.MediaMounted.Equals (state)) {
					Java.IO.File ff = new Java.IO.File (
						                  Android.OS.Environment.GetExternalStoragePublicDirectory (
							                  Android.OS.Environment.DirectoryDocuments), 
						                  _ctx.GetString (Resource.String.ApplicationName));
					MyUtils.util.logd (tag, "checking " + ff.ToString () + " for writing...");
					// check if there is a directory
					if (!ff.Exists ()) {
						if (ff.Mkdirs ()) {
							MyUtils.util.logd (tag, "file mkdir succes");
							_file = ff;
						} else {
							// can't write to this directory
							MyUtils.util.logd (tag, "file mkdir failed");
							_file = null;
						}
					} else {
						// dir exists
						_file = ff;
					}
				} else if (Android.OS.Environment.MediaMountedReadOnly.Equals (state)) {
					// read only data
					_file = null;
				} else {
					// no external storage present
					_file = null;
				}
				return _file;
			}
		}

		public string getPathfileName (string filename)
		{
			if (file != null) {
				// The Java.IO.File converts to its path text here, giving the folder path, a
				// separator, then the name.
				return file + Java.IO.File.Separator + filename;
			}
			return null;
		}

		public string SaveLineSeries (Context ctx, ref LineSeries s)
		{
			string state = Android.OS.Environment.ExternalStorageState;
			if (Android.OS.Environment.MediaMounted.Equals (state)) {
				// Uses the Downloads folder, unlike the file property, which uses Documents.
				Java.IO.File ff = new Java.IO.File (
					                  Android.OS.Environment.GetExternalStoragePublicDirectory (Android.OS.Environment.DirectoryDownloads), 
					                  ctx.GetString (Resource.String.ApplicationName));
				if (!ff.Exists ()) {
					// The Mkdirs result is ignored; if it fails, the FileWriter below throws and
					// the message is returned.
					ff.Mkdirs ();
				}
				ff = new Java.IO.File (ff.ToString () + "/" + _baseOfFilename);
				try {
					BufferedWriter writer = new BufferedWriter (new FileWriter (ff));
					try {
						for (int i = 0; i < s.Points.Count; i++) {
							// Writes one "x,y" text line per point, in series order.
							writer.Write (s.Points [i].X.ToString () + "," + s.Points [i].Y.ToString () + "\n");
						}
						writer.Flush ();
					} finally {
						// Closed when a write fails too; an IOException from Close is caught below.
						writer.Close ();
					}
				} catch (Java.IO.IOException e) {
					// Failures come back as the exception text, which the caller shows as a toast.
					return e.ToString ();
				}
				return "Data points save successfully";
			} else if (Android.OS.Environment.MediaMountedReadOnly.Equals (state)) {
				return "External sotorage read only";
			} else {
				return "External storage not available";
			}
		}
	}
}

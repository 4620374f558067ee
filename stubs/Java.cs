// Stand-in for Xamarin's Java.Lang and Java.IO bindings: only what the app calls, working on System.IO.
using System;
using System.IO;

namespace Java.Lang
{
	public class Object { }
}

namespace Java.IO
{
	public class IOException : System.Exception
	{
		public IOException (string message) : base (message) { }

		public override string ToString () => GetType ().FullName + ": " + Message;
	}

	public class File : Java.Lang.Object
	{
		public static readonly string Separator = "/";
		readonly string path;

		public File (string path)
		{
			this.path = path;
		}

		public File (File parent, string child) : this (Path.Combine (parent.path, child)) { }

		public bool Exists () => System.IO.File.Exists (path) || Directory.Exists (path);

		/// <summary>
		/// Returns true also when the folder already exists, unlike Java, which returns false then.
		/// </summary>
		public bool Mkdirs ()
		{
			try {
				Directory.CreateDirectory (path);
				return true;
			} catch (System.IO.IOException) {
				return false;
			}
		}

		public override string ToString () => path;
	}

	public class Writer : Java.Lang.Object
	{
		internal TextWriter Text;

		public void Write (string str) => Text.Write (str);

		public void Flush () => Text.Flush ();

		public void Close () => Text.Dispose ();
	}

	public class FileWriter : Writer
	{
		public FileWriter (File file)
		{
			try {
				Text = new StreamWriter (file.ToString ());
			} catch (System.Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException) {
				throw new IOException (file + ": " + e.Message);
			}
		}
	}

	public class BufferedWriter : Writer
	{
		public BufferedWriter (Writer writer)
		{
			Text = writer.Text;
		}
	}
}

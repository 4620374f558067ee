// The host's part: starts the app on the stand-in phone and passes it the user's commands, one a
// line, from the file named by the argument, else from standard input. The phone's folder is
// $PHONE_DIR, else ./phone.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using AndroidStandIn;

var input = args.Length > 0 ? new StreamReader (args [0]) : Console.In;
var phone = new Phone (Environment.GetEnvironmentVariable ("PHONE_DIR") ?? "phone");
string line;
while ((line = input.ReadLine ()) != null) {
	var word = line.Trim ().Split (' ', 3);
	try {
		switch (word [0]) {
		case "start": phone.Launch (Assembly.Load ("nsMotionSensor")); break;
		case "sensor": phone.PlaySensor (word [1]); break;
		case "wait": Thread.Sleep (TimeSpan.FromSeconds (double.Parse (word [1]))); break;
		case "menu": phone.Menu (word [1]); break;
		case "click": phone.Click (word [1]); break;
		case "longclick": phone.LongClick (word [1]); break;
		case "type": phone.Type (word [1], word.Length > 2 ? word [2] : ""); break;
		case "select": phone.Select (word [1], int.Parse (word [2])); break;
		case "back": phone.Back (); break;
		case "screen": Console.Write (phone.Screen ()); break;
		case "quit": phone.Close (); return;
		case "": break;
		default: Console.WriteLine ("unknown command: " + word [0]); break;
		}
	} catch (Exception e) {
		Console.WriteLine ("error: " + e.Message);
	}
}
phone.Close ();

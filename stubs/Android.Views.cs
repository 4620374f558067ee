// Stand-in for Xamarin's Mono.Android (Android.Views, Android.Widget): only what the app calls.
// Views are inflated from the app's layout XML; Read () is what the phone's screen read shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using AndroidStandIn;

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		internal readonly Context Context;

		public View (Context context)
		{
			Context = context;
		}

		public int Id { get; set; }

		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		public event EventHandler Click;

		public event EventHandler LongClick;

		internal void PerformClick () => Click?.Invoke (this, EventArgs.Empty);

		internal void PerformLongClick () => LongClick?.Invoke (this, EventArgs.Empty);

		public View FindViewById (int id) => All ().FirstOrDefault (v => v.Id == id);

		public T FindViewById<T> (int id) where T : View => (T)FindViewById (id);

		internal virtual IEnumerable<View> All () => new [] { this };

		internal virtual string Read () => "";
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View> ();

		public ViewGroup (Context context) : base (context) { }

		public void AddView (View child) => children.Add (child);

		internal override IEnumerable<View> All () => base.All ().Concat (children.SelectMany (c => c.All ()));

		public class LayoutParams
		{
			public int Width, Height;

			public LayoutParams (int width, int height)
			{
				Width = width;
				Height = height;
			}
		}
	}

	public class LayoutInflater
	{
		readonly Context context;

		public LayoutInflater (Context context)
		{
			this.context = context;
		}

		/// <summary>
		/// Root and attachToRoot are ignored, so the view is never added to root, unlike Android,
		/// which attaches it when attachToRoot is true.
		/// </summary>
		public View Inflate (int resource, ViewGroup root, bool attachToRoot) => Phone.Current.Inflate (resource, context);
	}

	public interface IMenu { }

	public interface IMenuItem
	{
		int ItemId { get; }
	}

	public class MenuInflater
	{
		public void Inflate (int menuRes, IMenu menu) => Phone.Current.InflateMenu (menuRes, (Phone.OptionsMenu)menu);
	}
}

namespace Android.Widget
{
	using Android.Views;

	public class LinearLayout : ViewGroup
	{
		public LinearLayout (Context context) : base (context) { }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout (Context context) : base (context) { }
	}

	public class TextView : View
	{
		public TextView (Context context) : base (context) { }

		public string Text { get; set; } = "";

		internal override string Read () => " \"" + Text + "\"";
	}

	public class Button : TextView
	{
		public Button (Context context) : base (context) { }
	}

	public class EditText : TextView
	{
		public EditText (Context context) : base (context) { }
	}

	public class AdapterView : ViewGroup
	{
		public AdapterView (Context context) : base (context) { }

		public class ItemSelectedEventArgs : EventArgs { }
	}

	public class Spinner : AdapterView
	{
		ArrayAdapter adapter;

		public Spinner (Context context) : base (context) { }

		public ArrayAdapter Adapter {
			get { return adapter; }
			set {
				adapter = value;
				SelectedItemPosition = Count > 0 ? 0 : -1;
			}
		}

		public int Count => adapter?.Count ?? 0;

		public int SelectedItemPosition { get; private set; } = -1;

		public object SelectedItem => SelectedItemPosition >= 0 ? adapter.Items [SelectedItemPosition] : null;

		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		public void SetSelection (int position)
		{
			if (position < 0 || position >= Count)
				throw new ArgumentOutOfRangeException (nameof (position), position, "the spinner has " + Count + " entries");
			SelectedItemPosition = position;
			ItemSelected?.Invoke (this, new ItemSelectedEventArgs ());
		}

		// Each entry as its row shows it, the selected one marked with a star.
		internal override string Read () => " [" + string.Join (", ", Enumerable.Range (0, Count).Select (
			i => adapter.Row (i) + (i == SelectedItemPosition ? "*" : ""))) + "]";
	}

	// Shows an item by inflating the row layout and setting the text view's text, as Android does.
	public class ArrayAdapter : Java.Lang.Object
	{
		readonly Context context;
		readonly int resource, textViewResourceId;
		internal readonly IList Items;

		public ArrayAdapter (Context context, int resource, int textViewResourceId, IList objects)
		{
			this.context = context;
			this.resource = resource;
			this.textViewResourceId = textViewResourceId;
			Items = objects;
		}

		public int Count => Items.Count;

		internal string Row (int position)
		{
			var text = Phone.Current.Inflate (resource, context).FindViewById<TextView> (textViewResourceId)
				?? throw new InvalidOperationException ("row layout has no text view " + Phone.Current.ResName ("Id", textViewResourceId));
			text.Text = Items [position].ToString ();
			return text.Text;
		}
	}

	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast
	{
		string text;

		/// <summary>
		/// Duration is ignored, and Show prints the text and queues it for the next screen read
		/// rather than displaying it.
		/// </summary>
		public static Toast MakeText (Context context, string text, ToastLength duration) => new Toast { text = text };

		public void Show ()
		{
			Console.WriteLine ("Toast: " + text);
			lock (Phone.Current.Toasts)
				Phone.Current.Toasts.Add (text);
		}
	}
}

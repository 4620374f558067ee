/*
 * A dialog for managing named routes in the app database and saving the sensor service's current
 * VDV sum under the selected route. OnCreateView inflates the layout, wires the four buttons and
 * fills the route spinner. The add, delete and rename handlers each change the database and then
 * call populateRouteSpinner to rebuild the list. Save writes a route row and closes the dialog,
 * and closing is passed on to the hosting activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.OS;
using Android.Widget;
using System.Collections.Generic;

namespace nsMotionSensor
{
	public class SaveToVDVDbase : DialogFragment
	{
		private string tag = "SaveToVDVDbase";
		private View mView;
		private Button add, del, save, rename;
		private Spinner mSpinnerForRoutes;
		/// <summary>
		/// Holds the route names from the last populateRouteSpinner call and is used by the add
		/// handler's duplicate check.
		/// </summary>
		List<string> mRouteList = new List<string> ();

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

			Dialog.SetTitle ("Save VDV");
			mView = inflater.Inflate (Resource.Layout.SaveToDBLayout, container, false);
			add = mView.FindViewById<Button> (Resource.Id.addbutton);
			add.Click += addButtonOnClick;
			del = mView.FindViewById<Button> (Resource.Id.delbutton);
			del.Click += delButtonOnClick;
			save = mView.FindViewById<Button> (Resource.Id.savebutton);
			save.Click += saveButtonOnClick;
			rename = mView.FindViewById<Button> (Resource.Id.renamebutton);
			rename.Click += renameButtonOnClick;

			mSpinnerForRoutes = mView.FindViewById<Spinner> (Resource.Id.routespinner);
			populateRouteSpinner ();

			return mView;
		}

		void saveButtonOnClick (object sender, EventArgs e)
		{
			// Reads the VDV sum from the service reached through the app's bound service
			// connection.
			MySensorService msensor = MyApp.MyAppServiceConnection.Binder.GetService ();
			Spinner spinner_routes = mView.FindViewById<Spinner>(Resource.Id.routespinner);
			// Nothing is saved and the dialog stays open when the spinner has no routes.
			if (spinner_routes != null && spinner_routes.Count > 0){
				var addToRoute = new Route () {
					RouteName = spinner_routes.SelectedItem.ToString(),
					VDVSum = msensor.VdvSum.ToString()
				};

				MyApp.dbconn.AddRoute (addToRoute);
				Dismiss ();
			}
		}

		void addButtonOnClick (object sender, EventArgs e)
		{
			EditText editText_route_name = mView.FindViewById<EditText> (Resource.Id.edit_route_add);
			Spinner spinner_routes = mView.FindViewById<Spinner>(Resource.Id.routespinner);

			if (editText_route_name.Text.Length > 0) {
				bool routeAlreadyExist = false;

				// The duplicate check only runs when the spinner has routes. For example, with
				// routes "A" and "B", typing "B" returns here without writing anything.
				if (spinner_routes != null && spinner_routes.Count > 0) {
					foreach(string s in mRouteList){
						if (s.Equals(editText_route_name.Text)) {
							routeAlreadyExist = true;
							return;
						}
					}
				} 
				if(!routeAlreadyExist){
					Route r = new Route ();
					r.RouteName = editText_route_name.Text;
					MyApp.dbconn.AddRoute (r);
					populateRouteSpinner ();
				}
			}

		}
		void delButtonOnClick (object sender, EventArgs e)
		{
			Spinner spinner_routes = mView.FindViewById<Spinner>(Resource.Id.routespinner);
			// Deletes every route row matching the selected name, then refreshes the list.
			if (spinner_routes != null && spinner_routes.Count > 0) {
				string rName = spinner_routes.SelectedItem.ToString ();
				MyApp.dbconn.DelRouteByName (rName);
				populateRouteSpinner ();

			}
		}
		void renameButtonOnClick (object sender, EventArgs e)
		{
			Spinner spinner_routes = mView.FindViewById<Spinner>(Resource.Id.routespinner);
			EditText editText_route_name = mView.FindViewById<EditText> (Resource.Id.edit_route_add);
			// Needs both a selected route and a non-empty new name.
			if (spinner_routes != null && spinner_routes.Count > 0 && editText_route_name.Text.Length > 0) {
				string newName = editText_route_name.Text;
				string oldName = spinner_routes.SelectedItem.ToString ();
				MyApp.dbconn.renameRoute (oldName, newName);
				populateRouteSpinner ();

			}
		}


		public void populateRouteSpinner ()
		{
			// Replaces the cached names so that later duplicate checks see the current database
			// contents.
			mRouteList = MyApp.dbconn.QueryAllUniqueRouteName ();
			var spinnerArrayAdapter = new ArrayAdapter (Activity, Resource.Layout.spinnerrow, Resource.Id.dropdown_textview, mRouteList);
			mSpinnerForRoutes.Adapter = spinnerArrayAdapter;
			// Selects the last entry. With three routes the selection goes to index 2.
			if (mSpinnerForRoutes.Count > 0)
				mSpinnerForRoutes.SetSelection (mSpinnerForRoutes.Count - 1);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			MyUtils.util.logd (tag, "ondestroy fired");
			DismissAllowingStateLoss ();

		}

		/// <summary>
		/// The hosting activity must implement IDialogInterfaceOnDismissListener; otherwise the
		/// cast throws InvalidCastException.
		/// </summary>
		public override void OnDismiss (Android.Content.IDialogInterface dialog)
		{
			base.OnDismiss (dialog);
			((Android.Content.IDialogInterfaceOnDismissListener)Activity).OnDismiss (dialog);
		}

	}
}

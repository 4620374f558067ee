// Stand-in for OxyPlot.Xamarin.Android's PlotView: a view that attaches itself to its model, so that
// InvalidatePlot (true) updates the series from their ItemsSource as the real view does before it
// draws. It draws nothing; the screen read shows the title and each series' points.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using global::Android.Content;
using global::Android.Views;
using OxyPlot.Series;

namespace OxyPlot.Xamarin.Android
{
	public class PlotView : View, IPlotView
	{
		static readonly PropertyInfo actualPoints = typeof (DataPointSeries).GetProperty ("ActualPoints", BindingFlags.Instance | BindingFlags.NonPublic);
		PlotModel model;

		public PlotView (Context context) : base (context) { }

		public PlotModel Model {
			get { return model; }
			set {
				model = value;
				((IPlotModel)model).AttachPlotView (this);
			}
		}

		public PlotController ActualController { get; } = new PlotController ();

		public PlotModel ActualModel => model;

		Model IView.ActualModel => model;

		IController IView.ActualController => ActualController;

		public OxyRect ClientArea => new OxyRect (0, 0, 0, 0);

		public void InvalidatePlot (bool updateData = true) => ((IPlotModel)model).Update (updateData);

		public void HideTracker () { }

		public void ShowTracker (TrackerHitResult trackerHitResult) { }

		public void SetClipboardText (string text) { }

		public void SetCursorType (CursorType cursorType) { }

		public void HideZoomRectangle () { }

		public void ShowZoomRectangle (OxyRect rectangle) { }

		internal override string Read () => " \"" + model.Title + "\"" + string.Concat (model.Series.OfType<DataPointSeries> ().Select (s => {
			var points = (List<DataPoint>)actualPoints.GetValue (s);
			return points.Count == 0 ? "; 0 points" : "; " + points.Count + " points, last (" + points [^1].X.ToString ("g4") + ", " + points [^1].Y.ToString ("g4") + ")";
		}));
	}
}

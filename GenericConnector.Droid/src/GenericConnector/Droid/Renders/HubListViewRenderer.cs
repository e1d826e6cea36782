/*
 * Registered for every Xamarin.Forms ListView in the app, so each native list's selector, its
 * touch and selection highlight, uses the ListBackground drawable.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(GenericConnector.Droid.Renders.HubListViewRenderer))]
namespace GenericConnector.Droid.Renders
{
    using Android.Content.Res;
    using Android.Graphics.Drawables;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    public class HubListViewRenderer : ListViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            var listView = this.Control;
            listView.Selector = Resources.GetDrawable(Resource.Drawable.ListBackground);
        }
    }
}

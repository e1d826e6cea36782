/*
 * Registered for every StackLayout in the app, so each native view is given the ListItemBackground
 * drawable as its background when its element changes.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.StackLayout), typeof(GenericConnector.Droid.Renders.HubStackLayoutRenderer))]
namespace GenericConnector.Droid.Renders
{
    using Android.Graphics.Drawables;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    public class HubStackLayoutRenderer : VisualElementRenderer<View>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            this.SetBackgroundResource(Resource.Drawable.ListItemBackground);
            base.OnElementChanged(e);
        }
    }
}

using Xamarin.Forms;

namespace GenericConnector.View
{
    /// <summary>
    /// Where the camera preview shows; its page gives it the size of the surface it may fill.
    /// </summary>
    public class HubCameraView : Xamarin.Forms.View
    {
        public int SurfaceWidth { get; set; }

        public int SurfaceHeight { get; set; }
    }
}

/*
 * Shows the shared camera view as a ZXing barcode-scanning surface and sizes it so the preview
 * keeps the chosen camera resolution's aspect ratio. The first renderer creates one scanning
 * options object; its resolution selector picks the preview size nearest to square, caches it, and
 * derives width and height requests from the view's surface size. Later renderers reuse the cached
 * size for the current orientation, and one orientation handler on the shared Android service
 * resizes the view on rotation. Scan results go to the service as text. All state is static, so
 * the view attached last is the one resized.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(GenericConnector.View.HubCameraView), typeof(GenericConnector.Droid.Renders.HubCameraRenderer))]
namespace GenericConnector.Droid.Renders
{
    using System;
    using System.Collections.Generic;
    using Android.App;
    using Android.Content;
    using Android.Hardware;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using Android.Graphics;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using GenericConnector.Droid.Services;
    using GenericConnector.View;

    using ZXing;
    using ZXing.Mobile;
    using ZXing.Common;
    using ZXing.QrCode;
    using GenericConnector.ScanConnection.Model;

    public class HubCameraRenderer : ViewRenderer
    {
        /// <summary>
        /// Overwritten by each new element, so the rotation handler and SetCameraSize always act on
        /// the view attached most recently.
        /// </summary>
        private static HubCameraView cameraView;
        private static bool isPortrait;
        /// <summary>
        /// Zero means this orientation has not been measured yet; the sizes are filled by
        /// SetCameraSize or derived from the other orientation by the rotation handler.
        /// </summary>
        private static int cameraPortraitWidth = 0;
        private static int cameraPortraitHeight = 0;
        private static int cameraLandscapeWidth = 0;
        private static int cameraLandscapeHeight = 0;
        /// <summary>
        /// Found once and then returned on every later selector call, so the search and
        /// SetCameraSize run only the first time.
        /// </summary>
        private static CameraResolution optimalResolution = null;
        private static MobileBarcodeScanningOptions options = null;
        private static bool orientationHandlerAdded = false;

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            cameraView = e.NewElement as HubCameraView;
            // A square surface counts as landscape.
            isPortrait = cameraView.SurfaceHeight > cameraView.SurfaceWidth;

            // The options, and with them the selector bound to the first renderer, are shared by
            // all later renderers.
            if (options == null)
            {
                options = new MobileBarcodeScanningOptions();
                options.CameraResolutionSelector = this.GetBestRatioPreviewSize;
            }

            if (isPortrait)
            {
                // The size is applied only if it was measured for this orientation; otherwise it
                // waits for SetCameraSize, called from the selector.
                if (cameraPortraitWidth != 0 && cameraPortraitHeight != 0)
                {
                    cameraView.WidthRequest = cameraPortraitWidth;
                    cameraView.HeightRequest = cameraPortraitHeight;
                }
            }
            else
            {
                if (cameraLandscapeWidth != 0 && cameraLandscapeHeight != 0)
                {
                    cameraView.WidthRequest = cameraLandscapeWidth;
                    cameraView.HeightRequest = cameraLandscapeHeight;
                }
            }

            // The scan callback does not answer the view; it only stores the result text on the
            // shared service.
            ZXingSurfaceView zview = new ZXingSurfaceView(AndroidService.Instance.Activity, options, delegate(ZXing.Result result)
            {
                AndroidService.Instance.ScanResult = result.ToString();
            }
                                         );

            base.SetNativeControl(zview);

            // Fills in the size of the orientation not yet measured from the one that is (the
            // same view turned: its long side stays the screen's short side), then applies it. It
            // reads only the shared fields, so one handler on the shared service serves every renderer.
            if (orientationHandlerAdded)
                return;
            orientationHandlerAdded = true;
            AndroidService.Instance.orientationChangeHandler += delegate(object sender, OrientationChangeEventArgs args)
            {
                isPortrait = args.Height > args.Width;
                if (isPortrait)
                {
                    if (cameraPortraitWidth == 0 && cameraPortraitHeight == 0)
                    {
                        cameraPortraitWidth = cameraLandscapeHeight;
                        // Example: landscape measured as 1280x720 gives portrait width 720 and
                        // height 1280*720/720 = 1280, using integer math.
                        cameraPortraitHeight = cameraLandscapeWidth * cameraPortraitWidth / cameraLandscapeHeight;
                    }

                    cameraView.WidthRequest = cameraPortraitWidth;
                    cameraView.HeightRequest = cameraPortraitHeight;
                }
                else
                {
                    if (cameraLandscapeWidth == 0 && cameraLandscapeHeight == 0)
                    {
                        cameraLandscapeWidth = cameraPortraitHeight;
                        // Example: portrait measured as 540x960 gives landscape width 960 and
                        // height 960*540/960 = 540.
                        cameraLandscapeHeight = cameraLandscapeWidth * cameraPortraitWidth / cameraPortraitHeight;
                    }

                    cameraView.WidthRequest = cameraLandscapeWidth;
                    cameraView.HeightRequest = cameraLandscapeHeight;
                }
            };
        }

        private CameraResolution GetBestRatioPreviewSize(List<CameraResolution> availableResolutions)
        {
            if (optimalResolution != null)
                return optimalResolution;

            var max = 0;
            var minDiff = double.MaxValue;
            var ratio = 1.0;

            foreach (var r in availableResolutions)
            {
                // The distance from a ratio of 1.0 picks the size nearest to square. For example,
                // 640x480 (1.333, distance 0.333) beats 1280x720 (1.778, distance 0.778).
                var rRatio = (double)r.Width / r.Height;
                var diff = Math.Abs(rRatio - ratio);
                if (optimalResolution == null || diff < minDiff)
                {
                    optimalResolution = r;
                    minDiff = diff;
                    max = r.Width * r.Height;
                }
                else
                {
                    // Ties on ratio are broken by the larger pixel count, so 1280x960 beats
                    // 640x480.
                    if (diff == minDiff && r.Width * r.Height > max)
                    {
                        optimalResolution = r;
                        minDiff = diff;
                        max = r.Width * r.Height;
                    }
                }
            }

            SetCameraSize();

            return optimalResolution;
        }

        private void SetCameraSize()
        {
            if (isPortrait)
            {
                cameraPortraitHeight = cameraView.SurfaceWidth;
                // Portrait example: surface width 1080 and resolution 1280x720 give height 1080
                // and width 720*1080/1280 = 607 after integer division.
                cameraPortraitWidth = optimalResolution.Height * cameraPortraitHeight / optimalResolution.Width;
                cameraView.WidthRequest = cameraPortraitWidth;
                cameraView.HeightRequest = cameraPortraitHeight;
            }
            else
            {
                // Landscape example: surface height 1080 and resolution 640x480 give width 1080
                // and height 480*1080/640 = 810.
                cameraLandscapeWidth = cameraView.SurfaceHeight;
                cameraLandscapeHeight = optimalResolution.Height * cameraLandscapeWidth / optimalResolution.Width;
                cameraView.WidthRequest = cameraLandscapeWidth;
                cameraView.HeightRequest = cameraLandscapeHeight;
            }
        }
    }
}

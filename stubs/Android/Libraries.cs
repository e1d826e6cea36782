// Stand-in for the phone's libraries: the ZXing.Mobile scanner view (decoding with ZXing.Net), Insights (records nothing), their resource id classes, and the export attributes of Xamarin.Forms' Android platform.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public CameraResolution() { }
        public CameraResolution(int width, int height) { Width = width; Height = height; }
        public int Width { get; set; }
        public int Height { get; set; }
        public override string ToString() => $"{Width}x{Height}";
    }

    public class MobileBarcodeScanningOptions
    {
        public Func<List<CameraResolution>, CameraResolution> CameraResolutionSelector { get; set; }
    }

    /// <summary>The camera preview. It starts when shown; the phone's `scan TEXT` puts a QR code of TEXT before it.</summary>
    public class ZXingSurfaceView : global::Android.Views.View
    {
        private readonly MobileBarcodeScanningOptions options;
        private readonly Action<Result> callback;

        public ZXingSurfaceView(global::Android.App.Activity activity, MobileBarcodeScanningOptions options, Action<Result> callback) : base(activity)
        {
            this.options = options ?? new MobileBarcodeScanningOptions();
            this.callback = callback;
        }

        /// <summary>Stand-in state: the preview size chosen when the preview started (null before).</summary>
        public CameraResolution PreviewResolution { get; private set; }
        internal bool Started { get; private set; }

        internal void StartPreview()
        {
            Started = true;
            // The sizes handed to CameraResolutionSelector are a fixed three here, not the
            // camera's supported preview sizes as in ZXing.Mobile. With no selector, or one that
            // returns null, the first, 1920x1080, is used.
            var sizes = new List<CameraResolution> { new CameraResolution(1920, 1080), new CameraResolution(1280, 720), new CameraResolution(640, 480) };
            PreviewResolution = options.CameraResolutionSelector?.Invoke(sizes) ?? sizes[0];
        }

        /// <summary>Makes a QR code image of the text, decodes it and hands the result to the callback off the main thread.</summary>
        internal string Scan(string text)
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new Common.EncodingOptions { Width = 400, Height = 400, Margin = 2 },
            };
            var image = writer.Write(text);
            var reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = new[] { BarcodeFormat.QR_CODE };
            var result = reader.Decode(new RGBLuminanceSource(image.Pixels, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.BGRA32));
            if (result == null)
                return "?? the camera could not read the code";
            var context = SynchronizationContext.Current;
            context?.OperationStarted();
            Task.Run(() =>
            {
                try { callback?.Invoke(result); }
                catch (Exception e) { global::Android.Runtime.Phone.Crash(e); }
                finally { context?.OperationCompleted(); }
            });
            return null;
        }
    }

    public partial class Resource
    {
        public partial class Id { public static int contentFrame; }
        public partial class Layout { public static int zxingscanneractivitylayout, zxingscannerfragmentlayout; }
    }
}

namespace Xamarin
{
    public delegate void PendingCrashReportHandler(object sender, bool isStartupCrash);

    public static class Insights
    {
        /// <summary>Never raised: the stand-in has no crash reports.</summary>
        public static event PendingCrashReportHandler HasPendingCrashReport { add { } remove { } }
        /// <summary>
        /// Initialize ignores its key and context and starts nothing, whereas Xamarin Insights
        /// begins its reporting here.
        /// </summary>
        public static void Initialize(string apiKey, global::Android.Content.Context context) { }
        public static Task PurgePendingCrashReports() => Task.CompletedTask;
    }
}

namespace Xamarin.Forms.Platform
{
    public partial class Resource
    {
        public partial class String { public static int ApplicationName, Hello; }
    }
}

namespace Xamarin.Android.NUnitLite
{
    public partial class Resource
    {
        public partial class Id
        {
            public static int OptionHostName, OptionPort, OptionRemoteServer, OptionsButton, ResultFullName, ResultMessage,
                ResultResultState, ResultRunSingleMethodTest, ResultStackTrace, ResultsFailed, ResultsId, ResultsIgnored,
                ResultsInconclusive, ResultsMessage, ResultsPassed, ResultsResult, RunTestsButton, TestSuiteListView;
        }

        public partial class Layout { public static int options, results, test_result, test_suite; }
    }
}

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute { public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { } }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute { public ExportCellAttribute(Type handler, Type target) : base(handler, target) { } }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportImageSourceHandlerAttribute : HandlerAttribute { public ExportImageSourceHandlerAttribute(Type handler, Type target) : base(handler, target) { } }
}

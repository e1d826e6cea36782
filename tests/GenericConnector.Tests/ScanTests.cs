/*
 * Drives the scan page through the shared phone harness. Each test opens it from the launcher
 * through Add connection and Scan QR code, then feeds code text with the scan command. A four-part
 * pipe-separated code moves to the edit page with address, name and user filled in. The malformed
 * codes tried here leave the scan page showing an alert.
 */
using Android.Runtime;
using GenericConnector.EditConnection.View;
using GenericConnector.ScanConnection.View;
using Xunit;

namespace GenericConnector.Tests
{
    public class ScanTests : PhoneTest
    {
        private static string OpenScanPage()
        {
            Start();
            Tap("Add connection");
            // The screen after the last tap is returned, so the camera test can read the first
            // orientation without sending another command.
            return Tap("Scan QR code");
        }

        [Fact]
        public void ScannedConnectionCodeFillsTheEditPageWhichSavesTheConnection()
        {
            OpenScanPage();

            // The code is the prefix, the address, then two values that land in entries 4 and 5 of
            // the edit page.
            var screen = Run("scan genericconnector|" + Address + "|Demo|anna");

            Assert.IsType<EditConnectionPage>(Phone.CurrentPage);
            Assert.Contains("entry: \"" + Address + "\"\n[4] entry: \"Demo\"\n[5] entry: \"anna\"", screen);
            // Entry 2 takes the connection name and entry 6 the password. Tap 1 saves, and the
            // list line then shows name | user@address.
            screen = Run("type 2 Work", "type 6 secret1", "tap 1");
            Assert.Contains("Work | anna@" + Address, screen);
        }

        /// <summary>
        /// The rows cover a wrong prefix, too few parts, too many parts and a blank part.
        /// </summary>
        [Theory]
        [InlineData("other|127.0.0.1:5080|Demo|anna")]
        [InlineData("genericconnector|127.0.0.1:5080|Demo")]
        [InlineData("genericconnector|127.0.0.1:5080|Demo|anna|more")]
        [InlineData("genericconnector|127.0.0.1:5080| |anna")]
        public void CodeThatHoldsNoConnectionShowsAnErrorAndTheScanPageStays(string code)
        {
            OpenScanPage();

            var screen = Run("scan " + code);

            Assert.Contains("!! alert: Error: This QR code holds no connection.", screen);
            Assert.IsType<ScanConnectionPage>(Phone.CurrentPage);
        }

        [Fact]
        public void CameraViewIsTurnedWithTheScreen()
        {
            // The first rotate swaps the camera view's width and height and the second swaps them
            // back. The preview size is only checked before rotating.
            Assert.Contains("camera 270x360, preview 640x480", OpenScanPage());

            Assert.Contains("camera 360x270", Run("rotate"));
            Assert.Contains("camera 270x360", Run("rotate"));
        }
    }
}

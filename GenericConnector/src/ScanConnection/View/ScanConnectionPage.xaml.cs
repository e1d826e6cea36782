/*
 * Waits, while the page is shown, for the platform service to announce a scan, then parses the
 * scanned text as a connection code. The code's server, organization and user go into the edit
 * page that opened this one, and the page returns there. The handler is attached in OnAppearing
 * and detached in OnDisappearing, so scans that arrive while the page is hidden are ignored.
 * Parsing and navigation errors go to Handle.
 */
using System;
using System.ComponentModel;
using GenericConnector.EditConnection.View;
using GenericConnector.ErrorHandling;
using GenericConnector.Localization;
using GenericConnector.ScanConnection.Model;
using Xamarin.Forms;

namespace GenericConnector.ScanConnection.View
{
	/// <summary>
	/// Hosts the camera. A scanned connection code "genericconnector|SERVER|ORGANIZATION|USER"
	/// fills the edit page and closes this one.
	/// </summary>
	public partial class ScanConnectionPage : ContentPage
	{
		private const string CodePrefix = "genericconnector";
		private readonly EditConnectionPage editPage;

		public ScanConnectionPage (EditConnectionPage editPage)
		{
			this.editPage = editPage;
			InitializeComponent ();
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			App.Service.PropertyChanged += OnServicePropertyChanged;
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			App.Service.PropertyChanged -= OnServicePropertyChanged;
		}

		protected override void OnSizeAllocated (double width, double height)
		{
			base.OnSizeAllocated (width, height);
			cameraView.SurfaceWidth = (int)width;
			cameraView.SurfaceHeight = (int)height;
		}

		private void OnServicePropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != nameof (INativeService.ScanResult)) {
				return;
			}
			var text = App.Service.ScanResult;
			// Filling entries and popping the page are UI work, so they run on the main thread,
			// whatever thread raised the event.
			Device.BeginInvokeOnMainThread (async () => {
				try {
					var parts = Parse (text);
					editPage.Fill (parts [1], parts [2], parts [3]);
					await Navigation.PopAsync ();
				} catch (Exception ex) {
					ex.Handle ();
				}
			});
		}

		/// <summary>Splits a connection code into its four parts, or throws QrCodeScannerException.</summary>
		public static string[] Parse (string text)
		{
			// A null text becomes empty, which splits into one part and so fails. Example:
			// "genericconnector|s|o|u" gives four parts, and parts 1 to 3 must not be blank.
			var parts = (text ?? "").Split ('|');
			if (parts.Length != 4 || parts [0] != CodePrefix || string.IsNullOrWhiteSpace (parts [1]) || string.IsNullOrWhiteSpace (parts [2]) || string.IsNullOrWhiteSpace (parts [3])) {
				throw new QrCodeScannerException (StringResources.error_no_connection_code);
			}
			return parts;
		}
	}
}

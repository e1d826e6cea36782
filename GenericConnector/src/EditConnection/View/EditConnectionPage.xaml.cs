using System;
using GenericConnector.EditConnection.ViewModel;
using GenericConnector.Localization;
using GenericConnector.ScanConnection.View;
using GenericConnector.TargetList.Model;
using GenericConnector.TargetList.ViewModel;
using Xamarin.Forms;

namespace GenericConnector.EditConnection.View
{
	/// <summary>
	/// Adds a connection (none given) or edits one. Save hands the edits to the target list's view
	/// model, which answers whether they were stored.
	/// </summary>
	public partial class EditConnectionPage : ContentPage
	{
		private readonly Connection preserved;

		public EditConnectionPage (Connection preserved)
		{
			this.preserved = preserved;
			InitializeComponent ();
			Title = preserved == null ? StringResources.add_connection : StringResources.edit_connection;
			if (preserved != null) {
				nameEntry.Text = preserved.Name;
				Fill (preserved.Url, preserved.Organization, preserved.Username);
				passwordEntry.Text = preserved.Password;
				secureSwitch.IsToggled = preserved.IsSecure;
			}
		}

		/// <summary>Puts a server address, organization and user in the entries.</summary>
		public void Fill (string url, string organization, string user)
		{
			urlEntry.Text = url;
			organizationEntry.Text = organization;
			userEntry.Text = user;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			MessagingCenter.Subscribe<TargetListViewModel, bool> (this, "ConnectionSaved", async (sender, saved) => {
				if (saved) {
					await Navigation.PopAsync ();
				}
			});
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			MessagingCenter.Unsubscribe<TargetListViewModel, bool> (this, "ConnectionSaved");
		}

		private void OnSave (object sender, EventArgs e)
		{
			var connection = new Connection (urlEntry.Text?.Trim (), organizationEntry.Text?.Trim (), userEntry.Text?.Trim (), nameEntry.Text?.Trim ()) {
				Password = passwordEntry.Text,
				IsSecure = secureSwitch.IsToggled,
				AreTargetsAvailable = preserved != null && preserved.AreTargetsAvailable
			};
			if (preserved != null) {
				// The same target objects, so the rows that show them stay valid.
				connection.Targets.AddRange (preserved.Targets);
			}
			MessagingCenter.Send (this, "SaveConnection", new ConnectionCouple (preserved, connection));
		}

		private async void OnScan (object sender, EventArgs e)
		{
			await Navigation.PushAsync (new ScanConnectionPage (this));
		}
	}
}

using System;
using System.Threading.Tasks;
using GenericConnector.ErrorHandling;
using GenericConnector.Localization;
using GenericConnector.TargetList.ViewModel;
using GenericConnector.Upload.Model;
using GenericConnector.UploadTargetList.ViewModel;
using Xamarin.Forms;

namespace GenericConnector.Upload.AddFile
{
	/// <summary>
	/// Shows the shared file and the targets of every connection; a tap on a target uploads the
	/// file to it with the target's preset index values.
	/// </summary>
	public partial class UploadPage : ContentPage
	{
		private readonly AbsFileInfoWrapperFactory factory;
		private readonly UploadTargetListViewModel viewModel = new UploadTargetListViewModel ();
		private bool isUploading;

		/// <param name="factory">Makes the file to upload; null when the shared file could not be read.</param>
		/// <param name="file">The file as first read, to show its name and size.</param>
		public UploadPage (AbsFileInfoWrapperFactory factory, IFileInfoWrapper file)
		{
			this.factory = factory;
			BindingContext = viewModel;
			InitializeComponent ();
			fileLabel.Text = file == null ? StringResources.no_file : file.Name + " (" + file.Length + " B)";
		}

		public async Task LoadConnectionsAsync ()
		{
			try {
				await viewModel.LoadConnectionsAsync ();
			} catch (Exception e) {
				e.Handle ();
			}
		}

		private async void OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			listView.SelectedItem = null;
			var item = e.Item as TargetListItemTarget;
			if (item == null || factory == null || isUploading) {
				return;
			}
			isUploading = true;
			try {
				var file = factory.createFileInfoWrapper ();
				// Reports are posted to the main thread, so one may arrive after the upload ended; it is dropped.
				bool ended = false;
				var progress = new Progress<double> (p => progressLabel.Text = ended ? null : StringResources.uploading + " " + (int)(p * 100) + " %");
				try {
					await App.WebManager.UploadAsync (item.Connection, item.Target, file, progress);
				} finally {
					ended = true;
					progressLabel.Text = null;
				}
				await DisplayAlert (StringResources.upload, string.Format (StringResources.upload_done, file.Name, item.Target.Name), StringResources.ok);
			} catch (Exception ex) {
				ex.Handle ();
			} finally {
				isUploading = false;
			}
		}
	}
}

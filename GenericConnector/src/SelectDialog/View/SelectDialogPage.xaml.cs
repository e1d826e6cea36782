/*
 * Lists the store dialogs of the file cabinet chosen in the TargetCouple, loading them through the
 * view model the first time the page appears. A tapped dialog is copied into TargetNew, and
 * StoreDialogPage opens to preset its fields, told that this page led to it.
 */
using System;
using GenericConnector.ErrorHandling;
using GenericConnector.SelectDialog.ViewModel;
using GenericConnector.SelectTarget.ViewModel;
using GenericConnector.StoreDialogInfo.View;
using Xamarin.Forms;

namespace GenericConnector.SelectDialog.View
{
	/// <summary>The store dialogs of the chosen file cabinet; a tap goes on to the dialog's fields.</summary>
	public partial class SelectDialogPage : ContentPage
	{
		private readonly TargetCouple targetCouple;
		private readonly SelectDialogViewModel viewModel = new SelectDialogViewModel ();

		public SelectDialogPage (TargetCouple targetCouple)
		{
			this.targetCouple = targetCouple;
			BindingContext = viewModel;
			InitializeComponent ();
			Title = targetCouple.TargetNew.Name;
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();
			// Coming back from StoreDialogPage shows this page again, and rows already loaded are
			// not fetched twice.
			if (viewModel.ItemsSource.Count > 0) {
				return;
			}
			try {
				await viewModel.LoadDialogsAsync (targetCouple);
			} catch (Exception e) {
				e.Handle ();
			}
		}

		private async void OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			listView.SelectedItem = null;
			var item = e.Item as SelectDialogItem;
			if (item == null) {
				return;
			}
			// A copy, so presets made on the next page leave the listed dialog unchanged.
			targetCouple.TargetNew.StoreDialog = item.Dialog.Copy ();
			await Navigation.PushAsync (new StoreDialogPage (targetCouple, true));
		}
	}
}

/*
 * Lets the user pick a storage target for a TargetCouple built from the list item passed in. On
 * appearing, targets are loaded when the list is empty; otherwise the old target is marked active
 * again. Tapping a target either opens a dialog page or sends "UpdateTarget" through
 * MessagingCenter and pops the page. The isSaving flag, shared by all handlers, blocks repeated
 * taps and decides whether leaving the page cancels pending requests on App.WebManager.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using GenericConnector.TargetList.ViewModel;
using GenericConnector.TargetList.View;
using GenericConnector.ErrorHandling;
using GenericConnector.SelectTarget.ViewModel;
using GenericConnector.SelectDialog.View;
using GenericConnector.StoreDialogInfo.View;
using System.Linq;
using GenericConnector.Localization;

namespace GenericConnector.SelectTarget.View
{
	public partial class TargetSelectPage : ContentPage
	{
		TargetCouple targetCouple = null;
		TargetSelectViewModel viewModel = null;
		bool isSaving = false;
		/// <summary>
		/// Set by OnAppearing and cleared on Disappearing, so the delayed error path pops the page
		/// only if it is still showing.
		/// </summary>
		bool isVisible = false;

		public TargetSelectPage(TargetListItem item)
		{
			this.Disappearing += (sender, e) =>
			{
				isVisible = false;

				// Pending requests are kept while a save or a push to a follow-up page is under
				// way.
				if (!isSaving) {
					App.WebManager.CancelRequests ();
				}
			};

			targetCouple = new TargetCouple(item);
			viewModel = new TargetSelectViewModel();

			BindingContext = viewModel;

			InitializeComponent ();

			if (item.GetType() == typeof(TargetListItemAddTarget))
			{
				Title = StringResources.add_storage_location;
			}
			else
			{
				Title = StringResources.update_storage_location;
			}
		}

		public void Save()
		{
			isSaving = true;
			MessagingCenter.Send<ContentPage, TargetCouple>(this, "UpdateTarget", targetCouple);
		}

		protected override async void OnAppearing()
		{
			isVisible = true;

			Exception exception = null;
			try {
				// Reset here so returning from a follow-up page allows taps and request
				// cancellation again.
				isSaving = false;

				if (viewModel.ItemsSource.Count == 0) {
					await viewModel.LoadTargetsAsync (targetCouple);
				}
				else if (targetCouple.TargetOld != null) {
					viewModel.ItemsSource.setNewActiveElement (targetCouple.TargetOld);
				}
			} catch (Exception e) {
				exception = e;
			}
			if (exception != null) {
				if (!exception.IsIgnorableError ()) {
					// Ignorable errors, such as a TaskCanceledException from canceled requests,
					// skip both the pop and the error message.
					await Task.Delay (500);

					if (isVisible) {
						// For better Visual the screen should pop even after a fatal error occurs.
						await Navigation.PopAsync();
					}
					exception.Handle ();
				}
			}
		}

		public async void OnItemSelected(object sender, ItemTappedEventArgs e)
		{
			var viewModelItem = e.Item as TargetSelectItemTarget;

			((ListView)sender).SelectedItem = null;

			// isSaving stays true for the whole tap so a second tap is ignored until this one
			// finishes or fails.
			if (viewModelItem != null && !isSaving)
			{
				try
				{
					isSaving = true;

					// Sets the selected item as the new active item in the ViewModel.
					viewModel.ItemsSource.setNewActiveElement(viewModelItem.Target);

					if (!viewModelItem.Target.IsFileCabinet)
					{
						await Task.Delay(300);
					}

					targetCouple.TargetNew = viewModelItem.Target.Copy();

					if (viewModelItem.HasNextPage)
					{
						if (viewModelItem.PossibleDialogs != null && viewModelItem.PossibleDialogs.Count > 1)
						{
							var nextPage = new SelectDialogPage(targetCouple);
							await Navigation.PushAsync(nextPage);
						}
						else
						{
							// With exactly one possible dialog it is chosen here and
							// StoreDialogPage opens directly.
							targetCouple.TargetNew.StoreDialog = viewModelItem.PossibleDialogs.First();
							var nextPage = new StoreDialogPage(targetCouple, false);

							await Navigation.PushAsync(nextPage);
						}
					}
					else
					{
						// If the user was supposed to be informed about the Integration
						// Server not being properly setup the user is informed now, even if
						// the FileCabinet has been selected and can be used.
						if (viewModel.IsOnlyOneTargetAvailable && targetCouple.TargetOld == null)
						{
							targetCouple.Connection.AreTargetsAvailable = false;
						}
						Save();

						await Navigation.PopAsync();
					}
				}
				catch (Exception e1)
				{
					// Cleared so the user can tap a target again after the error.
					isSaving = false;

					e1.Handle();
				}
			}
		}

		protected override bool OnBackButtonPressed()
		{
			if (!isSaving) {
				App.WebManager.CancelRequests ();
			}

			// Returning false lets the default back navigation go ahead.
			return false;
		}
	}
}

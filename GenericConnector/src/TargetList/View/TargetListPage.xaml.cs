/*
 * Main list page. It builds the target list view model, loads its connections the first time it
 * appears, and turns row taps into navigation. Row actions become MessagingCenter messages.
 * Deletes and global-default toggles come from the list's own events rather than from taps, and
 * they carry the row that was acted on. Undo and leaving the page send their messages with no row,
 * for whatever subscribes.
 */
using System;
using GenericConnector.EditConnection.View;
using GenericConnector.ErrorHandling;
using GenericConnector.SelectTarget.View;
using GenericConnector.TargetList.ViewModel;
using Xamarin.Forms;

namespace GenericConnector.TargetList.View
{
	/// <summary>
	/// The app's main page: the connections with their targets. A tap on a connection edits it,
	/// a tap on a target or on the add-target row chooses a target.
	/// </summary>
	public partial class TargetListPage : ContentPage
	{
		private readonly TargetListViewModel viewModel = new TargetListViewModel ();
		/// <summary>
		/// Set on the first appearance, so that coming back from a pushed page does not load the
		/// connections again.
		/// </summary>
		private bool loaded;

		public TargetListPage ()
		{
			BindingContext = viewModel;
			InitializeComponent ();
			// Subscribing here makes the list offer its Delete and global default actions, because
			// its template selector adds them only while DeleteRequested has a handler.
			listView.DeleteRequested += OnDelete;
			listView.DefaultToggled += OnToggleDefault;
		}

		/// <summary>Ends the view model's subscriptions once the page is no longer used.</summary>
		public void Drop ()
		{
			viewModel.UnsubscribeToMessaging ();
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();
			// The flag is set before the await, so a second appearance during a slow load does not
			// start another load.
			if (!loaded) {
				loaded = true;
				try {
					await viewModel.LoadConnectionsAsync ();
				} catch (Exception e) {
					e.Handle ();
				}
			}
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			MessagingCenter.Send (this, "DeleteTarget");
		}

		private async void OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			// Clearing the selection lets the same row be tapped again. Spacer rows do nothing,
			// header rows open the connection editor, and the other row kinds open target
			// selection for that row.
			listView.SelectedItem = null;
			var item = e.Item as TargetListItem;
			if (item == null || item is TargetListItemEmpty) {
				return;
			}
			if (item.GetType () == typeof (TargetListItem)) {
				await Navigation.PushAsync (new EditConnectionPage (item.Connection));
			} else {
				await Navigation.PushAsync (new TargetSelectPage (item));
			}
		}

		private async void OnAddConnection (object sender, EventArgs e)
		{
			await Navigation.PushAsync (new EditConnectionPage (null));
		}

		private void OnUndo (object sender, EventArgs e)
		{
			MessagingCenter.Send (this, "UndoRemoveTarget");
		}

		private void OnDelete (object sender, TargetListItem item)
		{
			// Preserved keeps the instance the rows point to, while the copy is what gets changed
			// and stored. TargetOld is null for a header row, which marks removal of the whole
			// connection, and Position is the row's index at the moment of the delete.
			MessagingCenter.Send (this, "RemoveTarget", new PendingItem {
				Preserved = item.Connection,
				Connection = item.Connection.Copy (),
				TargetOld = (item as TargetListItemTarget)?.Target,
				Position = viewModel.ItemsSource.IndexOf (item)
			});
		}

		private void OnToggleDefault (object sender, TargetListItemTarget item)
		{
			// Flipping the flag first raises the target's PropertyChanged, so its row redraws
			// before the message goes out.
			item.Target.GlobalDefault = !item.Target.GlobalDefault;
			MessagingCenter.Send (this, "UpdateGlobalTargetSelection", item);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GenericConnector.ErrorHandling;
using GenericConnector.SelectTarget.ViewModel;
using GenericConnector.StoreDialogInfo.Model;
using GenericConnector.StoreDialogInfo.ViewModel;
using Xamarin.Forms;

namespace GenericConnector.StoreDialogInfo.View
{
	/// <summary>
	/// The fields of the chosen store dialog, to preset the index values that uploads to the
	/// target get. Save checks every field and stores the target.
	/// </summary>
	public partial class StoreDialogPage : ContentPage
	{
		private readonly TargetCouple targetCouple;
		private readonly bool fromSelectDialogPage;
		private readonly ObservableCollection<StoreDialogListItem> items = new ObservableCollection<StoreDialogListItem> ();
		private readonly Dictionary<StoreDialogField, StoreDialogListItem> itemOfField = new Dictionary<StoreDialogField, StoreDialogListItem> ();
		private bool isSaving;

		/// <param name="fromSelectDialogPage">True when SelectDialogPage opened this page, so it is left too.</param>
		public StoreDialogPage (TargetCouple targetCouple, bool fromSelectDialogPage)
		{
			this.targetCouple = targetCouple;
			this.fromSelectDialogPage = fromSelectDialogPage;
			var dialog = targetCouple.TargetNew.StoreDialog;
			var oldDialog = targetCouple.TargetOld?.StoreDialog;
			// Changing a target to the same dialog keeps the values preset before.
			if (oldDialog != null && oldDialog.Id == dialog.Id && targetCouple.TargetOld.IsEqual (targetCouple.TargetNew)) {
				foreach (var field in dialog.Fields) {
					var oldField = oldDialog.Fields.FirstOrDefault (f => f.DatabaseColumnName == field.DatabaseColumnName);
					if (oldField != null) {
						field.Update (oldField);
					}
				}
			}
			InitializeComponent ();
			Title = dialog.Name;
			BuildRows ();
			listView.ItemsSource = items;
		}

		/// <summary>One row per field, and after a keyword field one row per keyword.</summary>
		private void BuildRows ()
		{
			items.Clear ();
			foreach (var field in targetCouple.TargetNew.StoreDialog.Fields) {
				if (!itemOfField.TryGetValue (field, out var item)) {
					item = new StoreDialogListItem (field);
					itemOfField [field] = item;
					// A picked date has no Completed event: the row is checked again as the date is set.
					field.PropertyChanged += (s, e) => {
						if (e.PropertyName == "Date" && !item.IsCorrect) {
							try { item.Check (true); } catch (InvalidFieldException) { }
						}
					};
				}
				items.Add (item);
				if (field is StoreDialogKeywordEntryField entryField) {
					foreach (var keyword in entryField.Keywords) {
						items.Add (new StoreDialogListItem (new StoreDialogKeywordField (entryField, keyword)));
					}
				}
			}
		}

		private void OnFieldCompleted (object sender, EventArgs e)
		{
			try {
				((StoreDialogListItem)((BindableObject)sender).BindingContext).Check (true);
			} catch (Exception ex) {
				ex.Handle ();
			}
		}

		private void OnKeywordCompleted (object sender, EventArgs e)
		{
			var item = (StoreDialogListItem)((BindableObject)sender).BindingContext;
			var field = (StoreDialogKeywordEntryField)item.Field;
			if (field.IsReadOnly) {
				return;
			}
			try {
				field.AddKeyword ();
				item.IsCorrect = true;
				BuildRows ();
			} catch (InvalidFieldException ex) {
				item.IsCorrect = false;
				ex.Handle ();
			}
		}

		private void OnRemoveKeyword (object sender, EventArgs e)
		{
			var field = (StoreDialogKeywordField)((StoreDialogListItem)((MenuItem)sender).BindingContext).Field;
			if (!field.IsReadOnly) {
				field.Remove ();
				BuildRows ();
			}
		}

		private async void OnSave (object sender, EventArgs e)
		{
			if (isSaving) {
				return;
			}
			Exception error = null;
			foreach (var item in items) {
				try {
					item.Check (false);
				} catch (InvalidFieldException ex) {
					error = error ?? ex;
				}
			}
			if (error != null) {
				error.Handle ();
				return;
			}
			isSaving = true;
			MessagingCenter.Send<ContentPage, TargetCouple> (this, "UpdateTarget", targetCouple);
			// Back to the target list: the target page, and the dialog page if it led here, go too.
			var pagesBelow = fromSelectDialogPage ? 2 : 1;
			for (int i = 0; i < pagesBelow && Navigation.NavigationStack.Count > 2; i++) {
				Navigation.RemovePage (Navigation.NavigationStack [Navigation.NavigationStack.Count - 2]);
			}
			await Navigation.PopAsync ();
		}
	}
}

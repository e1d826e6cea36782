/*
 * Fills a bindable list with one row per store dialog, marking the row whose Id matches the dialog
 * to select so that its detail reads as selected.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using GenericConnector.Localization;
using GenericConnector.SelectDialog.Model;

namespace GenericConnector.SelectDialog.ViewModel
{
    /// <summary>The store dialogs of a file cabinet; the one the target had is marked.</summary>
    public class SelectDialogList : ObservableCollection<SelectDialogItem>
    {
        public void addDialogs(List<StoreDialog> dialogs, StoreDialog dialogToSelect)
        {
            // Clearing first makes a second call replace the rows rather than add to them.
            Clear();
            foreach (var dialog in dialogs)
            {
                // Matching is by Id, so a copied dialog still marks its original; a null
                // dialogToSelect marks none.
                Add(new SelectDialogItem(dialog, dialogToSelect != null && dialog.Id == dialogToSelect.Id));
            }
        }
    }

    public class SelectDialogItem
    {
        public SelectDialogItem(StoreDialog dialog, bool isSelected)
        {
            Dialog = dialog;
            IsSelected = isSelected;
        }

        public StoreDialog Dialog { get; private set; }

        public bool IsSelected { get; private set; }

        public string Name
        {
            get { return Dialog.Name; }
        }

        public string Detail
        {
            // Rows that are not selected show no detail text.
            get { return IsSelected ? StringResources.selected : null; }
        }
    }
}

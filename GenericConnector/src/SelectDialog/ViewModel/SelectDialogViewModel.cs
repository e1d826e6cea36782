/*
 * Loads a connection's store dialogs that apply to a newly chosen file cabinet into a bindable
 * list, and exposes a loading flag; both raise PropertyChanged. LoadDialogsAsync wraps the
 * throwing loader so the flag is cleared even when loading fails, while the exception still
 * reaches the caller.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GenericConnector.SelectDialog.Model;
using GenericConnector.SelectTarget.ViewModel;
using GenericConnector.TargetList.Model;
using System.Runtime.CompilerServices;

namespace GenericConnector.SelectDialog.ViewModel
{
    public class SelectDialogViewModel : INotifyPropertyChanged
    {
        private bool isLoading;

        private SelectDialogList itemsSource = new SelectDialogList();

        public SelectDialogViewModel()
        {
            // Any change inside the initial list is reported as a change of ItemsSource itself, so
            // bindings refresh the whole property.
            ItemsSource.CollectionChanged += (sender, e) => OnPropertyChanged(nameof(ItemsSource));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public async Task LoadDialogsAsync(TargetCouple couple)
        {
            try
            {
                await LoadDialogsAndThrowExceptionsAsync(couple);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public async Task LoadDialogsAndThrowExceptionsAsync(TargetCouple couple)
        {
            Connection connection = couple.Connection;
            // This is the previous target's dialog, passed on for preselection; it is null when
            // there was no previous target.
            StoreDialog dialogToSelect = couple.TargetOld?.StoreDialog;

            Target fileCabinet = couple.TargetNew;
            if (fileCabinet == null || !fileCabinet.IsFileCabinet)
            {
                throw new System.ArgumentException("TargetCouple needs to have a new selected FileCabinet " +
                                                   "in order to load DialogList.");
            }

            // The flag is set only after validation, so an invalid couple never shows a loading
            // state; the finally in LoadDialogsAsync clears it again.
            IsLoading = true;

            List<StoreDialog> storeDialogs = await App.WebManager.GetStoreDialogsAsync(connection);

            // Only dialogs that belong to the chosen file cabinet are kept; an empty result still
            // reaches addDialogs.
            List<StoreDialog> dialogList = storeDialogs.Where(dialog => dialog.IsForFileCabinet(fileCabinet)).ToList();
            ItemsSource.addDialogs(dialogList, dialogToSelect);
        }

        public SelectDialogList ItemsSource
        {
            get { return itemsSource; }
            set
            {
                // Assigning the same list instance does nothing and raises no notification.
                if (itemsSource == value) return;

                itemsSource = value;
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                if (isLoading == value) return;

                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Loads the stored connections into a bindable list and forwards each change of that list as a
 * PropertyChanged for ItemsSource. LoadConnectionsAsync adds the connections first and checks them
 * afterwards. So the list is already filled when it throws UploadTargetListEmptyException, either
 * for no connections or for connections that all lack targets.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using GenericConnector.TargetList.Model;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GenericConnector.Localization;
using GenericConnector.UploadTargetList.Model;
using System.Linq;

namespace GenericConnector.UploadTargetList.ViewModel
{
    public class UploadTargetListViewModel : INotifyPropertyChanged
    {
        private UploadTargetList itemsSource;

        public UploadTargetListViewModel()
        {
            itemsSource = new UploadTargetList();
            // The handler is attached here and moved along in the setter, so only the current list
            // is observed.
            itemsSource.CollectionChanged += OnItemsSourceChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public async Task LoadConnectionsAsync()
        {
            List<Connection> connectionList = await App.Service.CredentialsStorage.GetConnectionsAsync();
            itemsSource.AddAllConnections(connectionList);

            if (itemsSource == null || ItemsSource.Count <= 0)
            {
                throw new UploadTargetListEmptyException(StringResources.error_missing_connection);
            }

            // Example: two connections with zero targets each pass the count check above but fail
            // here.
            if (connectionList.Where(x => x.Targets.Count > 0)
                    .FirstOrDefault() == null)
            {
                throw new UploadTargetListEmptyException(StringResources.error_no_targets_defined);
            }
        }

        public UploadTargetList ItemsSource
        {
            get { return itemsSource; }
            set
            {
                // A null list is rejected with an exception rather than stored, so the handler
                // wiring below always works on a non-null list.
                if (value == null)
                {
                    throw new NullReferenceException();
                }

                if (itemsSource == value) return;
                // Replacing one empty list with another raises no change notification, but the new
                // list is still kept, and changes to it are announced from now on.
                bool bothEmpty = itemsSource.Count == 0 && value.Count == 0;

                // The old list is detached first so its later changes no longer raise
                // notifications for this view model.
                itemsSource.CollectionChanged -= OnItemsSourceChanged;
                itemsSource = value;
                itemsSource.CollectionChanged += OnItemsSourceChanged;
                if (!bothEmpty) OnPropertyChanged(nameof(ItemsSource));
            }
        }

        /// <summary>
        /// Add, remove or reset events of the current list are forwarded as a single ItemsSource
        /// notification.
        /// </summary>
        private void OnItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ItemsSource));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

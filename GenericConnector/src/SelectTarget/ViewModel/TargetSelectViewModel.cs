/*
 * Loads the targets offered for a connection, filters them, and hands them with the connection's
 * store dialogs to a grouped SelectList that the view binds to. IsLoading stays true for the whole
 * load and is reset even if a web call throws. Changes to the list's contents are re-raised as an
 * ItemsSource change so bound views re-read it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Collections.Generic;
using GenericConnector.SelectDialog.Model;
using GenericConnector.TargetList.Model;
using System.Threading.Tasks;

namespace GenericConnector.SelectTarget.ViewModel
{
    public class TargetSelectViewModel : INotifyPropertyChanged
    {
        private bool isLoading;

        public event PropertyChangedEventHandler PropertyChanged;

        private SelectList itemsSource = new SelectList();

        public TargetSelectViewModel()
        {
            // Only the list created by the field initializer is subscribed here; the handler
            // forwards its content changes as an ItemsSource notification.
            itemsSource.CollectionChanged += (sender, e) =>
            {
                OnPropertyChanged(nameof(ItemsSource));
            };
        }

        public async Task LoadTargetsAsync(TargetCouple couple)
        {
            try
            {
                Connection dkConnection = couple.Connection;
                Target oldTarget = couple.TargetOld;
                IsLoading = true;
                List<Target> targetList = await App.WebManager.GetConnectionTargetsAsync(dkConnection);
                List<Target> targetListFiltered = targetList.Where(t => {
                    // Keeps file cabinets, targets the connection does not already contain, and
                    // the couple's old target. An ordinary target already in the connection that
                    // is not the old target is dropped.
                    return (t.IsFileCabinet || (!dkConnection.containsTarget(t)) || (oldTarget != null && t.IsEqual(oldTarget)));
                }).ToList();
                List<StoreDialog> dialogs = await App.WebManager.GetStoreDialogsAsync(dkConnection);
                itemsSource.addGroupedTargets(targetListFiltered, dialogs, oldTarget);
            }
            finally
            {
                // Runs even when a load call throws, so the loading flag does not stay set.
                IsLoading = false;
            }
        }

        public SelectList ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource == value)
                    return;
                itemsSource = value;
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        public bool IsOnlyOneTargetAvailable
        {
            get
            {
                List<TargetSelectItemTarget> items = itemsSource.TargetItemsAvailable;
                // Gives true only for exactly one available target that is not a file cabinet; a
                // null or empty list gives false.
                if(items != null && items.Count == 1 && !items[0].Target.IsFileCabinet)
                {
                    return true;
                } else
                {
                    return false;
                }
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                if (isLoading == value)
                    return;

                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

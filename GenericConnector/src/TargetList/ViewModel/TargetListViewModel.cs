/*
 * Keeps the observable list of connections and their targets for the target list page, and reacts
 * to MessagingCenter messages to save connections, add or edit targets, stage removals, undo them
 * and commit deletions to credentials storage. Removals are staged in two steps: RemoveTarget
 * takes rows out of the list and pushes a PendingItem, UndoRemoveTarget pops the most recent one
 * and reinserts its rows, and DeleteTargetsAsync drains the stack and writes the result to
 * storage. The globalTarget field holds the target flagged as global default; it is set by
 * LoadConnectionsAsync and the selection handler and cleared when its connection is deleted. Each
 * bindable property raises PropertyChanged only when its value really changes.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using GenericConnector.ErrorHandling;

using GenericConnector.Localization;

using Xamarin.Forms;

namespace GenericConnector.TargetList.ViewModel {
    /// <summary>XAML view model for the connection/target list.</summary>
    public class TargetListViewModel : INotifyPropertyChanged {
        /// <summary>Items source list.</summary>
        private TargetList itemsSource = new TargetList();

        /// <summary>True if the deletion of a target is pending.</summary>
        private bool isDeletionPending = false;

        /// <summary>True if the connection list is visible.</summary>
        private bool isListVisible = false;

        /// <summary>True if the work indicator should be shown.</summary>
        private bool showPopup;

        /// <summary>True if a long running process is performed.
        /// The work indicator should be shown.</summary>
        private bool isBusy;

        /// <summary>Previous global target list item.</summary>
        private TargetListItemTarget globalTarget = null;

        /// <summary>Preserved pending deletion items.</summary>
        private Stack<PendingItem> pendingDeletions = new Stack<PendingItem>();

        /// <summary>PropertyChanged event handler.</summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>PropertyChanged event.</summary>
        public event PropertyChangedEventHandler PropertyChanged {
            // Delegates are immutable, so Combine builds a new handler. The loop retries until no
            // other thread has swapped the handler between the read and CompareExchange, so no
            // concurrent subscription is lost.
            add {
                // expected is the handler seen at the start of each attempt; current is what
                // CompareExchange actually found, and a mismatch means another thread changed the
                // field in between.
                PropertyChangedEventHandler expected, current = propertyChanged;

                do {
                    expected = current;
                    var updated = (PropertyChangedEventHandler)System.Delegate.Combine (expected, value);
                    current = System.Threading.Interlocked.CompareExchange (ref propertyChanged, updated, expected);
                } while ((object)current != (object)expected);
            }
            // Same compare-and-swap loop as add, but with Delegate.Remove; removing a handler that
            // was never added returns the list unchanged, so the loop ends after one pass.
            remove {
                PropertyChangedEventHandler expected, current = propertyChanged;

                do {
                    expected = current;
                    var updated = (PropertyChangedEventHandler)System.Delegate.Remove (expected, value);
                    current = System.Threading.Interlocked.CompareExchange (ref propertyChanged, updated, expected);
                } while ((object)current != (object)expected);
            }
        }

        /// <summary>Constructor.</summary>
        public TargetListViewModel () {
            // The handler is attached to the list created by the field initializer; a list
            // assigned later through the ItemsSource setter does not get this handler.
            this.itemsSource.CollectionChanged += (sender, e) => {
                this.OnPropertyChanged ("ItemsSource");
                this.IsListVisible = this.itemsSource != null && this.itemsSource.Count > 0;
            };
            // MessagingCenter does not await these async lambdas, so each called method catches
            // its own exceptions and passes them to ExceptionHelper.
            Xamarin.Forms.MessagingCenter.Subscribe<EditConnection.View.EditConnectionPage, EditConnection.ViewModel.ConnectionCouple> (this, "SaveConnection", async (e, p) => await this.SaveConnectionAsync (p));
            // The sender type is ContentPage, so any page can send UpdateTarget.
            Xamarin.Forms.MessagingCenter.Subscribe<ContentPage, SelectTarget.ViewModel.TargetCouple> (this, "UpdateTarget", async (e, p) => await this.UpdateTargetAsync (p));
            Xamarin.Forms.MessagingCenter.Subscribe<View.TargetListPage, PendingItem> (this, "RemoveTarget", (e, p) => this.RemoveTarget (p));
            Xamarin.Forms.MessagingCenter.Subscribe<View.TargetListPage> (this, "UndoRemoveTarget", (e) => {
                this.UndoRemoveTarget ();
            });
            // DeleteTarget is accepted both from the page and from App; either one commits every
            // pending removal.
            Xamarin.Forms.MessagingCenter.Subscribe<View.TargetListPage> (this, "DeleteTarget", async (e) => await this.DeleteTargetsAsync ());
            Xamarin.Forms.MessagingCenter.Subscribe<App> (this, "DeleteTarget", async (e) => await this.DeleteTargetsAsync ());
            // The sender has already set p.Target.GlobalDefault; this handler persists the flag
            // and keeps globalTarget in step with it.
            Xamarin.Forms.MessagingCenter.Subscribe<View.TargetListPage, TargetListItemTarget> (this, "UpdateGlobalTargetSelection", async (e, p) => {
                try {
                    // Turning a target on first clears the flag on the previous global target and
                    // stores its connection, so through this path only one target stays flagged.
                    if (p.Target.GlobalDefault == true) {
                        if (this.globalTarget != null) {
                            this.globalTarget.Target.GlobalDefault = false;
                            // The same connection is passed as both old and new value, so storage
                            // rewrites it with the changed flag.
                            await App.Service.CredentialsStorage.UpdateConnectionAsync (this.globalTarget.Connection, this.globalTarget.Connection);
                        }
                        this.globalTarget = p;
                        await App.Service.CredentialsStorage.UpdateConnectionAsync (p.Connection, p.Connection);
                    } else {
                        // Turning a target off stores it and forgets globalTarget without checking
                        // that p was the recorded one.
                        await App.Service.CredentialsStorage.UpdateConnectionAsync (p.Connection, p.Connection);
                        this.globalTarget = null;
                    }
                } catch (Exception ex) {
                    ExceptionHelper.Handle (ex);
                }
            });
        }

        /// <summary>Unsubscribes to the MessagingCenter.</summary>
        public void UnsubscribeToMessaging () {
            // Removes the seven subscriptions made in the constructor; the two DeleteTarget
            // subscriptions are told apart by their sender type.
            Xamarin.Forms.MessagingCenter.Unsubscribe<EditConnection.View.EditConnectionPage, EditConnection.ViewModel.ConnectionCouple> (this, "SaveConnection");
            Xamarin.Forms.MessagingCenter.Unsubscribe<ContentPage, SelectTarget.ViewModel.TargetCouple> (this, "UpdateTarget");
            Xamarin.Forms.MessagingCenter.Unsubscribe<View.TargetListPage, TargetListItemTarget> (this, "UpdateGlobalTargetSelection");
            Xamarin.Forms.MessagingCenter.Unsubscribe<View.TargetListPage, PendingItem> (this, "RemoveTarget");
            Xamarin.Forms.MessagingCenter.Unsubscribe<View.TargetListPage> (this, "UndoRemoveTarget");
            Xamarin.Forms.MessagingCenter.Unsubscribe<View.TargetListPage> (this, "DeleteTarget");
            Xamarin.Forms.MessagingCenter.Unsubscribe<App> (this, "DeleteTarget");
        }

        /// <summary>Saves the connection asynchronous.</summary>
        /// <param name="connCouple">Connection couple.</param>
        protected async Task SaveConnectionAsync (EditConnection.ViewModel.ConnectionCouple connCouple) {
            // IsBusy is reset on the success path and in the catch block, each time before
            // ConnectionSaved is sent.
            this.IsBusy = true;
            try {
                // A non-null Preserved means an existing connection is being edited: Preserved is
                // the object in the list and Connection holds the edited values.
                if (connCouple.Preserved != null) {
                    TargetListItem connItem = null;

                    // The header row is found by reference identity with Preserved, not by
                    // comparing values.
                    foreach (var item in this.itemsSource) {
                        if (object.ReferenceEquals (item.Connection, connCouple.Preserved)) {
                            connItem = item;

                            break;
                        }
                    }
                    // Targets are fetched again only when credentialsEqual reports a difference;
                    // other edits keep the current targets.
                    bool testConnectionLater = !connCouple.Connection.credentialsEqual (connItem.Connection);

                    if (testConnectionLater) {
                        // Clearing first means that, after the fetch, the connection holds only
                        // the server's default targets.
                        connCouple.Connection.Targets.Clear ();
                        await this.AddDefaultTargetAndCheckForTargetsAsync (connCouple);
                    }
                    // Storage is updated before the in-memory object, so a failing store leaves
                    // the list as it was.
                    await App.Service.CredentialsStorage.UpdateConnectionAsync (connCouple.Preserved, connCouple.Connection);
                    // Update copies the edited values into the existing object in place, so every
                    // row that references it stays valid.
                    connItem.Connection.Update (connCouple.Connection);
                    if (testConnectionLater) {
                        // Old target rows are removed, then each new target is inserted at the
                        // index IndexOfNewTarget returns, which is computed again for each insert.
                        this.itemsSource.RemoveTargetsFromConnection (connItem.Connection);
                        foreach (var t in connItem.Connection.Targets) {
                            this.itemsSource.Insert (this.itemsSource.IndexOfNewTarget (connItem.Connection), new TargetListItemTarget (connItem.Connection, t));
                        }
                    }
                } else {
                    // Targets are fetched before AddConnectionAsync, so a connection without any
                    // targets throws and is never stored.
                    connCouple.Connection.Targets.Clear ();
                    await this.AddDefaultTargetAndCheckForTargetsAsync (connCouple);
                    await App.Service.CredentialsStorage.AddConnectionAsync (connCouple.Connection);
                    // A connection takes a header row, one row per target, an add-target row and
                    // an empty spacer row; UndoRemoveTarget rebuilds the same shape.
                    this.itemsSource.Add (new TargetListItem (connCouple.Connection));
                    foreach (var t in connCouple.Connection.Targets) {
                        this.itemsSource.Add (new TargetListItemTarget (connCouple.Connection, t));
                    }
                    this.itemsSource.Add (new TargetListItemAddTarget (connCouple.Connection));
                    this.itemsSource.Add (new TargetListItemEmpty ());
                    this.IsListVisible = true;
                }
                this.IsBusy = false;
                // Tells the edit page whether the save succeeded; false is sent from the catch
                // block.
                Xamarin.Forms.MessagingCenter.Send<TargetListViewModel, bool> (this, "ConnectionSaved", true);

                if (connCouple.Preserved == null) {
                    // The exact type check counts only header rows, so the popup appears when the
                    // newly added connection is the only one, e.g. a count of 1 right after the
                    // first save.
                    this.ShowPopup = this.itemsSource.Where ((x) => x.GetType () == typeof (TargetListItem)).ToList ().Count == 1;
                }
            } catch (Exception e) {
                this.IsBusy = false;
                // A TargetNotFoundException is flagged as user presentable before it is handed to
                // ExceptionHelper.
                if (e is SelectTarget.Model.TargetNotFoundException) {
                    (e as SelectTarget.Model.TargetNotFoundException).IsUserPresentable = true;
                }
                Xamarin.Forms.MessagingCenter.Send<TargetListViewModel, bool> (this, "ConnectionSaved", false);
                ExceptionHelper.Handle (e);
            }
        }

        /// <summary>Adds (the) default target (to) and check (if there are) targets (available).</summary>
        /// <returns>The default target and check if there are targets available.</returns>
        /// <param name="connCouple">Conn couple.</param>
        protected async Task AddDefaultTargetAndCheckForTargetsAsync (EditConnection.ViewModel.ConnectionCouple connCouple) {
            // Fetches every target the server offers for the connection; the caller has already
            // cleared connCouple.Connection.Targets.
            List<Model.Target> targets = await App.WebManager.GetConnectionTargetsAsync (connCouple.Connection);

            // Only targets marked IsDefault are attached to the connection right away.
            connCouple.Connection.Targets.AddRange (targets.Where ((t) => t.IsDefault));
            // File cabinets are always kept for selection; other targets only if the connection
            // does not already contain them.
            var restTargets = targets.Where ((t) => t.IsFileCabinet || !connCouple.Connection.containsTarget (t)).ToList ();
            var storeDialogs = await App.WebManager.GetStoreDialogsAsync (connCouple.Connection);
            SelectTarget.ViewModel.SelectList selectList = new SelectTarget.ViewModel.SelectList ();

            // AreTargetsAvailable records whether the selection list offers any items, which
            // decides whether an add-target row is wanted.
            selectList.addGroupedTargets (restTargets, storeDialogs, null);
            var selectListTargetItems = selectList.TargetItemsAvailable;
            connCouple.Connection.AreTargetsAvailable = selectListTargetItems != null && selectListTargetItems.Count > 0;
            // Throws only when there are no default targets and nothing to select, e.g. when the
            // server returns an empty list; SaveConnectionAsync catches it and sends
            // ConnectionSaved false.
            if (connCouple.Connection.Targets.Count == 0 && !connCouple.Connection.AreTargetsAvailable) {
                throw new SelectTarget.Model.TargetNotFoundException (StringResources.error_missing_connection_targets, true);
            }
        }

        /// <summary>Removes the target.</summary>
        /// <param name="pendingTargetItem">Target list item.</param>
        protected void RemoveTarget (PendingItem pendingTargetItem) {
            try {
                // A non-null TargetOld means one target row is removed; null means the whole
                // connection with all its rows.
                if (pendingTargetItem.TargetOld != null) {
                    // Remove target without deleting
                    this.itemsSource.RemoveTarget (pendingTargetItem.Preserved, pendingTargetItem.TargetOld);
                    // With no targets left to add, the connection shows no add-target row, and
                    // removing a target frees one, so a row is added; this is skipped if an
                    // earlier pending item of an equal connection already added it.
                    if (pendingTargetItem.Preserved.AreTargetsAvailable == false) {
                        bool addTarget = true;
                        if (this.pendingDeletions != null && this.pendingDeletions.Count > 0) {
                            if (this.pendingDeletions.Where ((x) => {
                                return x.Preserved.connectionInfoEqual (pendingTargetItem.Preserved) && x.IsLastTarget;
                            }).FirstOrDefault () != null) {
                                addTarget = false;
                            }
                        }

                        if (addTarget) {
                            this.itemsSource.AddItemAddTarget (pendingTargetItem.Preserved);
                            // IsLastTarget marks the item that added the row, so only that item's
                            // undo removes it again.
                            pendingTargetItem.IsLastTarget = true;
                        }
                    }
                } else {
                    // Remove entire connection without deleting
                    this.itemsSource.RemoveConnection (pendingTargetItem.Preserved);
                    // Count is checked again because removing the last connection empties the
                    // list.
                    this.IsListVisible = this.itemsSource.Count > 0;
                }
                // Every removal is pushed, so undo works in reverse order of removal and each
                // stored Position is valid again when it is reinserted.
                this.pendingDeletions.Push (pendingTargetItem);
                this.IsDeletionPending = true;
            } catch (Exception e) {
                ExceptionHelper.Handle (e);
            }
        }

        /// <summary>Undoes the recently made remove operation.</summary>
        protected void UndoRemoveTarget () {
            try {
                // An undo with no pending items does nothing.
                if (this.pendingDeletions.Count > 0) {
                    PendingItem pendingTargetItem = this.pendingDeletions.Pop ();

                    if (pendingTargetItem.TargetOld != null) {
                        // The target row goes back at the index recorded when it was removed.
                        this.itemsSource.Insert (pendingTargetItem.Position, new TargetListItemTarget (pendingTargetItem.Preserved, pendingTargetItem.TargetOld));
                        // The add-target row is removed only when this item was the one that added
                        // it in RemoveTarget.
                        if (pendingTargetItem.Preserved.AreTargetsAvailable == false && pendingTargetItem.IsLastTarget == true) {
                            this.itemsSource.RemoveAddTarget (pendingTargetItem.Preserved);
                        }
                    } else {
                        // A connection is rebuilt from its header at Position downwards, with
                        // position counting up for each inserted row.
                        this.itemsSource.Insert (pendingTargetItem.Position, new TargetListItem (pendingTargetItem.Preserved));
                        int position = pendingTargetItem.Position + 1;
                        // Targets still pending are skipped; e.g. remove B of A,B,C, then the
                        // connection, then undo once: A and C return, and a second undo reinserts
                        // B.
                        foreach (Model.Target target in pendingTargetItem.Preserved.Targets) {
                            bool storeTargetAvailable = true;

                            foreach (PendingItem pendingItem in this.pendingDeletions) {
                                if (pendingTargetItem.Preserved.Equals (pendingItem.Preserved) && target.UUID.Equals (pendingItem.TargetOld.UUID)) {
                                    storeTargetAvailable = false;

                                    break;
                                }
                            }
                            if (storeTargetAvailable == true) {
                                this.itemsSource.Insert (position, new TargetListItemTarget (pendingTargetItem.Preserved, target));
                                ++position;
                            }
                        }
                        // Re-add AddTarget button
                        if (pendingTargetItem.Preserved.AreTargetsAvailable) {
                            this.itemsSource.Insert (position, new TargetListItemAddTarget (pendingTargetItem.Preserved));
                            ++position;
                        }
                        this.itemsSource.Insert (position, new TargetListItemEmpty ());
                    }
                    // Stays true while older removals remain on the stack.
                    this.IsDeletionPending = this.pendingDeletions.Count > 0;
                    // Any undo adds rows, so the list is visible again.
                    this.IsListVisible = true;
                }
            } catch (Exception e) {
                ExceptionHelper.Handle (e);
            }
        }

        /// <summary>Updates the target asynchronous.</summary>
        /// <param name="targetCouple">Target couple.</param>
        protected async Task UpdateTargetAsync (SelectTarget.ViewModel.TargetCouple targetCouple) {
            try {
                // A non-null TargetOld means an existing target is being edited; null means a new
                // target is added.
                if (targetCouple.TargetOld != null) {
                    // handle old global target
                    if (targetCouple.TargetOld.GlobalDefault) {
                        targetCouple.TargetNew.GlobalDefault = true;
                    }

                    // The index in Preserved is used to find the same target in the Connection
                    // copy, which requires both lists to hold their targets in the same order.
                    int targetIndex = targetCouple.Preserved.Targets.IndexOf (targetCouple.TargetOld);
                    var targetToUpdateOnConnection = targetCouple.Connection.Targets.ElementAt (targetIndex);

                    // Find by reference returns the element just taken by ElementAt, so that
                    // target is updated in place.
                    targetCouple.Connection.Targets.Find ((x) => object.ReferenceEquals (x, targetToUpdateOnConnection)).Update (targetCouple.TargetNew);
                    // Storage is written first and the visible target is updated only after that
                    // succeeds.
                    await App.Service.CredentialsStorage.UpdateConnectionAsync (targetCouple.Preserved, targetCouple.Connection);
                    targetCouple.TargetOld.Update (targetCouple.TargetNew);
                } else {
                    // The new target goes into the copy and is stored before it is added to
                    // Preserved and the list.
                    targetCouple.Connection.Targets.Add (targetCouple.TargetNew);
                    await App.Service.CredentialsStorage.UpdateConnectionAsync (targetCouple.Preserved, targetCouple.Connection);
                    targetCouple.Preserved.Targets.Add (targetCouple.TargetNew);
                    int index = this.itemsSource.IndexOfNewTarget (targetCouple.Preserved);

                    // IndexOfNewTarget returns -1 when it finds no slot, and then no row is
                    // inserted.
                    if (index != -1) {
                        this.itemsSource.Insert (index, new TargetListItemTarget (targetCouple.Preserved, targetCouple.TargetNew));
                    }
                    // If adding this target used up the last available one, the add-target row of
                    // the connection is removed.
                    targetCouple.Preserved.AreTargetsAvailable = targetCouple.Connection.AreTargetsAvailable;
                    if (!targetCouple.Preserved.AreTargetsAvailable) {
                        this.itemsSource.RemoveAddTarget (targetCouple.Preserved);
                    }
                }
            } catch (Exception e) {
                ExceptionHelper.Handle (e);
            }
        }

        /// <summary>Deletes the targets asynchronous and makes the deletion.</summary>
        protected async Task DeleteTargetsAsync () {
            try {
                // The stack is drained into one list entry per connection, so each connection is
                // written to storage once.
                if (this.pendingDeletions.Count > 0) {
                    List<PendingItem> list = new List<PendingItem> ();

                    while (this.pendingDeletions.Count > 0) {
                        var item = this.pendingDeletions.Pop ();

                        // Entries are matched by Url, Organization, Username, IsSecure and Name
                        // rather than by reference.
                        if (item.TargetOld != null) {
                            // Don't remove connection
                            var existingItem = list.Find ((x) => {
                                return x.Preserved.Url.Equals (item.Preserved.Url) && x.Preserved.Organization.Equals (item.Preserved.Organization) && x.Preserved.Username.Equals (item.Preserved.Username) && x.Preserved.IsSecure.Equals (item.Preserved.IsSecure) &&
                                    x.Preserved.Name.Equals (item.Preserved.Name);
                            });

                            // Only the first matching item's Connection copy is edited and stored. It is
                            // copied again here, so a global default toggled since the removal is kept.
                            if (existingItem == null) {
                                // The copy loses the target by UUID; e.g. with B and then A of one
                                // connection pending, B creates the copy and A is removed from
                                // that same copy.
                                item.Connection = item.Preserved.Copy ();
                                item.Connection.Targets.Remove (item.Connection.Targets.Find ((x) => x.UUID.Equals (item.TargetOld.UUID)));
                                list.Add (item);
                            } else if (existingItem.Connection != null) {
                                // Remove the target from the already present connection
                                existingItem.Connection.Targets.Remove (existingItem.Connection.Targets.Find ((x) => x.UUID.Equals (item.TargetOld.UUID)));
                            }
                        } else {
                            // Remove also connection
                            item.Connection = null;
                            // A connection entry has Connection null; a later target entry of the
                            // same connection matches it and is skipped, because the whole
                            // connection is removed anyway.
                            list.Add (item);
                        }
                    }

                    // Each entry either removes its connection from storage or stores the edited
                    // copy.
                    foreach (var item in list) {
                        if (item.Connection == null) {
                            await App.Service.CredentialsStorage.RemoveConnectionAsync (item.Preserved);
                            // globalTarget is forgotten when it belonged to the deleted
                            // connection.
                            if (this.globalTarget != null && object.ReferenceEquals (this.globalTarget.Connection, item.Preserved)) {
                                this.globalTarget = null;
                            }
                        } else {
                            // Removing targets frees them for selection again, so both copy and
                            // Preserved are marked as having targets available.
                            item.Connection.AreTargetsAvailable = true;
                            await App.Service.CredentialsStorage.UpdateConnectionAsync (item.Preserved, item.Connection);
                            item.Preserved.AreTargetsAvailable = true;
                            // Drops from Preserved every target whose UUID is no longer in the
                            // stored copy.
                            item.Preserved.Targets.RemoveAll ((x) => item.Connection.Targets.Find ((y) => y.UUID.Equals (x.UUID)) == null);
                        }
                    }
                }
                // Also runs when nothing was pending, hiding the undo option.
                this.IsDeletionPending = false;
            } catch (Exception e) {
                ExceptionHelper.Handle (e);
            }
        }

        /// <summary>Loads the connections asynchronous.</summary>
        /// <returns>The connections asynchronous.</returns>
        public async Task LoadConnectionsAsync () {
            // This method has no catch block, so storage errors reach the caller.
            List<Model.Connection> connections = await App.Service.CredentialsStorage.GetConnectionsAsync ();

            this.itemsSource.AddAllConnections (connections);

            // The exact type check keeps only target rows before the first one flagged
            // GlobalDefault is taken as globalTarget.
            var targetListItems = from l in this.itemsSource where l.GetType () == typeof (TargetListItemTarget) select (TargetListItemTarget)l;

            this.globalTarget = targetListItems.Where ((x) => x.Target.GlobalDefault).FirstOrDefault ();
            this.IsListVisible = this.itemsSource != null && this.itemsSource.Count > 0;
        }

        #region Getters/Setters

        /// <summary>Gets or sets the items source.</summary>
        public TargetList ItemsSource {
            get {
                return this.itemsSource;
            }
            set {
                // A new list is ignored when it is the same object or when both lists are empty.
                if (this.itemsSource == value || (this.itemsSource.Count == 0 && value.Count == 0)) {
                    return;
                }
                this.itemsSource = value;

                // Visibility follows the new list's count, the same rule the constructor's handler
                // applies.
                this.OnPropertyChanged ("ItemsSource");
                this.IsListVisible = this.itemsSource != null && this.itemsSource.Count > 0;
            }
        }

        /// <summary>Gets or sets a value indicating whether this
        /// <see cref="T:GenericConnector.TargetList.ViewModel.TargetListViewModel"/> is list visible.</summary>
        public bool IsListVisible {
            get {
                return this.isListVisible;
            }
            // Like the other setters, this raises PropertyChanged only on a real change, so
            // bindings are not refreshed needlessly.
            set {
                if (this.isListVisible == value) {
                    return;
                }
                this.isListVisible = value;
                this.OnPropertyChanged ("IsListVisible");
            }
        }

        /// <summary>Gets or sets a value indicating whether this
        /// <see cref="T:GenericConnector.TargetList.ViewModel.TargetListViewModel"/> is busy.</summary>
        public bool IsBusy {
            get {
                return this.isBusy;
            }
            set {
                // Bound to the work indicator shown during SaveConnectionAsync.
                if (this.isBusy == value) {
                    return;
                }
                this.isBusy = value;
                this.OnPropertyChanged ("IsBusy");
            }
        }

        /// <summary>Gets or sets a value indicating whether this <see cref="T:GenericConnector.TargetList.ViewModel.TargetListViewModel"/> is deletion pending.</summary>
        public bool IsDeletionPending {
            get {
                return this.isDeletionPending;
            }
            set {
                // True while removals can still be undone.
                if (this.isDeletionPending == value) {
                    return;
                }
                this.isDeletionPending = value;
                this.OnPropertyChanged ("IsDeletionPending");
            }
        }

        /// <summary>Gets or sets a value indicating whether this
        /// <see cref="T:GenericConnector.TargetList.ViewModel.TargetListViewModel"/> show popup.</summary>
        public bool ShowPopup {
            get {
                return this.showPopup;
            }
            set {
                // Set only after a new connection is saved.
                if (this.showPopup == value) {
                    return;
                }
                this.showPopup = value;
                this.OnPropertyChanged ("ShowPopup");
            }
        }

        /// <summary>Gets the global target list item.</summary>
        public TargetListItemTarget GlobalTarget {
            // Read-only; changed only through the selection message, loading and deletion.
            get {
                return this.globalTarget;
            }
        }

        /// <summary>Raises the property changed event.</summary>
        /// <param name="propertyName">Property name.</param>
        protected virtual void OnPropertyChanged ([CallerMemberName] string propertyName = null) {
            // The field is read once, so a handler removed on another thread between the check and
            // the call cannot turn the local into null; every call here passes an explicit name.
            var handler = this.propertyChanged;

            if (handler != null) {
                handler (this, new PropertyChangedEventArgs (propertyName));
            }
        }

        #endregion
    }
}

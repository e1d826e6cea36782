/*
 * A choosable row that wraps a target, is titled with its name and holds the store dialogs it may
 * use; trays are made with no dialog list. IsActive marks the chosen row and announces both itself
 * and Detail, so bound views refresh.
 */
using System.Collections.Generic;
using GenericConnector.Localization;
using GenericConnector.SelectDialog.Model;
using GenericConnector.TargetList.Model;

namespace GenericConnector.SelectTarget.ViewModel
{
    /// <summary>
    /// A target to choose. A file cabinet leads on to its store dialogs (HasNextPage).
    /// </summary>
    public class TargetSelectItemTarget : TargetSelectItem
    {
        private bool isActive;

        public TargetSelectItemTarget(Target target, List<StoreDialog> possibleDialogs) : base(target.Name)
        {
            Target = target;
            PossibleDialogs = possibleDialogs;
        }

        public Target Target { get; private set; }

        public List<StoreDialog> PossibleDialogs { get; private set; }

        public bool HasNextPage
        {
            get { return Target.IsFileCabinet; }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                // Setting the same value raises no events.
                if (isActive == value)
                    return;
                isActive = value;
                OnPropertyChanged(nameof(IsActive));
                // Detail is derived from isActive, so its change must be announced too.
                OnPropertyChanged(nameof(Detail));
            }
        }

        public string Detail
        {
            get { return isActive ? StringResources.selected : null; }
        }
    }
}

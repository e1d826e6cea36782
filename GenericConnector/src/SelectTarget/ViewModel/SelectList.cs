using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GenericConnector.Localization;
using GenericConnector.SelectDialog.Model;
using GenericConnector.TargetList.Model;

namespace GenericConnector.SelectTarget.ViewModel
{
    /// <summary>
    /// The targets to choose from: the file cabinets, then the trays, each group under a header
    /// row. A file cabinet with no store dialog can take no document and is left out.
    /// </summary>
    public class SelectList : ObservableCollection<TargetSelectItem>
    {
        public void addGroupedTargets(List<Target> targets, List<StoreDialog> dialogs, Target activeTarget)
        {
            Clear();
            var cabinets = targets.Where(t => t.IsFileCabinet)
                .Select(t => new TargetSelectItemTarget(t, dialogs.Where(d => d.IsForFileCabinet(t)).ToList()))
                .Where(item => item.PossibleDialogs.Count > 0).ToList();
            var trays = targets.Where(t => !t.IsFileCabinet).Select(t => new TargetSelectItemTarget(t, null)).ToList();
            AddGroup(StringResources.file_cabinets, cabinets);
            AddGroup(StringResources.trays, trays);
            if (activeTarget != null)
            {
                setNewActiveElement(activeTarget);
            }
        }

        private void AddGroup(string header, List<TargetSelectItemTarget> items)
        {
            if (items.Count == 0)
                return;
            Add(new TargetSelectItem(header));
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>Marks the row of the given target as the chosen one.</summary>
        public void setNewActiveElement(Target target)
        {
            foreach (var item in this.OfType<TargetSelectItemTarget>())
            {
                item.IsActive = item.Target.IsEqual(target);
            }
        }

        public List<TargetSelectItemTarget> TargetItemsAvailable
        {
            get { return this.OfType<TargetSelectItemTarget>().ToList(); }
        }
    }
}

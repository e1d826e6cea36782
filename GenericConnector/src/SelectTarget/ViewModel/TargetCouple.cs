using GenericConnector.TargetList.Model;
using GenericConnector.TargetList.ViewModel;

namespace GenericConnector.SelectTarget.ViewModel
{
    /// <summary>
    /// What the target pages work on: the connection of the tapped row (Preserved), a copy of it
    /// to store (Connection), the target being changed (TargetOld, null when one is added) and the
    /// chosen one (TargetNew).
    /// </summary>
    public class TargetCouple
    {
        public TargetCouple(TargetListItem item)
        {
            Preserved = item.Connection;
            Connection = item.Connection.Copy();
            TargetOld = (item as TargetListItemTarget)?.Target;
        }

        public Connection Preserved { get; private set; }

        public Connection Connection { get; private set; }

        public Target TargetOld { get; private set; }

        public Target TargetNew { get; set; }
    }
}

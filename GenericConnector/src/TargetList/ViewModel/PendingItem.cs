using GenericConnector.TargetList.Model;

namespace GenericConnector.TargetList.ViewModel
{
    /// <summary>
    /// A removal that is shown but not yet stored: the connection on the list (Preserved), a copy
    /// of it to store, the removed target (null: the whole connection) and the row's index.
    /// </summary>
    public class PendingItem
    {
        public Connection Preserved { get; set; }

        public Connection Connection { get; set; }

        public Target TargetOld { get; set; }

        public int Position { get; set; }

        /// <summary>True for the removal that brought back the add-target row.</summary>
        public bool IsLastTarget { get; set; }
    }
}

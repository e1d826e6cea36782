/*
 * Row collection for the upload page. It holds a header row plus one row per target for each
 * connection, without the add-target and spacer rows of the main list. The upload page ignores
 * taps on anything that is not a target row.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GenericConnector.TargetList.Model;
using GenericConnector.TargetList.ViewModel;

namespace GenericConnector.UploadTargetList.ViewModel
{
    /// <summary>The connections, each with its target rows, to upload to.</summary>
    public class UploadTargetList : ObservableCollection<TargetListItem>
    {
        public void AddAllConnections(List<Connection> connections)
        {
            foreach (var connection in connections)
            {
                Add(new TargetListItem(connection));
                foreach (var target in connection.Targets)
                {
                    Add(new TargetListItemTarget(connection, target));
                }
            }
        }
    }
}

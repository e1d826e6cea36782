/*
 * Flat row collection for the main list, first built from the stored connections and then patched
 * in place as targets and connections come and go. The rows of one connection run header, targets,
 * an optional add-target row, then a spacer. Every lookup matches the connection by reference, so
 * a copied Connection never finds the rows of the one it was copied from.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GenericConnector.TargetList.Model;

namespace GenericConnector.TargetList.ViewModel
{
    /// <summary>
    /// The rows of the target list. Each connection has a header row, one row per target, the
    /// add-target row while targets can be added, and a spacer row.
    /// </summary>
    public class TargetList : ObservableCollection<TargetListItem>
    {
        /// <summary>
        /// Example: a connection with two targets and AreTargetsAvailable set gives five rows:
        /// header, target, target, add-target, spacer. With the flag clear it gives four.
        /// </summary>
        public void AddAllConnections(List<Connection> connections)
        {
            foreach (var connection in connections)
            {
                Add(new TargetListItem(connection));
                foreach (var target in connection.Targets)
                {
                    Add(new TargetListItemTarget(connection, target));
                }
                if (connection.AreTargetsAvailable)
                {
                    Add(new TargetListItemAddTarget(connection));
                }
                Add(new TargetListItemEmpty());
            }
        }

        /// <summary>Where a new target row of the connection goes: after its last target; -1 for an unknown connection.</summary>
        public int IndexOfNewTarget(Connection connection)
        {
            // Scans every row and keeps the position just after the last header or target row of
            // the connection. For header, target, target, add-target, spacer at 0 to 4, this gives
            // 3, right before the add-target row. A connection without targets gives the row after
            // its header.
            int index = -1;
            for (int i = 0; i < Count; i++)
            {
                var item = this[i];
                if (ReferenceEquals(item.Connection, connection) && (item.GetType() == typeof(TargetListItem) || item is TargetListItemTarget))
                {
                    index = i + 1;
                }
            }
            return index;
        }

        public void RemoveTargetsFromConnection(Connection connection)
        {
            // ToList takes a snapshot first, because removing from the collection while
            // enumerating it would throw.
            foreach (var item in this.OfType<TargetListItemTarget>().Where(x => ReferenceEquals(x.Connection, connection)).ToList())
            {
                Remove(item);
            }
        }

        public void RemoveTarget(Connection connection, Target target)
        {
            // Both the connection and the target must be the very instances the row was built
            // with. Only the first matching row is removed.
            var item = this.OfType<TargetListItemTarget>().FirstOrDefault(x => ReferenceEquals(x.Connection, connection) && ReferenceEquals(x.Target, target));
            if (item != null)
            {
                Remove(item);
            }
        }

        public void AddItemAddTarget(Connection connection)
        {
            // Adds nothing when the connection already has an add-target row or has no header in
            // the list.
            if (!this.OfType<TargetListItemAddTarget>().Any(x => ReferenceEquals(x.Connection, connection)))
            {
                int index = IndexOfNewTarget(connection);
                if (index != -1)
                {
                    Insert(index, new TargetListItemAddTarget(connection));
                }
            }
        }

        public void RemoveAddTarget(Connection connection)
        {
            var item = this.OfType<TargetListItemAddTarget>().FirstOrDefault(x => ReferenceEquals(x.Connection, connection));
            if (item != null)
            {
                Remove(item);
            }
        }

        /// <summary>Removes the connection's rows, from its header up to and with its spacer row.</summary>
        public void RemoveConnection(Connection connection)
        {
            int start = IndexOf(this.FirstOrDefault(x => x.GetType() == typeof(TargetListItem) && ReferenceEquals(x.Connection, connection)));
            if (start == -1)
            {
                return;
            }
            // Removes at the same index until the spacer itself has gone. For header, target,
            // add-target, spacer the loop runs four times and leaves the next connection's header
            // at start. Without a spacer, it removes every row to the end.
            while (start < Count)
            {
                bool spacer = this[start] is TargetListItemEmpty;
                RemoveAt(start);
                if (spacer)
                {
                    break;
                }
            }
        }
    }
}

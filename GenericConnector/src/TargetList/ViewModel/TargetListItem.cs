/*
 * Row items of the target lists. They expose Name and Detail for the cells and raise
 * PropertyChanged for both whenever their connection or target reports a change. The header row
 * shows the connection name and user@url, and target rows show the target name with its store
 * dialog. The add-target and spacer rows show fixed text.
 */
using System.ComponentModel;
using GenericConnector.Localization;
using GenericConnector.TargetList.Model;

namespace GenericConnector.TargetList.ViewModel
{
    /// <summary>
    /// A row of the target list. This class is the header row of a connection; the subclasses are
    /// a target of it, the row that adds a target, and the spacer after a connection.
    /// </summary>
    public class TargetListItem : INotifyPropertyChanged
    {
        public TargetListItem(Connection connection)
        {
            Connection = connection;
            // The spacer passes null and so subscribes to nothing, and its overrides never read
            // Connection. The handler keeps this row reachable for as long as the connection
            // lives.
            if (connection != null)
            {
                connection.PropertyChanged += (sender, e) =>
                {
                    // Any change, including the null property name raised by Connection.Update,
                    // refreshes both shown values.
                    OnPropertyChanged(nameof(Name));
                    OnPropertyChanged(nameof(Detail));
                };
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Connection Connection { get; private set; }

        public virtual string Name
        {
            get { return Connection.Name; }
        }

        public virtual string Detail
        {
            // With Username scan and Url server, this reads scan@server. A null part shows as
            // empty.
            get { return Connection.Username + "@" + Connection.Url; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class TargetListItemTarget : TargetListItem
    {
        public TargetListItemTarget(Connection connection, Target target) : base(connection)
        {
            // The target must not be null, since the next statement subscribes to it.
            Target = target;
            // A target changed elsewhere (a new store dialog, the global default) shows at once.
            target.PropertyChanged += (sender, e) =>
            {
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(Detail));
            };
        }

        public Target Target { get; private set; }

        public override string Name
        {
            get { return Target.Name; }
        }

        public override string Detail
        {
            get
            {
                var detail = Target.StoreDialog?.Name ?? "";
                // Trim drops the leading space when there is no store dialog, so a default target
                // without a dialog shows only the localized default label. A dialog named Invoices
                // shows Invoices followed by that label.
                return Target.GlobalDefault ? (detail + " " + StringResources.global_default).Trim() : detail;
            }
        }
    }

    public class TargetListItemAddTarget : TargetListItem
    {
        public TargetListItemAddTarget(Connection connection) : base(connection)
        {
        }

        public override string Name
        {
            get { return StringResources.add_storage_location; }
        }

        public override string Detail
        {
            // Null leaves the cell's detail line empty; this row only needs its localized label.
            get { return null; }
        }
    }

    public class TargetListItemEmpty : TargetListItem
    {
        public TargetListItemEmpty() : base(null)
        {
        }

        public override string Name
        {
            get { return ""; }
        }

        public override string Detail
        {
            get { return null; }
        }
    }
}

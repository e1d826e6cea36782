using System;
using System.ComponentModel;
using GenericConnector.SelectDialog.Model;

namespace GenericConnector.TargetList.Model
{
    /// <summary>
    /// A storage location of a connection: a file cabinet (with the store dialog and the preset
    /// index values chosen for it) or a tray. UUID tells apart the targets kept on the phone; Id is
    /// the server's own id of the cabinet or tray.
    /// </summary>
    public class Target : INotifyPropertyChanged
    {
        private bool globalDefault;

        public Target()
        {
            UUID = Guid.NewGuid().ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string UUID { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public bool IsFileCabinet { get; set; }

        /// <summary>Set by the server: the target is attached to a new connection.</summary>
        public bool IsDefault { get; set; }

        /// <summary>The one target, over all connections, that the user marked as the default.</summary>
        public bool GlobalDefault
        {
            get { return globalDefault; }
            set
            {
                globalDefault = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GlobalDefault)));
            }
        }

        public StoreDialog StoreDialog { get; set; }

        /// <summary>A copy with the same UUID, so the copy stands for the same stored target.</summary>
        public Target Copy()
        {
            var copy = new Target { UUID = UUID };
            copy.Update(this);
            return copy;
        }

        /// <summary>True when both name the same cabinet or tray of the server.</summary>
        public bool IsEqual(Target other)
        {
            return other != null && other.IsFileCabinet == IsFileCabinet && string.Equals(other.Id, Id);
        }

        /// <summary>Takes over everything but the UUID.</summary>
        public void Update(Target other)
        {
            Id = other.Id;
            Name = other.Name;
            IsFileCabinet = other.IsFileCabinet;
            IsDefault = other.IsDefault;
            globalDefault = other.GlobalDefault;
            StoreDialog = other.StoreDialog?.Copy();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}

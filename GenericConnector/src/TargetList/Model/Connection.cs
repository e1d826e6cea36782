using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GenericConnector.TargetList.Model
{
    /// <summary>
    /// A connection to a document server: address, organization and user with password, and the
    /// targets the user chose on it.
    /// </summary>
    public class Connection : INotifyPropertyChanged
    {
        public Connection()
        {
            Targets = new List<Target>();
        }

        public Connection(string url, string organization, string username, string name) : this()
        {
            Url = url;
            Organization = organization;
            Username = username;
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Url { get; set; }

        public string Organization { get; set; }

        public string Username { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public bool IsSecure { get; set; }

        public List<Target> Targets { get; set; }

        /// <summary>True while the server has targets that can still be added.</summary>
        public bool AreTargetsAvailable { get; set; }

        public bool containsTarget(Target target)
        {
            return Targets.Any(t => t.IsEqual(target));
        }

        /// <summary>True when both reach the server as the same user with the same password.</summary>
        public bool credentialsEqual(Connection other)
        {
            return connectionInfoEqual(other) && Password == other.Password;
        }

        /// <summary>True when both name the same account on the same server.</summary>
        public bool connectionInfoEqual(Connection other)
        {
            return other != null && Url == other.Url && Organization == other.Organization
                && Username == other.Username && IsSecure == other.IsSecure;
        }

        public void Update(Connection other)
        {
            Url = other.Url;
            Organization = other.Organization;
            Username = other.Username;
            Name = other.Name;
            Password = other.Password;
            IsSecure = other.IsSecure;
            AreTargetsAvailable = other.AreTargetsAvailable;
            if (!ReferenceEquals(Targets, other.Targets))
            {
                Targets.Clear();
                Targets.AddRange(other.Targets);
            }
            // An edit shows at once on the rows of the connection.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        /// <summary>A copy whose targets are copies too, with the same UUIDs.</summary>
        public Connection Copy()
        {
            var copy = new Connection();
            copy.Update(this);
            copy.Targets = Targets.Select(t => t.Copy()).ToList();
            return copy;
        }
    }
}

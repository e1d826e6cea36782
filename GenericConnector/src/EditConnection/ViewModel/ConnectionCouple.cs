using GenericConnector.TargetList.Model;

namespace GenericConnector.EditConnection.ViewModel
{
    /// <summary>
    /// The connection being edited (Preserved, null for a new one) and a connection holding the
    /// edits.
    /// </summary>
    public class ConnectionCouple
    {
        public ConnectionCouple(Connection preserved, Connection connection)
        {
            Preserved = preserved;
            Connection = connection;
        }

        public Connection Preserved { get; private set; }

        public Connection Connection { get; private set; }
    }
}

using System.ComponentModel;
using GenericConnector.Database;

namespace GenericConnector
{
    /// <summary>
    /// What the phone's platform hands the shared app: where connections are stored, and the text
    /// of the last scanned QR code (a change is announced through PropertyChanged).
    /// </summary>
    public interface INativeService : INotifyPropertyChanged
    {
        ICredentialsStorage CredentialsStorage { get; }

        string ScanResult { get; set; }
    }
}

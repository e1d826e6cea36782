using System.ComponentModel;
using Android.App;
using GenericConnector.Database;
using GenericConnector.ScanConnection.Model;

namespace GenericConnector.Droid.Services
{
    /// <summary>
    /// What the Android app hands the shared app: the activity, the connection storage, the text
    /// of the last scanned code, and the screen's new size after a rotation.
    /// </summary>
    public class AndroidService : INativeService
    {
        private static AndroidService instance;
        private string scanResult;

        public static AndroidService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AndroidService();
                }
                return instance;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event OrientationChangeEventHandler orientationChangeHandler;

        public Activity Activity { get; set; }

        public ICredentialsStorage CredentialsStorage { get; set; }

        /// <summary>Every scan is announced, even one of the same text.</summary>
        public string ScanResult
        {
            get { return scanResult; }
            set
            {
                scanResult = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScanResult)));
            }
        }

        public void OnConfigurationChange(int width, int height)
        {
            orientationChangeHandler?.Invoke(this, new OrientationChangeEventArgs(width, height));
        }
    }
}

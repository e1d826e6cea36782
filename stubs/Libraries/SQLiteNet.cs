// Stands in for the old SQLite.Net PCL API: hands on to the served sqlite-net-pcl package.
namespace SQLite.Net.Interop
{
    /// <summary>The platform a connection runs on; sqlite-net-pcl needs none, so this carries nothing.</summary>
    public interface ISQLitePlatform { }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : SQLite.Net.Interop.ISQLitePlatform { }
}

namespace SQLite.Net
{
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(Interop.ISQLitePlatform platform, string databasePath) : base(databasePath) { }
    }
}

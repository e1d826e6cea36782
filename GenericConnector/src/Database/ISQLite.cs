/*
 * An interface through which code obtains an SQLite.Net connection to work with.
 */
using SQLite.Net;

namespace GenericConnector.Database
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;
using GenericConnector.TargetList.Model;

namespace GenericConnector.Database
{
    /// <summary>
    /// Where the connections with their targets are kept between runs.
    /// </summary>
    public interface ICredentialsStorage
    {
        Task<List<Connection>> GetConnectionsAsync();

        Task AddConnectionAsync(Connection conn);

        Task UpdateConnectionAsync(Connection oldCon, Connection newCon);

        Task RemoveConnectionAsync(Connection conn);
    }
}

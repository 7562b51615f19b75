// Stand-in for the maker's Zalvario.Meep.Connector library (not to be had): SQL connections to Dynamics GP.
using System.Data.SqlClient;

namespace Zalvario.Meep.Connector
{
    /// <summary>
    /// Creates the connections to the Dynamics GP databases.
    /// </summary>
    public static class ConnectionFactory
    {
        /// <summary>
        /// Returns a new, unopened connection; the caller opens it.
        /// </summary>
        public static SqlConnection GetConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }
    }
}

// Stand-in for the maker's Zalvario.Meep.Connector library (not to be had): a Dynamics GP company's master details.
using System.Data.SqlClient;

namespace Zalvario.Meep.Connector
{
    /// <summary>
    /// The configuration of one Dynamics GP company.
    /// </summary>
    public class CompanyConfiguration
    {
        public string DatabaseName { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// Opens the connection to the system database and reads the company's name from dbo.SY01500.
        /// </summary>
        public void GetCompanyMasterDetails(SqlConnection connection, string dbName)
        {
            connection.Open();
            using (SqlCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = "select CMPNYNAM from dbo.SY01500 where INTERID = @dbName";
                cmd.Parameters.AddWithValue("@dbName", dbName);
                CompanyName = ((string)cmd.ExecuteScalar())?.Trim();
            }
        }
    }
}

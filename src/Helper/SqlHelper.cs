/*
 * Checks a connection string by opening a new connection each time IsConnection is read.
 */
using System.Data;
using Microsoft.Data.SqlClient;

namespace Helper
{
    public class SqlHelper
    {
        private readonly string connectionString;

        public SqlHelper(string connectionString)
        {
            this.connectionString = connectionString;
        }

        // a failed login throws to the caller
        public bool IsConnection
        {
            get
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    // True once Open has returned; the using block closes the connection right
                    // after.
                    return connection.State == ConnectionState.Open;
                }
            }
        }
    }
}

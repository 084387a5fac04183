using System.Data;
using Microsoft.Data.SqlClient;

namespace Helper
{
    public class Connection
    {
        public string server;
        public string user;
        public string password;

        public SqlConnection conn;
        public SqlCommand cmd;

        // a new connection each time: callers leave data readers open on the old one
        public void OpenConnection()
        {
            if (conn != null)
            {
                conn.Close();
            }
            conn = new SqlConnection("Data Source=" + server + ";User ID=" + user + ";Password=" + password + ";TrustServerCertificate=True;");
            conn.Open();
        }

        public void SqlQuery(string queryText)
        {
            cmd = new SqlCommand(queryText, conn);
            // backups, restores and repairs run longer than the default 30 seconds
            cmd.CommandTimeout = 0;
        }

        public DataTable QueryEx()
        {
            DataTable table = new DataTable();
            new SqlDataAdapter(cmd).Fill(table);
            return table;
        }

        public void NonQueryEx()
        {
            cmd.ExecuteNonQuery();
        }
    }
}

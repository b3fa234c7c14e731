// Stand-in for Microsoft.ApplicationBlocks.Data (not served by NuGet here): only the SqlHelper
// member that DataLayer calls, doing the work with System.Data.SqlClient.
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
    public sealed class SqlHelper
    {
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection cn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(commandText, cn) { CommandType = commandType })
            {
                if (commandParameters != null) { cmd.Parameters.AddRange(commandParameters); }
                DataSet ds = new DataSet();
                new SqlDataAdapter(cmd).Fill(ds);
                cmd.Parameters.Clear();
                return ds;
            }
        }
    }
}

// Stand-in for Enterprise Library's data block, which no registry here serves: only the members that the page calls.
// ExecuteDataSet hands on to MySqlConnector, over MariaDB standing in for SQL Server.
using System.Data;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = new MySqlCommand(storedProcedureName, connection))
            {
                command.CommandType = CommandType.StoredProcedure;
                connection.Open();
                MySqlCommandBuilder.DeriveParameters(command);
                for (int i = 0; i < parameterValues.Length; i++)
                {
                    command.Parameters[i].Value = parameterValues[i];
                }
                DataSet dataSet = new DataSet();
                new MySqlDataAdapter(command).Fill(dataSet);
                return dataSet;
            }
        }
    }

    public static class DatabaseFactory
    {
        // isConnectionString: the page passes true, and the string is the connection string itself.
        public static Database CreateDatabase(string connectionString, bool isConnectionString)
        {
            return new Database(connectionString);
        }
    }
}

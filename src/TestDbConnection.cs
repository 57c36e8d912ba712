using System;
using System.Data.SqlClient;

namespace VetisApiGetter
{
    class TestDbConnection
    {
        /// <summary>
        /// Opens the connection and closes it again; null or a connection that can't be opened
        /// gives false.
        /// </summary>
        public static bool Test(SqlConnection connection)
        {
            if (connection == null) return false;
            try
            {
                connection.Open();
                connection.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

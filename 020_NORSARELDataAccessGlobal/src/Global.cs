/*
 * Runs a SQL Server stored procedure or a text query against the given connection string and
 * returns all rows in a new DataTable, with each call opening and disposing its own connection.
 * The query path retries on SqlException, while the stored procedure path does not retry.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace NORSAREL.DataAccess.Global
{
    public class Global
    {
        public static DataTable CallSql_Sproc(string cs, string sproc, SqlParameter[] parms)
        {
            if (string.IsNullOrEmpty(cs))
                throw new ArgumentNullException("cs");
            if (string.IsNullOrEmpty(sproc))
                throw new ArgumentNullException("sproc");
            // A null array is treated as no parameters.
            if (parms == null)
                parms = new SqlParameter[] { };
            DataTable dt = new DataTable();
            using (SqlConnection c = new SqlConnection(cs))
            {
                using (SqlCommand cmd = new SqlCommand(sproc, c))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    c.Open();
                    // Each SqlParameter joins this command's collection, so the same instances
                    // cannot be added to another command.
                    foreach (SqlParameter parm in parms)
                        cmd.Parameters.Add(parm);
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        da.Fill(dt);
                    c.Close();
                }
            }
            return dt;
        }

        public static DataTable CallSql_Query(string cs, string cmd)
        {
            if (string.IsNullOrEmpty(cs))
                throw new ArgumentNullException("cs");
            if (string.IsNullOrEmpty(cmd))
                throw new ArgumentNullException("cmd");
            DataTable dt = new DataTable();
            using (SqlConnection c = new SqlConnection(cs))
            {
                using (SqlDataAdapter da = new SqlDataAdapter(cmd, c))
                {
                    // Request attempts at re-establishing connection
                    for (int i = 0; i < 10; i++)
                    {
                        try
                        {
                            // The connection is closed here, so Fill opens and closes it itself.
                            da.Fill(dt);
                            break;
                        }
                        catch (SqlException ex)
                        {
                            // Clearing drops rows from a failed attempt so a retry doesn't
                            // duplicate them; the attempt with i == 9 rethrows, so there are ten
                            // attempts with nine one-second waits between them.
                            dt.Clear();
                            if (i == 9)
                                throw;
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
            return dt;
        }

        public static DataTable CallSql_Sproc(string cs, string sproc)
        {
            // Passes an empty array, so the procedure runs without parameters.
            return CallSql_Sproc(cs, sproc, new SqlParameter[]{});
	    }

}
}

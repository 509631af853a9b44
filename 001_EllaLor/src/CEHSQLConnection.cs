/*
 * Wraps one MySQL connection opened from a caller's connection string. Open reports failure by
 * returning false and keeps the exception text for GetLastError.
 */
using System;
using MySql.Data.MySqlClient;

namespace EllaLor
{
    public enum EEHSQL_DATATYPES
    {
        EH_SQL_STRING,
        EH_SQL_NUMERIC
    }

    /// <summary>
    /// An open connection to the MySQL server that the caller's connection string names.
    /// </summary>
    public class CEHSQLConnection
    {
        private MySqlConnection m_Connection = null;
        private string m_Error = "";

        /// <summary>
        /// On any exception m_Connection goes back to null, so Connection is null after a failed
        /// Open; a later success does not clear m_Error.
        /// </summary>
        public bool Open(string ConnectionString)
        {
            try
            {
                m_Connection = new MySqlConnection(ConnectionString);
                m_Connection.Open();
                return true;
            }
            catch (Exception e)
            {
                m_Error = e.ToString();
                m_Connection = null;
                return false;
            }
        }

        public void Close()
        {
            // Close can be called twice or before Open, since a null connection is skipped.
            if (null != m_Connection)
                m_Connection.Close();

            m_Connection = null;
        }

        public string GetLastError()
        {
            return m_Error;
        }

        public MySqlConnection Connection
        {
            get { return m_Connection; }
        }
    }
}

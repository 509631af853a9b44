/*
 * Runs a statement built by a subclass against a MySQL connection and keeps the resulting reader
 * open for the caller. Execute checks Validate, builds the text with CreateQuery, and stores both
 * the command and the reader. Callers read rows through GetReader and release the reader with
 * Close.
 */
using System;
using MySql.Data.MySqlClient;

namespace EllaLor
{
    public abstract class CEHSQLStatementBase : IEHSQLStatement
    {
        private string m_Error = "";

        private MySqlDataReader m_DataReader = null;
        private MySqlCommand m_SQLCommand = null;

        public bool Execute( CEHSQLConnection Connection )
        {
            // A failed Validate returns false without writing anything to m_Error.
            if ( false == Validate() )
                return false;

            try
            {
                string szQuery = CreateQuery();
                m_SQLCommand = new MySqlCommand( szQuery, Connection.Connection );

                m_DataReader = m_SQLCommand.ExecuteReader();
                return true;
            }
            catch ( Exception e )
            {
                // The full exception text is stored, and a later successful Execute does not clear
                // it.
                m_Error = e.ToString();
                return false;
            }
        }

        public void Close()
        {
            m_SQLCommand = null;
            if ( null != m_DataReader )
                m_DataReader.Close();

            m_DataReader = null;
        }

        public MySqlDataReader GetReader()
        {
            return m_DataReader;
        }

        public string GetLastError()
        {
            return m_Error;
        }

        public abstract bool Validate();
        public abstract string CreateQuery();
    }
}

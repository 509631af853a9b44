/*
 * Declares a statement contract: query text, validation, execution on a CEHSQLConnection, a
 * MySqlDataReader for rows, and errors.
 */
using MySql.Data.MySqlClient;

namespace EllaLor
{
    public interface IEHSQLStatement
    {
        bool Execute(CEHSQLConnection Connection);
        void Close();
        string CreateQuery();
        string GetLastError();
        bool Validate();
        MySqlDataReader GetReader();
    }
}

/*
 * Exercises CEHSQLConnection, CEHInsertStatement and CEHSelectStatement against a live database.
 * Each test gets its own connection and a freshly created, randomly named table, which Dispose
 * drops. The tests cover quoting and culture-independent number formatting on insert, and
 * validation of row width. They also cover error text from a failed query, and how a statement's
 * open reader blocks the connection until Close.
 */
using System;
using System.Globalization;
using EllaLor;
using MySql.Data.MySqlClient;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs against the MariaDB that EH_TEST_MYSQL names (see README).
    /// </summary>
    public class SqlTests : IDisposable
    {
        private readonly CEHSQLConnection m_Connection = new CEHSQLConnection();
        /// <summary>
        /// Eight hex characters of a GUID give each test instance its own table, so rows from one
        /// test do not reach another.
        /// </summary>
        private readonly string m_Table = "items_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public SqlTests()
        {
            // If opening fails, the connection's last error becomes the assertion message.
            Assert.True(m_Connection.Open(Environment.GetEnvironmentVariable("EH_TEST_MYSQL")), m_Connection.GetLastError());
            new MySqlCommand("CREATE TABLE " + m_Table + " (name VARCHAR(64), amount DOUBLE)", m_Connection.Connection).ExecuteNonQuery();
        }

        public void Dispose()
        {
            new MySqlCommand("DROP TABLE " + m_Table, m_Connection.Connection).ExecuteNonQuery();
            m_Connection.Close();
        }

        /// <summary>
        /// Each row added to this statement must give one value per column, name first and then
        /// amount.
        /// </summary>
        private CEHInsertStatement Insert()
        {
            var Statement = new CEHInsertStatement();
            Statement.Table = m_Table;
            Statement.Columns.Add("name");
            Statement.Columns.Add("amount");
            return Statement;
        }

        private CEHSelectStatement Select(string Column, string Where)
        {
            var Statement = new CEHSelectStatement();
            Statement.Column = Column;
            Statement.Table = m_Table;
            Statement.Where = Where;
            return Statement;
        }

        [Fact]
        public void InsertedRowsAreReadBack()
        {
            var Statement = Insert();
            // The apostrophe in O'Brien checks that string values are quoted or escaped in the
            // generated statement.
            Statement.AddData(new object[] { "O'Brien", 7 }, new[] { EEHSQL_DATATYPES.EH_SQL_STRING, EEHSQL_DATATYPES.EH_SQL_NUMERIC });
            Statement.AddData(new object[] { "plain", 42.5 }, new[] { EEHSQL_DATATYPES.EH_SQL_STRING, EEHSQL_DATATYPES.EH_SQL_NUMERIC });
            CultureInfo Culture = CultureInfo.CurrentCulture;
            // Under de-DE, 42.5 formats as 42,5; the insert must still succeed and store 42.5, as
            // the COUNT query below confirms.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(Statement.Execute(m_Connection), Statement.GetLastError());
            }
            finally
            {
                CultureInfo.CurrentCulture = Culture;
            }
            Statement.Close();

            var Read = Select("name, amount", "amount = 7");
            Assert.True(Read.Execute(m_Connection), Read.GetLastError());
            MySqlDataReader Reader = Read.GetReader();
            Assert.True(Reader.Read());
            Assert.Equal("O'Brien", Reader.GetString("name"));
            // Only the row with amount 7 matches, so a second Read returns false.
            Assert.False(Reader.Read());
            Read.Close();

            var Count = Select("COUNT(*)", "amount = 42.5");
            Assert.True(Count.Execute(m_Connection));
            Assert.True(Count.GetReader().Read());
            // GetReader returns the same reader on each call, because the row read on the line
            // above is the one GetInt32 sees here.
            Assert.Equal(1, Count.GetReader().GetInt32(0));
            Count.Close();
        }

        [Fact]
        public void RowNotMatchingTheColumnsFailsValidationWithoutError()
        {
            var Statement = Insert();
            Statement.AddData(new object[] { "alone" }, new[] { EEHSQL_DATATYPES.EH_SQL_STRING });
            // One value against two columns fails Validate, and Execute then refuses the statement
            // without setting an error message.
            Assert.False(Statement.Validate());
            Assert.False(Statement.Execute(m_Connection));
            Assert.Equal("", Statement.GetLastError());
        }

        [Fact]
        public void QueryOnMissingTableFailsWithError()
        {
            var Statement = Select("name", "");
            Statement.Table = m_Table + "_missing";
            Assert.False(Statement.Execute(m_Connection));
            // The server's error text is kept in GetLastError; the check only looks for the word
            // "exist".
            Assert.Contains("exist", Statement.GetLastError());
        }

        [Fact]
        public void CloseReleasesTheReaderForTheNextStatement()
        {
            var First = Select("name", "");
            Assert.True(First.Execute(m_Connection));
            var Blocked = Select("amount", "");
            // While First's reader is open the connection cannot run another statement, so Execute
            // returns false.
            Assert.False(Blocked.Execute(m_Connection));

            First.Close();
            // Close also drops the reader, so GetReader returns null afterwards and the connection
            // is free again.
            Assert.Null(First.GetReader());
            var Next = Select("amount", "");
            Assert.True(Next.Execute(m_Connection), Next.GetLastError());
            Next.Close();
        }
    }
}

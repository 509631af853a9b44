/*
 * Builds a single multi-row MySQL INSERT statement from a table name, a column list and rows of
 * typed values. Callers set Table, add names to the list returned by Columns, and call AddData
 * once per row. The base class's Execute first calls Validate, which needs at least one row with
 * every row matching the column count, and only then calls CreateQuery to assemble the text.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace EllaLor
{
    public sealed class CEHInsertStatement : CEHSQLStatementBase
    {
        private class CEHSQLInsertData
        {
            public EEHSQL_DATATYPES m_Type;
            public object m_Data;
        }

        private class CEHSQLInsertRow
        {
            public List<CEHSQLInsertData> m_RowData = new List<CEHSQLInsertData>(4);
        }

        /// <summary>
        /// Rows are kept in the order they were added, and each becomes one parenthesized group
        /// after VALUES.
        /// </summary>
        private List<CEHSQLInsertRow> m_InsertRow = new List<CEHSQLInsertRow>( 8 );
        private string m_Table = "";
        private List<string> m_Columns = new List<string>(4);

        /// <summary>
        /// Pairs Data[i] with Types[i] into one row; if the two arrays differ in length, no row is
        /// added and no error is reported.
        /// </summary>
        public void AddData(object[] Data, EEHSQL_DATATYPES[] Types)
        {
            if ( Types.Length == Data.Length )
            {
                CEHSQLInsertRow currentRow = new CEHSQLInsertRow();
                for ( int i = 0; i < Data.Length; i++ )
                {
                    CEHSQLInsertData currentData = new CEHSQLInsertData();
                    currentData.m_Data = Data[ i ];
                    currentData.m_Type = Types[ i ];

                    currentRow.m_RowData.Add( currentData );
                }

                m_InsertRow.Add( currentRow );
            }
        }

        public override bool Validate()
        {
            int iNumColumns = m_Columns.Count;
            foreach ( CEHSQLInsertRow currentRow in m_InsertRow )
            {
                // Error checking for insert
                if ( currentRow.m_RowData.Count != iNumColumns )
                    return false;
            }

            // Passing the loop is not enough: with no rows at all the statement is rejected.
            return m_InsertRow.Count > 0;
        }

        public List<string> Columns
        {
            get { return m_Columns; }
            // The setter does nothing, so columns are added by calling Add on the list the getter
            // returns.
            private set { }
        }

        public string Table
        {
            get { return m_Table; }
            set { m_Table = value; }
        }

        public override string CreateQuery()
        {
            // Example: Table "t", columns a and b, and one row (1, "x") give "INSERT INTO t (a ,b
            // ) VALUES(1,'x');".
            string szInsert = string.Format("INSERT INTO {0}", m_Table);
            szInsert += " (";

            // Add Columns to query
            foreach ( string Column in m_Columns )
            {
                szInsert += string.Format("{0} ,", Column);
            }

            // Each column was written as "name ,", so trimming the last comma leaves "name "
            // before the closing parenthesis.
            szInsert = szInsert.TrimEnd(",".ToCharArray());
            szInsert += ") VALUES";

            // add the rows of data to the query
            foreach ( CEHSQLInsertRow currentRow in m_InsertRow )
            {
                szInsert += "(";

                foreach ( CEHSQLInsertData currentData in currentRow.m_RowData )
                {
                    // Strings are escaped and quoted; numeric values are inserted as invariant-culture
                    // text (NULL for null), and values of any other type add only a comma.
                    if ( EEHSQL_DATATYPES.EH_SQL_STRING == currentData.m_Type )
                    {
                        szInsert += string.Format("'{0}'", MySqlHelper.EscapeString(Convert.ToString(currentData.m_Data)));
                    }
                    else if ( EEHSQL_DATATYPES.EH_SQL_NUMERIC == currentData.m_Type )
                    {
                        // A null value is written as the bare word NULL, and the invariant culture
                        // keeps a '.' as the decimal separator whatever the current culture is.
                        szInsert += string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", currentData.m_Data ?? "NULL");
                    }

                    szInsert += ",";
                }

                szInsert = szInsert.TrimEnd(",".ToCharArray());
                szInsert += "),";
            }

            // Removes the comma left after the last row group before the statement is closed with
            // ';'.
            szInsert = szInsert.TrimEnd(",".ToCharArray());
            szInsert += ";";
            return szInsert;
        }
    }
}

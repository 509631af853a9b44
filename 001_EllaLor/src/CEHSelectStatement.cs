/*
 * Builds SELECT query text from a column list, a table and an optional WHERE condition, each
 * inserted as given.
 */
namespace EllaLor
{
    public sealed class CEHSelectStatement : CEHSQLStatementBase
    {
        private string m_Column = "";
        private string m_Table = "";
        private string m_Where = "";

        public string Column
        {
            get { return m_Column; }
            set { m_Column = value; }
        }

        public string Table
        {
            get { return m_Table; }
            set { m_Table = value; }
        }

        public string Where
        {
            get { return m_Where; }
            set { m_Where = value; }
        }

        public override bool Validate()
        {
            return m_Column.Length > 0 && m_Table.Length > 0;
        }

        public override string CreateQuery()
        {
            // Column "a, b", Table "t" and Where "id = 3" give "SELECT a, b FROM t WHERE id = 3;".
            // With Where empty, the WHERE clause is left out.
            string szSelect = string.Format("SELECT {0} FROM {1}", m_Column, m_Table);
            if ( m_Where.Length > 0 )
                szSelect += string.Format(" WHERE {0}", m_Where);

            return szSelect + ";";
        }
    }
}

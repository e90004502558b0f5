/*
 * DataTable subclass that builds its rows as ERPDataRow, which adds DBNull-tolerant readers and a
 * ToString driven by the table's ColunaToString. Activate records the table name and key and adds
 * typed columns described by TColuna.
 */
using System;
using System.Data;

namespace Componentes
{
    // DataTable cujas linhas são ERPDataRow
    public class ERPDataTable : DataTable
    {
        public enum TTipo
        {
            Local,
            Remoto
        }

        public TModuloApp Modulo;
        public TTipo Tipo;
        public string NomeTabela;
        public string[] ChavePrimaria;

        // Coluna usada como texto da linha (ToString)
        public string ColunaToString;

        public ERPDataTable()
        {
        }

        public ERPDataTable(TModuloApp modulo)
        {
            Modulo = modulo;
        }

        public void Activate(string nomeTabela, string[] chavePrimaria, TColuna[] colunas)
        {
            NomeTabela = nomeTabela;
            ChavePrimaria = chavePrimaria;

            foreach (TColuna c in colunas)
            {
                // Existing column names are skipped, so a repeated Activate adds only new columns.
                // c.Tipo must be a name Type.GetType resolves, such as System.Int32. ChavePrimaria
                // is only stored here and is not set as PrimaryKey.
                if (!Columns.Contains(c.Nome))
                    Columns.Add(c.Nome, Type.GetType(c.Tipo));
            }
        }

        public int Count()
        {
            return Rows.Count;
        }

        /// <summary>
        /// The cast holds because GetRowType and NewRowFromBuilder make every row an ERPDataRow.
        /// </summary>
        public ERPDataRow get(int indice)
        {
            return (ERPDataRow)Rows[indice];
        }

        protected override Type GetRowType()
        {
            return typeof(ERPDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ERPDataRow(builder);
        }
    }

    public class ERPDataRow : DataRow
    {
        internal ERPDataRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string AsString(string coluna)
        {
            if (this[coluna] == DBNull.Value)
                return "";

            return Convert.ToString(this[coluna]);
        }

        /// <summary>
        /// Convert.ToInt32 rounds fractional values to the nearest even integer, so 2.5 gives 2 and
        /// 3.7 gives 4; DBNull gives 0.
        /// </summary>
        public int AsInteger(string coluna)
        {
            if (this[coluna] == DBNull.Value)
                return 0;

            return Convert.ToInt32(this[coluna]);
        }

        public override string ToString()
        {
            string coluna = ((ERPDataTable)Table).ColunaToString;

            if (Utils.StringEmpty(coluna))
                return base.ToString();

            return AsString(coluna);
        }
    }
}

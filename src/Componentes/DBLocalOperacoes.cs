/*
 * Helper over a DataBase's SQLite connection. BuscaDados copies a query result into a local
 * ERPDataTable, typing each column from its declared SQLite type; the scalar methods run one query
 * and turn a missing or NULL result into an empty string or zero; inserts go through one
 * parameterized routine that returns the new rowid. Every command is created on db.Conexao, so
 * that connection has to be open before any call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Mono.Data.Sqlite;

namespace Componentes
{
    // Operações no banco local (SQLite) sobre a conexão de um DataBase
    public class DBLocalOperacoes
    {
        private DataBase db;

        public DBLocalOperacoes(DataBase _db)
        {
            db = _db;
        }

        public ERPDataTable BuscaDados(string comandoSQL)
        {
            ERPDataTable dt = new ERPDataTable();
            dt.Tipo = ERPDataTable.TTipo.Local;

            using (SqliteCommand cmd = db.Conexao.CreateCommand())
            {
                cmd.CommandText = comandoSQL;
                SqliteDataReader rdr = cmd.ExecuteReader();
                try
                {
                    for (int i = 0; i < rdr.FieldCount; i++)
                    {
                        // Each column's .NET type comes from its declared type name, e.g.
                        // VARCHAR(60) gives string and BIGINT gives long.
                        dt.Columns.Add(rdr.GetName(i), TipoColuna(rdr.GetDataTypeName(i)));
                    }

                    while (rdr.Read())
                    {
                        DataRow row = dt.NewRow();
                        for (int i = 0; i < rdr.FieldCount; i++)
                        {
                            // NULL stays DBNull; other values are converted to the column type
                            // with the invariant culture, so an integer 55 read into a double
                            // column is stored as 55.0.
                            object valor = rdr.GetValue(i);
                            if (valor != DBNull.Value)
                                valor = Convert.ChangeType(valor, dt.Columns[i].DataType, CultureInfo.InvariantCulture);
                            row[i] = valor;
                        }
                        dt.Rows.Add(row);
                    }
                }
                finally
                {
                    rdr.Close();
                }
            }

            // Marks the loaded rows as unchanged, so the table starts with no pending edits.
            dt.AcceptChanges();
            return dt;
        }

        // Tipo da coluna pela afinidade do tipo declarado no SQLite
        private static Type TipoColuna(string tipoDeclarado)
        {
            // Checks run in order and the first match wins: TIMESTAMP matches TIME and gives
            // DateTime, FLOATING POINT matches INT inside POINT and gives long, and NUMERIC or
            // BLOB fall through to object.
            string t = tipoDeclarado.ToUpperInvariant();

            if (t.Contains("DATE") || t.Contains("TIME"))
                return typeof(DateTime);
            if (t.Contains("INT"))
                return typeof(long);
            if (t.Contains("CHAR") || t.Contains("CLOB") || t.Contains("TEXT"))
                return typeof(string);
            if (t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB"))
                return typeof(double);

            return typeof(object);
        }

        /// <summary>
        /// ExecuteScalar gives the first column of the first row, or null when there is no row; the
        /// callers below map both null and DBNull to their empty value.
        /// </summary>
        private object ExecutaEscalar(string comandoSQL)
        {
            using (SqliteCommand cmd = db.Conexao.CreateCommand())
            {
                cmd.CommandText = comandoSQL;
                return cmd.ExecuteScalar();
            }
        }

        public string ExecutaSQLString(string comandoSQL)
        {
            object valor = ExecutaEscalar(comandoSQL);
            if (valor == null || valor == DBNull.Value)
                return "";

            // Invariant culture writes a value such as 2.5 with a dot whatever the device locale.
            return Convert.ToString(valor, CultureInfo.InvariantCulture);
        }

        public int ExecutaSQLInteger(string comandoSQL)
        {
            object valor = ExecutaEscalar(comandoSQL);
            if (valor == null || valor == DBNull.Value)
                return 0;

            // A long outside the int range makes Convert.ToInt32 throw OverflowException.
            return Convert.ToInt32(valor);
        }

        public double ExecutaSQLDouble(string comandoSQL)
        {
            object valor = ExecutaEscalar(comandoSQL);
            if (valor == null || valor == DBNull.Value)
                return 0;

            // Text results are parsed with the current culture, unlike the invariant output of
            // ExecutaSQLString.
            return Convert.ToDouble(valor);
        }

        public int ExecutaComando(string comandoSQL)
        {
            return db.ExecutaComando(comandoSQL);
        }

        // Insere os valores e retorna o rowid da nova linha
        public long insert(string tabela, string nullColumnHack, ContentValuesProp valores)
        {
            // Reads valores.colunas and valores.valores as parallel lists and runs without a
            // transaction.
            return Insere(tabela, valores.colunas, valores.valores, null);
        }

        public long insert(string tabela, ContentValuesProp valores)
        {
            return insert(tabela, null, valores);
        }

        /// <summary>
        /// Takes every column of colunas in order with the row's value, DBNull included, and
        /// attaches the given transaction to the command.
        /// </summary>
        public long Insert(DataRow row, DataColumnCollection colunas, string tabela, SqliteTransaction transaction)
        {
            List<string> nomes = new List<string>();
            List<object> valores = new List<object>();

            foreach (DataColumn c in colunas)
            {
                nomes.Add(c.ColumnName);
                valores.Add(row[c]);
            }

            return Insere(tabela, nomes, valores, transaction);
        }

        private long Insere(string tabela, List<string> colunas, List<object> valores, SqliteTransaction transaction)
        {
            List<string> parametros = new List<string>();

            using (SqliteCommand cmd = db.Conexao.CreateCommand())
            {
                for (int i = 0; i < colunas.Count; i++)
                {
                    parametros.Add("@p" + i.ToString());
                    cmd.Parameters.AddWithValue("@p" + i.ToString(), valores[i] ?? DBNull.Value);
                }

                cmd.CommandText = "insert into " + tabela + " (" + String.Join(", ", colunas) + ") " +
                    " values (" + String.Join(", ", parametros) + "); select last_insert_rowid()";
                cmd.Transaction = transaction;

                return (long)cmd.ExecuteScalar();
            }
        }
    }
}

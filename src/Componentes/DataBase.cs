/*
 * Opens a SQLite file in the user's documents folder, creating it on first use, and brings its
 * schema up to date before returning from the constructor. The module decides which file and which
 * script set are used. A new file gets the full schema. The stored version is then read from
 * GER_VERSAO and passed to the matching UpgradeDataBase. The connection stays open in Conexao
 * until Desconectar or close, and every query and command goes through it.
 */
using System;
using System.Linq;
using Mono.Data.Sqlite;
using System.IO;

namespace Componentes
{
    public class DataBase
    {

        public Mono.Data.Sqlite.SqliteConnection Conexao;

        public string dbPath;
        public DataBase(string dominio, TModuloApp modulo)
        {
            int oldVersion = 0;

            // Geral always uses one fixed file and the DBAdminScripts schema. Any other module
            // gets a file named after dominio and uses DBAutoScripts.
            string nomeDB = "bdConcessionaria" + dominio + ".db3";
            if (modulo == TModuloApp.Geral)
                nomeDB = "bdConcessionariamoviadmin.db3";

            if (modulo == TModuloApp.Geral)
                oldVersion = DBAdminScripts.DBVersion;
            else
                oldVersion = DBAutoScripts.DBVersion;

            dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), nomeDB);

            if (!System.IO.File.Exists(dbPath))
            {
                SqliteConnection.CreateFile(dbPath);

                Conectar();

                if (modulo == TModuloApp.Geral)
                    DBAdminScripts.CreateDataBase(this);
                else
                    DBAutoScripts.CreateDataBase(this);
            }
            else
                Conectar();

            // Reads only the first row. The upgrade keeps GER_VERSAO at one row, and a new file
            // gets its row from CreateDataBase.
            string sqlSelect = "select VERSAO from GER_VERSAO ";
            SqliteDataReader reader = AbrirDataReader(sqlSelect);
            reader.Read();
            oldVersion = Convert.ToInt32(reader["VERSAO"]);
            reader.Close();

            if (modulo == TModuloApp.Geral)
                DBAdminScripts.UpgradeDataBase(oldVersion, this);
            else
                DBAutoScripts.UpgradeDataBase(oldVersion, this);

        }

        private void Conectar()
        {
            Conexao = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + dbPath);
            Conexao.Open();
        }


        // força os desconectar 
        public void Desconectar()
        {
            Conexao.Close();
        }

        public void close()
        {
            Desconectar();
        }

        // abre um data Reader
        public SqliteDataReader AbrirDataReader(string comandoSQL)
        {
            // The caller owns the returned reader and must close it, as the constructor does.
            using (SqliteCommand cmd = Conexao.CreateCommand())
            {
                cmd.CommandText = comandoSQL;

                return cmd.ExecuteReader();
            }
        }

        // executa um comando
        public int ExecutaComando(string comandoSQL)
        {
            return execSQL(comandoSQL);
        }
        public int execSQL(string comandoSQL)
        {
            return execSQL(comandoSQL, null);
        }

        /// <summary>
        /// Returns the count from ExecuteNonQuery. A transaction is attached only when one is
        /// passed; otherwise the statement runs on its own.
        /// </summary>
        public int execSQL(string comandoSQL, SqliteTransaction transaction)
        {
            using (SqliteCommand cmd = Conexao.CreateCommand())
            {
                cmd.CommandText = comandoSQL;
                if (transaction != null)
                    cmd.Transaction = transaction;
                return cmd.ExecuteNonQuery();
            }
        }



    }

}

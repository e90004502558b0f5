// Stand-in do Mono.Data.Sqlite: os nomes do provedor do Mono, repassando ao Microsoft.Data.Sqlite.
// Só o que DataBase e DBLocalOperacoes chamam.
using System;
using System.IO;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// Not IDisposable here, unlike Mono's class, which derives from DbConnection, so it cannot be
    /// placed in a using block.
    /// </summary>
    public class SqliteConnection
    {
        readonly Ms.SqliteConnection conexao;

        public SqliteConnection(string connectionString)
        {
            conexao = new Ms.SqliteConnection(connectionString);
        }

        // Cria o arquivo vazio do banco.
        public static void CreateFile(string databaseFileName)
        {
            File.Create(databaseFileName).Dispose();
        }

        public void Open()
        {
            conexao.Open();
        }

        public void Close()
        {
            conexao.Close();
        }

        public SqliteCommand CreateCommand()
        {
            return new SqliteCommand(conexao.CreateCommand());
        }

        public SqliteTransaction BeginTransaction()
        {
            return new SqliteTransaction(conexao.BeginTransaction());
        }
    }

    public class SqliteTransaction : IDisposable
    {
        internal readonly Ms.SqliteTransaction Interna;

        internal SqliteTransaction(Ms.SqliteTransaction transacao)
        {
            Interna = transacao;
        }

        public void Commit()
        {
            Interna.Commit();
        }

        public void Dispose()
        {
            Interna.Dispose();
        }
    }

    public class SqliteCommand : IDisposable
    {
        readonly Ms.SqliteCommand comando;
        SqliteDataReader leitor;
        SqliteTransaction transacao;

        internal SqliteCommand(Ms.SqliteCommand comando)
        {
            this.comando = comando;
        }

        public string CommandText
        {
            get { return comando.CommandText; }
            set { comando.CommandText = value; }
        }

        public SqliteTransaction Transaction
        {
            get { return transacao; }
            set { transacao = value; comando.Transaction = value == null ? null : value.Interna; }
        }

        /// <summary>
        /// Gives the parameter collection of Microsoft.Data.Sqlite, not Mono's own
        /// SqliteParameterCollection type.
        /// </summary>
        public Ms.SqliteParameterCollection Parameters
        {
            get { return comando.Parameters; }
        }

        public int ExecuteNonQuery()
        {
            return comando.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return comando.ExecuteScalar();
        }

        public SqliteDataReader ExecuteReader()
        {
            leitor = new SqliteDataReader(comando.ExecuteReader(), comando);
            return leitor;
        }

        // Como no Mono, o leitor aberto continua válido depois do Dispose do comando: ele fecha o comando ao ser fechado.
        public void Dispose()
        {
            if (leitor == null)
                comando.Dispose();
        }
    }

    /// <summary>
    /// Not IDisposable, unlike Mono's reader, which derives from DbDataReader; Close here also
    /// disposes the command.
    /// </summary>
    public class SqliteDataReader
    {
        readonly Ms.SqliteDataReader leitor;
        readonly Ms.SqliteCommand comando;

        internal SqliteDataReader(Ms.SqliteDataReader leitor, Ms.SqliteCommand comando)
        {
            this.leitor = leitor;
            this.comando = comando;
        }

        public object this[string name]
        {
            get { return leitor[name]; }
        }

        public int FieldCount
        {
            get { return leitor.FieldCount; }
        }

        public bool Read()
        {
            return leitor.Read();
        }

        public string GetName(int i)
        {
            return leitor.GetName(i);
        }

        public string GetDataTypeName(int i)
        {
            return leitor.GetDataTypeName(i);
        }

        public object GetValue(int i)
        {
            return leitor.GetValue(i);
        }

        public void Close()
        {
            leitor.Dispose();
            comando.Dispose();
        }
    }
}

/*
 * Produces the SQL text of the local module's tables and runs it in a fixed order against a
 * DataBase through execSQL. Each getCreate method only returns a create-if-not-exists statement.
 * CreateDataBase first creates GER_VERSAO and writes DBVersion into it, then creates the tables,
 * three of them from DBAdminScripts scripts. UpgradeDataBase compares a stored version with
 * DBVersion and, when they differ, only replaces the version row, creating or altering no table.
 * No statement declares a primary key or constraint, so the tables accept duplicate rows.
 */
namespace Componentes
{
    // Banco local do módulo ClienteFinal
    static class DBAutoScripts
    {

        /// <summary>
        /// Version that CreateDataBase and UpgradeDataBase write into GER_VERSAO, and the value
        /// UpgradeDataBase compares the stored version with. As a public mutable static, any caller
        /// that changes it alters what both methods write.
        /// </summary>
        public static int DBVersion = 1;

        public static string getCreateFAT_CLIENTE()
        {
            // Because of "if not exists", running this on a database that already has FAT_CLIENTE
            // leaves the old table and its columns as they are, so a column added here reaches
            // only newly created databases. ID and ID_ARQUIVO_FOTO are declared real rather than
            // integer.
            string sql = "create table if not exists FAT_CLIENTE (ID real, " +
                                                                  "NOME varchar(100), " +
                                                                  "TEL_CELULAR varchar(20), " +
                                                                  "CPF_CNPJ varchar(20), " +
                                                                  "DTA_NASCIMENTO datetime, " +
                                                                  "E_MAIL varchar(100), " +
                                                                  "ID_EMPRESA_PREFERENCIA integer, " +
                                                                  "ID_CATEGORIA integer, " +
                                                                  "DTA_VENCIMENTO_HABILITACAO datetime, " +
                                                                  "ID_ARQUIVO_FOTO real, " +
                                                                  "DTA_ULTIMA_ATUALIZACAO datetime); ";

            return sql;
        }

        public static string getCreateGER_DEPARTAMENTO()
        {
            // Each department row carries three schedule ids, for weekdays, Saturday and Sunday,
            // kept as plain integers with no link enforced by the schema.
            string sql = "create table if not exists GER_DEPARTAMENTO (ID_DEPARTAMENTO integer, " +
                                                                       "ID_EMPRESA integer, " +
                                                                       "DESCRICAO text, " +
                                                                       "TIPO integer, " +
                                                                       "ID_HORARIO_SEMANA integer, " +
                                                                       "ID_HORARIO_SABADO integer, " +
                                                                       "ID_HORARIO_DOMINGO integer); ";

            return sql;
        }

        public static string getCreateGER_HORARIO()
        {
            string sql = "create table if not exists GER_HORARIO (ID integer, " +
                                                                  "DESCRICAO varchar(100), " +
                                                                  "HORA1_INI datetime, " +
                                                                  "HORA1_FIM datetime, " +
                                                                  "HORA2_INI datetime, " +
                                                                  "HORA2_FIM datetime); ";

            return sql;
        }

        public static string getCreateFAT_CATEGORIA_CLIENTE()
        {
            string sql = "create table if not exists FAT_CATEGORIA_CLIENTE (ID integer, DES_CATEGORIA varchar(100)); ";

            return sql;
        }

        public static string getCreateCHAT_CAPA()
        {
            string sql = "create table if not exists CHAT_CAPA (ID real, " +
                                                                "DTA_ULT_MENSAGEM datetime, " +
                                                                "ANDAMENTO integer, " +
                                                                "QTD_PENDENTE integer, " +
                                                                "ASSUNTO varchar(100), " +
                                                                "NOME_USUARIO varchar(100), " +
                                                                "ULTIMA_MENSAGEM varchar(1000), " +
                                                                "ID_DEPARTAMENTO integer, " +
                                                                "ORDEM integer, " +
                                                                "ID_ARQUIVO_FOTO real, " +
                                                                "ID_ATENDIMENTO real); ";

            return sql;
        }

        public static string getCreateCHAT_ITEM()
        {
            // CHAT_ITEM has no id column of its own; its rows are told apart only by ID_CHAT and
            // their other values.
            string sql = "create table if not exists CHAT_ITEM (ID_CHAT real, " +
                                                                "MENSAGEM text, " +
                                                                "DTA_MENSAGEM datetime, " +
                                                                "ID_USUARIO real, " +
                                                                "TIPO integer, " +
                                                                "ID_ARQUIVO real, " +
                                                                "PENDENTE integer); ";

            return sql;
        }

        public static string getCreateGER_HISTORICO()
        {
            // A single column with no key, so the same NOME can be stored more than once.
            string sql = "create table if not exists GER_HISTORICO (NOME varchar(200)); ";

            return sql;
        }

        public static string getCreateFAT_LISTA_CLIENTE()
        {
            string sql = "create table if not exists FAT_LISTA_CLIENTE (CLIENTE integer); ";

            return sql;
        }

        public static string getCreateGER_NOTIFICACAO()
        {
            string sql = "create table if not exists GER_NOTIFICACAO (ID real, " +
                                                                      "TITULO varchar(100), " +
                                                                      "MENSAGEM text, " +
                                                                      "DTA_HORA_RECEBIMENTO datetime, " +
                                                                      "PENDENTE integer, " +
                                                                      "KM integer, " +
                                                                      "CHASSI varchar(30), " +
                                                                      "ORIGEM_NOTIFICACAO integer, " +
                                                                      "ID_EMPRESA integer); ";

            return sql;
        }



        /// <summary>
        /// Runs each statement in its own execSQL call, in the order below. The version insert has
        /// no guard, so calling this twice on the same database leaves two GER_VERSAO rows, while
        /// every create statement is skipped the second time.
        /// </summary>
        public static void CreateDataBase(DataBase db)
        {


            string sql = "create table if not exists GER_VERSAO (VERSAO integer);";
            db.execSQL(sql);

            // The version number is concatenated into the SQL text; with DBVersion = 1 the
            // statement becomes insert into GER_VERSAO (VERSAO) values (1);.
            sql = "insert into GER_VERSAO (VERSAO) values (" + DBAutoScripts.DBVersion.ToString() + ");";
            db.execSQL(sql);


            // DBAdminScripts supplies GER_EMPRESA, ITEM_ESTOQUE and GER_DEFAULT, and their
            // statements run in this same sequence between the module's own tables.
            sql = DBAdminScripts.getCreateGER_EMPRESA();
            db.execSQL(sql);

            sql = getCreateFAT_CLIENTE();
            db.execSQL(sql);

            sql = DBAdminScripts.getCreateITEM_ESTOQUE();
            db.execSQL(sql);

            sql = getCreateGER_DEPARTAMENTO();
            db.execSQL(sql);

            sql = getCreateGER_HORARIO();
            db.execSQL(sql);

            sql = getCreateFAT_CATEGORIA_CLIENTE();
            db.execSQL(sql);

            sql = getCreateCHAT_CAPA();
            db.execSQL(sql);

            sql = getCreateCHAT_ITEM();
            db.execSQL(sql);

            sql = DBAdminScripts.getCreateGER_DEFAULT();
            db.execSQL(sql);

            sql = getCreateGER_HISTORICO();
            db.execSQL(sql);

            sql = getCreateFAT_LISTA_CLIENTE();
            db.execSQL(sql);

            sql = getCreateGER_NOTIFICACAO();
            db.execSQL(sql);
        }


        /// <summary>
        /// Does nothing when oldVersion already equals DBVersion. For any other value, higher or
        /// lower, it rewrites the version row and runs no create or alter statement. Example:
        /// oldVersion 0 with DBVersion 1 deletes the stored rows and inserts 1, leaving exactly one
        /// row.
        /// </summary>
        public static void UpgradeDataBase(int oldVersion, DataBase db)
        {
            if (oldVersion == DBAutoScripts.DBVersion)
                return;

            // update na versão
            string sqlUpd = "delete from GER_VERSAO";
            // Deleting every row before the insert leaves a single version row even if
            // CreateDataBase had inserted more than one.
            db.execSQL(sqlUpd);

            sqlUpd = "insert into GER_VERSAO (VERSAO) values (" + DBAutoScripts.DBVersion.ToString() + ");";
            db.execSQL(sqlUpd);
        }



    }


}

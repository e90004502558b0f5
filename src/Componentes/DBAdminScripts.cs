/*
 * Holds the SQLite schema of the local database that DataBase uses for the Geral module, plus the
 * steps that bring an older copy up to the current version. Each getCreate method returns one
 * create-if-not-exists statement. CreateDataBase stores the version number and then runs all of
 * them on a new file. UpgradeDataBase runs the cumulative changes made since a stored version and
 * then rewrites that number. Both expect an open DataBase and send each statement separately
 * through its execSQL.
 */
using System.Linq;


namespace Componentes
{
    static class DBAdminScripts
    {

        /// <summary>
        /// Current schema version. Raising it requires a new if (oldVersion &lt;= previous value)
        /// block in UpgradeDataBase, and also the new column or table in the create scripts,
        /// because fresh databases skip every upgrade block.
        /// </summary>
        public static int DBVersion = 16;

        /// <summary>
        /// ID_EMPRESA_GRUPO is also added by the version 5 upgrade step. A new file already has it,
        /// and its stored version makes the upgrade return before that step.
        /// </summary>
        public static string getCreateGER_EMPRESA()
        {
            string sql = "create table if not exists GER_EMPRESA (EMPRESA_DMS integer, " +
                                                                  "REVENDA_DMS integer, " +
                                                                  "NOME varchar(100), " +
                                                                  "ENDERECO varchar(100), " +
                                                                  "NOME_CIDADE varchar(60), " +
                                                                  "CEP varchar(20), " +
                                                                  "TEL_RESIDENCIAL varchar(20)," +
                                                                  "DISPONIVEL_AGENDAMENTOS integer," +
                                                                  "ID_ARQUIVO real," +
                                                                  "LISTA_EMPRESAS_FILTRO varchar(200)," +
                                                                  "ID_EMPRESA_GRUPO integer," +
                                                                  "VERSAO_FOTO integer); "; 

            return sql;
        }


        /// <summary>
        /// DTA_CONFIGURACAO has no declared type, which SQLite accepts. The column then keeps each
        /// value with the type it was given.
        /// </summary>
        public static string getCreateGER_DEFAULT()
        {
            string sql = "create table if not exists GER_DEFAULT (NOME_TELA varchar(100), DTA_CONFIGURACAO,CONFIGURACAO text); ";

            return sql;
        }


        /// <summary>
        /// The 21 columns line up one to one with the column aliases selected by
        /// AplicacaoUtils.MontaComandoLeads, including the computed NOME_CLIENTE, DTA_ULT_MENSAGEM,
        /// NOME_TOMADOR, NOME_EMPRESA and NOME_DEPTO.
        /// </summary>
        public static string getCreateLEAD_CAPA()
        {
            string sql = "create table if not exists LEAD_CAPA (ID real," +
                                                                "NOME_CLIENTE varchar(100)," +
                                                                "DTA_INICIO datetime," +
                                                                "DTA_ULT_MENSAGEM datetime," +
                                                                "MENSAGEM_PENDENTE integer, " +
                                                                "ID_CLIENTE real," +
                                                                "ID_EMPRESA integer, ORDEM integer," +
                                                                "ID_USUARIO_TOMADOR real," +
                                                                "NOME_TOMADOR varchar(100)," +
                                                                "ASSUNTO varchar(100)," +
                                                                "ULTIMA_MENSAGEM varchar(1000)," +
                                                                "EMPRESA_DMS integer, " +
                                                                "REVENDA_DMS integer, " +
                                                                "NOME_EMPRESA varchar(60)," +
                                                                "ID_ARQUIVO_FOTO real," +
                                                                "DES_CATEGORIA varchar(100)," +
                                                                "ID_ATENDIMENTO real," +
                                                                "ANDAMENTO integer," +
                                                                "ENCERRAMENTO_SOLICITADO integer," +
                                                                "NOME_DEPTO varchar(100)); ";


            return sql;
        }

        /// <summary>
        /// TIPO and ID_ARQUIVO are added to older files by the version 1 step, and DTA_LEITURA by
        /// the version 8 step.
        /// </summary>
        public static string getCreateLEAD_ITEM()
        {
            string sql = "create table if not exists LEAD_ITEM (ID real," +
                                                                "ID_CHAT real," +
                                                                "MENSAGEM text," +
                                                                "DTA_MENSAGEM datetime, " +
                                                                "ID_USUARIO real," +
                                                                "DTA_RECEBIMENTO datetime," +
                                                                "DTA_LEITURA datetime," +
                                                                "TIPO integer, " +
                                                                "ID_ARQUIVO real, " +
                                                                "PENDENTE integer); ";
            return sql;
        }

        public static string getCreateGER_DEPARTAMENTO()
        {
            string sql = "create table if not exists GER_DEPARTAMENTO (ID integer, TIPO integer, ID_EMPRESA_GRUPO integer,DESCRICAO text); ";

            return sql;
        }

        /// <summary>
        /// Created on older files by the version 11 upgrade step.
        /// </summary>
        public static string getCreateGER_MENSAGEM()
        {
            string sql = "create table if not exists GER_MENSAGEM (ID real," +
                                                                    "ID_USUARIO_ORIGEM real," +
                                                                    "NOME_ORIGEM text," +
                                                                    "ID_USUARIO_DESTINO real," +
                                                                    "NOME_DESTINO text," +
                                                                    "MENSAGEM text," +
                                                                    "DTA_HORA datetime, " +
                                                                    "STATUS varchar(1), " +
                                                                    "ASSUNTO text, " +
                                                                    "ID_ARQUIVO real, " +
                                                                    "ID_ATENDIMENTO real); ";

            return sql;
        }




        /// <summary>
        /// SILENCIAR_FORA_EXPEDIENTE is added to older files by the version 4 upgrade step.
        /// </summary>
        public static string getCreateGER_USUARIO()
        {
            string sql = "create table if not exists GER_USUARIO (ID real, " +
                                                                  "NOME varchar(100), " +
                                                                  "SILENCIAR_FORA_EXPEDIENTE integer," +
                                                                  "ID_ARQUIVO_FOTO real); ";

            return sql;
        }

        /// <summary>
        /// Created on older files by the version 2 upgrade step.
        /// </summary>
        public static string getCreateITEM_ESTOQUE()
        {
            string sql = "create table if not exists ITEM_ESTOQUE (ID real, " +
                                                                   "ITEM_COD_PUB varchar(100), " +
                                                                   "DESCRICAO varchar(100), " +
                                                                   "DESCRICAO_GRUPO varchar(100), " +
                                                                   "PRECO real, " +
                                                                   "ID_EMPRESA_GRUPO integer, " +
                                                                   "QTD_MINIMA real); ";

            return sql;
        }

        /// <summary>
        /// Unlike the other tables, the two OFI tables declare ID integer primary key. In SQLite
        /// this makes ID an alias of the rowid, so it is unique and filled in automatically when
        /// inserted as null.
        /// </summary>
        public static string getCreateOFI_SOLICITACAO()
        {
            string sql = "create table if not exists OFI_SOLICITACAO (ID integer primary key, " +
                                                                    "EMPRESA integer, " +
                                                                    "REVENDA integer, " +
                                                                    "CONTATO integer, " +
                                                                    "NRO_SOLICITACAO integer, " +
                                                                    "DES_SOLICITACAO text, " +
                                                                    "SITUACAO integer, " +
                                                                    "ID_OPCAO integer, " +
                                                                    "TIPO_SERVICO_OS varchar(1), " +
                                                                    "TIPO_SERVICO varchar(6)); ";

            return sql;
        }

        public static string getCreateOFI_SOLICITACAO_ITEM()
        {
            string sql = "create table if not exists OFI_SOLICITACAO_ITEM (ID integer primary key, " +
                                                                            "ID_SOLICITACAO integer, " +
                                                                            "TIPO varchar(1), " +
                                                                            "CODIGO text, " +
                                                                            "CODIGO_PUBLICO text, " +
                                                                            "DESCRICAO text, " +
                                                                            "KIT integer, " +
                                                                            "NRO_LANCAMENTO integer, " +
                                                                            "SITUACAO integer, " +
                                                                            "QUANTIDADE real, " +
                                                                            "VAL_TOTAL real, " +
                                                                            "VAL_UNITARIO real, " +
                                                                            "VAL_DESCONTO real); ";

            return sql;
        }



        /// <summary>
        /// The version row is written before the tables. When DataBase then reads GER_VERSAO, it
        /// finds DBVersion, and UpgradeDataBase returns without running any alter table. Those
        /// statements would otherwise fail on columns these scripts already create.
        /// </summary>
        public static void CreateDataBase(DataBase db)
        {


            string sql = "create table if not exists GER_VERSAO (VERSAO integer);";
            db.execSQL(sql);

            sql = "insert into GER_VERSAO (VERSAO) values (" + DBAdminScripts.DBVersion.ToString() + ");";
            db.execSQL(sql);


            sql = getCreateGER_EMPRESA();
            db.execSQL(sql);


            sql = getCreateGER_USUARIO();
            db.execSQL(sql);

            sql = getCreateLEAD_CAPA();
            db.execSQL(sql);

            sql = getCreateLEAD_ITEM();
            db.execSQL(sql);

            sql = getCreateITEM_ESTOQUE();
            db.execSQL(sql);

            sql = getCreateGER_DEPARTAMENTO();
            db.execSQL(sql);

            sql = getCreateGER_DEFAULT();
            db.execSQL(sql);

            sql = getCreateGER_MENSAGEM();
            db.execSQL(sql);

            sql = getCreateOFI_SOLICITACAO();
            db.execSQL(sql);

            sql = getCreateOFI_SOLICITACAO_ITEM();
            db.execSQL(sql);
        }


        /// <summary>
        /// Blocks are cumulative and run in ascending order, each applying when oldVersion is at or
        /// below its number. A file at version 13 runs the steps for 13, 14 and 15, gaining both
        /// OFI tables, LEAD_CAPA.DTA_INICIO and LEAD_CAPA.ENCERRAMENTO_SOLICITADO. A version above
        /// DBVersion runs no block, but its stored number is still reset to DBVersion.
        /// </summary>
        public static void UpgradeDataBase(int oldVersion, DataBase db)
        {
            // Equal versions leave the database untouched, including its version row.
            if (oldVersion == DBAdminScripts.DBVersion)
                return;

            if (oldVersion <= 1)
            {
                // At version 1 or below, LEAD_ITEM gains its type and attachment columns, and
                // existing messages are set to TIPO 0 so none are left null.
                db.execSQL("alter table LEAD_ITEM add TIPO integer;");
                db.execSQL("alter table LEAD_ITEM add ID_ARQUIVO real;");

                db.execSQL("update LEAD_ITEM set TIPO = 0");
            }


            // Steps that create a table use create if not exists and pass when the table is
            // already there. Alter table add column fails in SQLite when the column exists, so
            // those steps depend on the stored version matching the real schema.
            if (oldVersion <= 2)
            {
                string sql = getCreateITEM_ESTOQUE();
                db.execSQL(sql);
            }


            if (oldVersion <= 3)
            {
                db.execSQL("alter table LEAD_CAPA add ANDAMENTO integer;");
            }


            if (oldVersion <= 4)
            {
                db.execSQL("alter table GER_USUARIO add SILENCIAR_FORA_EXPEDIENTE integer;");
            }


            if (oldVersion <= 5)
            {
                db.execSQL("alter table GER_EMPRESA add ID_EMPRESA_GRUPO integer;");
            }

            if (oldVersion <= 6)
            {
                string sql = getCreateGER_DEPARTAMENTO();
                db.execSQL(sql);
            }


            if (oldVersion <= 7)
            {
                string sql = getCreateGER_DEFAULT();
                db.execSQL(sql);
            }



            if (oldVersion <= 8)
            {
                db.execSQL("alter table LEAD_ITEM add DTA_LEITURA datetime;");
            }

            if (oldVersion <= 9)
            {
                db.execSQL("alter table LEAD_CAPA add DES_CATEGORIA varchar(100);");
            }


            if (oldVersion <= 10)
            {
                db.execSQL("alter table LEAD_CAPA add ID_EMPRESA integer;");
            }


            if (oldVersion <= 11)
            {
                string sql = getCreateGER_MENSAGEM();
                db.execSQL(sql);
            }


            if (oldVersion <= 12)
            {
                db.execSQL("alter table LEAD_CAPA add ID_ATENDIMENTO real;");
            }

            if (oldVersion <= 13)
            {
                string sql = getCreateOFI_SOLICITACAO();
                db.execSQL(sql);

                sql = getCreateOFI_SOLICITACAO_ITEM();
                db.execSQL(sql);
            }

            if (oldVersion <= 14)
            {
                db.execSQL("alter table LEAD_CAPA add DTA_INICIO datetime;");
            }


            if (oldVersion <= 15)
            {
                db.execSQL("alter table LEAD_CAPA add ENCERRAMENTO_SOLICITADO integer;");
            }

            // update na versão
            string sqlUpd = "delete from GER_VERSAO";
            // Deleting every row before the insert keeps GER_VERSAO at a single row, the row
            // DataBase reads on the next start.
            db.execSQL(sqlUpd);

            sqlUpd = "insert into GER_VERSAO (VERSAO) values (" + DBAdminScripts.DBVersion.ToString() + ");";
            db.execSQL(sqlUpd);



        }



    }


}

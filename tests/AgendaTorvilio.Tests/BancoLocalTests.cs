/*
 * Tests of the local SQLite schema through DataBase and DBLocalOperacoes, each starting from the
 * fresh HOME and app that Ambiente.NovoApp sets up.
 */
using System;
using System.IO;
using Componentes;
using Xunit;

public class BancoLocalTests
{
    [Fact]
    public void GeralCriaEAtualizaDeVersaoAntiga()
    {
        Aplicacao app = Ambiente.NovoApp(TModuloApp.Geral);
        DataBase db = new DataBase(app.configApp.DominioLogin, TModuloApp.Geral);
        Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", "bdConcessionariamoviadmin.db3")));
        // banco da versão 15: sem a coluna que a 16 acrescenta
        db.execSQL("alter table LEAD_CAPA drop column ENCERRAMENTO_SOLICITADO");
        db.execSQL("update GER_VERSAO set VERSAO = 15");
        db.close();

        // Reopening is expected to raise version 15 to 16 and bring the dropped column back.
        db = new DataBase(app.configApp.DominioLogin, TModuloApp.Geral);
        DBLocalOperacoes dbo = new DBLocalOperacoes(db);
        Assert.Equal(16, dbo.ExecutaSQLInteger("select VERSAO from GER_VERSAO"));
        Assert.Contains("ENCERRAMENTO_SOLICITADO", dbo.ExecutaSQLString("select sql from sqlite_master where name = 'LEAD_CAPA'"));
        db.close();
    }

    [Fact]
    public void ClienteFinalCriaTabelasQueAplicacaoUsa()
    {
        Aplicacao app = Ambiente.NovoApp(TModuloApp.ClienteFinal);
        app.Configuracoes.IdUsuario = 9;

        // Expected return values are 1 and then 2 for two messages on an empty table.
        Assert.Equal(1, app.GravaChatMensagemLocal("olá", 7, 0, 0));
        Assert.Equal(2, app.GravaChatMensagemLocal("foto", 7, 1, 55));
        // The same text gives false on the first call and true on the second, so the first call
        // has to record it.
        Assert.False(app.ContemHistorico("Banda d'Ouro"));
        Assert.True(app.ContemHistorico("Banda d'Ouro"));
        Assert.False(app.PossuiCPFCadastrado());

        DBLocalOperacoes dbo = new DBLocalOperacoes(new DataBase(app.configApp.DominioLogin, TModuloApp.ClienteFinal));
        ERPDataTable dt = dbo.BuscaDados("select * from CHAT_ITEM order by TIPO");
        Assert.Equal(ERPDataTable.TTipo.Local, dt.Tipo);
        Assert.Equal(2, dt.Count());
        // Types follow TipoColuna: the date column is DateTime, file id 55 comes back as 55.0, and
        // the file id 0 given to the first message by TIPO reads back as NULL.
        Assert.Equal(typeof(DateTime), dt.Columns["DTA_MENSAGEM"].DataType);
        Assert.Equal(55.0, dt.get(1)["ID_ARQUIVO"]);
        Assert.Equal(DBNull.Value, dt.get(0)["ID_ARQUIVO"]);
        Assert.Equal(1, dbo.ExecutaSQLInteger("select VERSAO from GER_VERSAO"));
    }
}

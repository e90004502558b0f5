/*
 * Integration tests that start a test back-end server through ComServidor, one per test since
 * xUnit builds a new instance for each, then log in with EfetuaLogin and check both the local
 * SQLite cache through DBLocalOperacoes and the server's own database through Sql. Entra gives
 * each test a fresh HOME and app, so local data never carries over from one test to another.
 */
using System;
using System.IO;
using Componentes;
using Xunit;

// Cache local renovado no login, chat e leads, contra o back-end stand-in
public class CacheChatTests : ComServidor
{
    Aplicacao app;

    /// <summary>
    /// Hashes "1234" with CriptografaSenha, as the login page does, fails the test if login fails,
    /// and opens the local database of the chosen module.
    /// </summary>
    DBLocalOperacoes Entra(TModuloApp modulo, string login)
    {
        app = Ambiente.NovoApp(modulo);
        Assert.True(app.EfetuaLogin(login, app.ut.CriptografaSenha("1234")));
        return new DBLocalOperacoes(new DataBase(app.configApp.DominioLogin, app.Modulo));
    }

    /// <summary>
    /// Returns the scalar as text so assertions compare strings; no row and NULL both come back as
    /// an empty string.
    /// </summary>
    new string Sql(string comando) => Convert.ToString(base.Sql(comando));

    [Fact]
    public void LoginGeralRenovaCacheELeadsPedemPermissao()
    {
        DBLocalOperacoes dbo = Entra(TModuloApp.Geral, "admin");
        // Login is expected to refill the local company, user, stock item and department tables
        // with the server's rows.
        Assert.Equal("Torvilio Matriz|Torvilio Porto Alegre", dbo.ExecutaSQLString("select group_concat(NOME, '|') from GER_EMPRESA"));
        Assert.Equal("Administrador", dbo.ExecutaSQLString("select NOME from GER_USUARIO"));
        Assert.Equal("Cabo P10 5m|Palheta média", dbo.ExecutaSQLString("select group_concat(DESCRICAO, '|') from ITEM_ESTOQUE"));
        Assert.Equal("Agenda|Contratos", dbo.ExecutaSQLString("select group_concat(DESCRICAO, '|') from GER_DEPARTAMENTO"));

        // Without the seeded permissions of LeadsDoVendedor, AtualizaLeadsCapa must fail and no
        // request mentioning CHAT_CAPA may be logged on the server.
        Assert.False(app.AtualizaLeadsCapa());
        Assert.Equal("", Sql("select JSON from REQUISICAO where JSON like '%CHAT_CAPA%'"));
        // com a permissão: LeadsDoVendedor
    }

    [Fact]
    public void LoginClienteFinalRenovaCacheChatENotificacoes()
    {
        DBLocalOperacoes dbo = Entra(TModuloApp.ClienteFinal, "maria");
        Assert.Equal("Torvilio Matriz|Torvilio Porto Alegre", dbo.ExecutaSQLString("select group_concat(NOME, '|') from GER_EMPRESA"));
        Assert.Equal("Maria Cliente", dbo.ExecutaSQLString("select NOME from FAT_CLIENTE"));
        Assert.Equal("Agenda|Contratos", dbo.ExecutaSQLString("select group_concat(DESCRICAO, '|') from GER_DEPARTAMENTO"));
        Assert.Equal("Semana|Sábado|Domingo", dbo.ExecutaSQLString("select group_concat(DESCRICAO, '|') from GER_HORARIO"));
        Assert.Equal("Cliente|Contratante", dbo.ExecutaSQLString("select group_concat(DES_CATEGORIA, '|') from FAT_CATEGORIA_CLIENTE"));

        // For the client module the chat header refresh must succeed and store one row: id 2, with
        // zero pending and order 1.
        Assert.True(app.AtualizaChatCapa());
        Assert.Equal("2|Contrato de formatura|Administrador|0|1", dbo.ExecutaSQLString("select cast(ID as integer) || '|' || ASSUNTO || '|' || NOME_USUARIO || '|' || QTD_PENDENTE || '|' || ORDEM from CHAT_CAPA"));

        // Pending notifications are expected to land locally with PENDENTE 1 and the origin and
        // company ids from the server.
        Assert.True(app.BuscaNotificacoesPendentes());
        Assert.Equal("1|Contrato|Seu contrato de formatura foi confirmado.|1|1|2", dbo.ExecutaSQLString(
            "select group_concat(cast(ID as integer) || '|' || TITULO || '|' || MENSAGEM || '|' || PENDENTE || '|' || ORIGEM_NOTIFICACAO || '|' || ID_EMPRESA) from GER_NOTIFICACAO"));
    }

    [Fact]
    public void LeadsDoVendedor()
    {
        // Seeds two GER_FUNCAO_USUARIO rows on the server before logging in; with them
        // AtualizaLeadsCapa succeeds below, unlike in LoginGeralRenovaCacheELeadsPedemPermissao.
        Sql("insert into GER_FUNCAO_USUARIO values (1, 1, 1), (1, 2, 0)");
        DBLocalOperacoes dbo = Entra(TModuloApp.Geral, "admin");
        // A locally saved draft is stored as pending for the logged-in user 1.
        app.GravaLeadMensagemLocal(2, "rascunho", 0, 0);
        Assert.Equal("rascunho|1|1", dbo.ExecutaSQLString("select MENSAGEM || '|' || PENDENTE || '|' || cast(ID_USUARIO as integer) from LEAD_ITEM where ID_CHAT = 2"));

        ERPDataTable capa = new ERPDataTable(TModuloApp.Geral);
        // Sending runs the given follow-up query into capa, which must show the new last message
        // by user 1; the local draft table must then be empty and the server request must carry
        // OrigemMobile false.
        Assert.True(app.LeadMensagem(2, "Fechado!", false, new[] { "select ULTIMA_MENSAGEM, ID_USUARIO_ULTIMA_MENSAGEM from CHAT_CAPA where ID = 2" }, new[] { capa }, 0, 0, false, 0, 0));
        Assert.Equal("Fechado!", capa.get(0).AsString("ULTIMA_MENSAGEM"));
        Assert.Equal(1, capa.get(0).AsInteger("ID_USUARIO_ULTIMA_MENSAGEM"));
        Assert.Equal(0, dbo.ExecutaSQLInteger("select count(*) from LEAD_ITEM"));
        Assert.Contains("\"OrigemMobile\":false", Sql("select JSON from REQUISICAO where ENDPOINT like '%chatmensagem%'"));

        // After the refresh, creating chat 3 must add it to the local lead list next to chat 2.
        Assert.True(app.AtualizaLeadsCapa());
        Assert.Equal("2|Maria Cliente|Contratos|1", dbo.ExecutaSQLString("select cast(ID as integer) || '|' || NOME_CLIENTE || '|' || NOME_DEPTO || '|' || ORDEM from LEAD_CAPA"));
        TChatNovoResultado novo = app.ChatNovo(1, 1, "Show de aniversário", 0, 0, 4);
        Assert.Equal(3, novo.IdChat);
        Assert.Equal("2,3", dbo.ExecutaSQLString("select group_concat(cast(ID as integer)) from LEAD_CAPA"));

        // With true the built command yields a single number, 1 here.
        Assert.Equal(1, dbo.ExecutaSQLInteger(app.MontaComandoLeads(true, dbo)));
        // Saving a checked box with CommandParameter "2" for the leads page narrows the next
        // command to company 2; the test turns its select into an id list and drops the ordering
        // to see that only lead 2 remains.
        app.GravaConfiguracoes("actLeadsPrincipal", new System.Collections.Generic.List<object> { new Plugin.InputKit.Shared.Controls.CheckBox { CommandParameter = "2", IsChecked = true } });
        string cmd = app.MontaComandoLeads(false, dbo);
        Assert.Contains("ID_EMPRESA in (2)", cmd);
        Assert.Equal("2", dbo.ExecutaSQLString(cmd.Replace("select *", "select group_concat(cast(ID as integer))").Replace("order by EMPRESA_DMS, REVENDA_DMS, ordem desc", "")));

        // com a função de consultar outros usuários, a lista de empresas filtra o que não é do vendedor
        ERPDataTable leads = new ERPDataTable(TModuloApp.Geral);
        Assert.True(app.BuscaDados(new[] { AplicacaoUtils.MontaComandoLeads(app.ut, app.Configuracoes, 0, true, null, null, "2") }, new[] { leads }));
        Assert.Equal(1, leads.Count());
        // Text that is not a plain id list must be rejected with ArgumentException by
        // MontaComandoLeads itself.
        Assert.Throws<ArgumentException>(() => AplicacaoUtils.MontaComandoLeads(app.ut, app.Configuracoes, 0, true, null, null, "2) or (1=1"));
    }

    [Fact]
    public void ChatDoClienteEExpediente()
    {
        DBLocalOperacoes dbo = Entra(TModuloApp.ClienteFinal, "maria");
        // Draft then send: no pending local message may remain, and the server must store the sent
        // message under user 3.
        app.GravaChatMensagemLocal("rascunho", 2, 0, 0);
        Assert.True(app.LeadMensagem(2, "Olá", false, new string[0], new ERPDataTable[0], 0, 0, false, 0, 0));
        Assert.Equal(0, dbo.ExecutaSQLInteger("select count(*) from CHAT_ITEM where PENDENTE = 1"));
        Assert.Equal("3", Sql("select ID_USUARIO from CHAT_ITEM where MENSAGEM = 'Olá'"));

        // The new chat gets id 3 on the server with client 4; after the header refresh,
        // BuscaChatAndamento is expected to give 3 for (0, 1), 2 for (2, 0) and 0 for (9, 0).
        TChatNovoResultado novo = app.ChatNovo(1, 1, "Dúvida", 0, 0, 0);
        Assert.Equal(3, novo.IdChat);
        Assert.Equal("4", Sql("select ID_CLIENTE from CHAT_CAPA where ID = 3"));
        Assert.True(app.AtualizaChatCapa());
        Assert.Equal(3, app.BuscaChatAndamento(0, 1));
        Assert.Equal(2, app.BuscaChatAndamento(2, 0));
        Assert.Equal(0, app.BuscaChatAndamento(9, 0));

        // Department 1 has a fixed hours text, while department 9 has none.
        Assert.Equal("Horário de Atendimento do Departamento:\n\n- De Segunda à Sexta: 08:00 às 12:00 / 13:30 às 18:00\n\n- Sábados: 08:00 às 12:00",
            app.MontaTextoExpedienteDepartamento(1));
        Assert.Equal("", app.MontaTextoExpedienteDepartamento(9));
        // Times are stored on 1900-01-01, so only the time of day counts; a first period from
        // 00:00 to 23:59:59 with no second period is expected to be open now.
        dbo.ExecutaComando("update GER_HORARIO set HORA1_INI = '1900-01-01 00:00:00', HORA1_FIM = '1900-01-01 23:59:59', HORA2_INI = null, HORA2_FIM = null");
        Assert.True(app.DepartamentoEmExpediente(1));
        // The expected value below follows the current weekday, so this assertion checks different
        // outcomes on weekdays and weekends.
        dbo.ExecutaComando("update GER_HORARIO set HORA1_FIM = '1900-01-01 00:00:00'");
        Assert.Equal(DateTime.Now.DayOfWeek != DayOfWeek.Saturday && DateTime.Now.DayOfWeek != DayOfWeek.Sunday, app.DepartamentoEmExpediente(1)); // 24h de segunda a sexta
        // Equal start and end at 12:00 count as closed, unlike the 00:00 case above; department 9
        // is never open.
        dbo.ExecutaComando("update GER_HORARIO set HORA1_INI = '1900-01-01 12:00:00', HORA1_FIM = '1900-01-01 12:00:00'");
        Assert.False(app.DepartamentoEmExpediente(1));
        Assert.False(app.DepartamentoEmExpediente(9));
    }
}

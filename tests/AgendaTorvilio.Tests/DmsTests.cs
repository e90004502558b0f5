/*
 * Drives the DMS calls of Aplicacao against the test back-end. Through the REQUISICAO table it
 * records into, each check confirms which endpoint a call reached and a fragment of the JSON it
 * sent. Some calls go through the logged-in instance and some through the LOCAL_DMS instance that
 * Entra returns. Confere reads only the newest REQUISICAO row, so it has to come right after the
 * call it checks, with no other request in between.
 */
using System;
using System.IO;
using Componentes;
using Xunit;

namespace AgendaTorvilio.Tests
{
    // Chamadas do DMS pelo stand-in simples do back-end: cada uma registrada em REQUISICAO e respondida com sucesso, sem linhas.
    public class DmsTests : ComServidor
    {
        Aplicacao app;

        /// <summary>
        /// Logs in, keeps that instance in app, and returns a second Aplicacao on the same page
        /// with LOCAL_DMS as the service location.
        /// </summary>
        Aplicacao Entra(TModuloApp modulo)
        {
            app = Ambiente.NovoApp(modulo);
            // The Geral module logs in as admin and ClienteFinal as a different user, both with
            // the password hashed by CriptografaSenha; the login must succeed before any DMS call
            // is made.
            Assert.True(modulo == TModuloApp.Geral ? app.EfetuaLogin("admin", app.ut.CriptografaSenha("1234")) : app.EfetuaLogin("maria", app.ut.CriptografaSenha("1234")));
            // The two instances send to differently named endpoints: BuscaDadosChassi through app
            // reaches BuscaDadosChassiDMS, while through this instance it reaches
            // BuscaDadosChassi.
            return new Aplicacao(app.page, modulo, TTipoLocalServicos.LOCAL_DMS);
        }

        // A chamada deu certo e a última requisição do stand-in foi a este endpoint, levando o trecho no JSON
        void Confere(bool ok, string endpoint, string trecho)
        {
            Assert.True(ok, app.getMensagemErro());
            // Joins the endpoint and JSON of the row with the highest ID, which is the most recent
            // request, into one string such as "comandos/x.ashx {...}".
            string r = (string)Sql("select ENDPOINT || ' ' || JSON from REQUISICAO order by ID desc limit 1");
            // The endpoint is compared in lower case, so callers pass the method-style name. The
            // trailing " {" requires the JSON body to follow the endpoint directly.
            Assert.StartsWith("comandos/" + endpoint.ToLowerInvariant() + ".ashx {", r);
            Assert.Contains(trecho, r);
        }

        [Fact]
        public void OficinaEHistorico()
        {
            Aplicacao dms = Entra(TModuloApp.Geral);
            // While CodigoDMS is unset, this call fails with its own message instead of sending a
            // request.
            TMobAtualizaAgendaOficinaResultado sem = app.AtualizaAgendaOficinaDMS(1, 1, 5, 100, "S", "N", "9BWCHASSI01");
            Assert.Equal("Usuário não possui correspondência no DMS.", sem.MensagemErro);
            // Once CodigoDMS is set to 7 and persisted, the requests that follow carry it as
            // Usuario and UsuarioAcao.
            app.Configuracoes.CodigoDMS = 7;
            app.CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);

            // These results report failure through an Erro flag rather than a bool, hence the
            // negation.
            Confere(!app.BuscaListaAgendamentos("1,2", "3", "01/06/2026", "30/06/2026", 1, 1, 5).Erro, "BuscaListaAgendamentos", "\"Usuario\":7");
            Confere(!app.BuscaDadosAgendaOficinaDMS(1, 1, 5).Erro, "BuscaDadosAgendaOficinaDMS", "\"Contato\":5");
            Confere(!app.AtualizaAgendaOficinaDMS(1, 1, 5, 100, "S", "N", "9BWCHASSI01").Erro, "AtualizaAgendaOficinaDMS", "\"IdEmpresa\":1,");
            // The LIKE pattern matches both office-schedule endpoints, and max(JSON) picks one
            // body by text order; the check only needs UsuarioAcao 7 to appear in it.
            Assert.Contains("\"UsuarioAcao\":7", (string)Sql("select max(JSON) from REQUISICAO where ENDPOINT like '%oficinadms%'"));
            // The plate loses its hyphen on the way out: "ABC-1D23" is sent as "ABC1D23".
            Confere(app.IncluiAgendamentoDMS(1, 1, 3, 2, new DateTime(2026, 6, 1, 9, 0, 0), new DateTime(2026, 6, 1, 10, 0, 0), "Troca de cabos", 40, "ABC-1D23", "9BWCHASSI01", 4, 1),
                "IncluiAgendamentoDMS", "\"Placa\":\"ABC1D23\"");
            Confere(app.CancelaAgendamento(1, 1, 5), "CancelaAgendamento", "\"Contato\":5");
            // The DateTime argument is serialized in year-month-day form in the body.
            Confere(!app.BuscaHorarioEntrega(1, 1, 3, new DateTime(2026, 6, 2)).Erro, "BuscaHorarioEntrega", "2026-06-02");
            ERPDataTable meus = new ERPDataTable(TModuloApp.Geral), os = new ERPDataTable(TModuloApp.Geral);
            // Bool-returning searches fill the table passed in; the back-end answers with no rows,
            // so Count must be zero.
            Confere(app.BuscaMeusAgendamentosDMS(40, 1, meus) && meus.Count() == 0, "BuscaMeusAgendamentos", "\"Empresa\":1");
            // BuscaEspelhoOS runs on the LOCAL_DMS instance and takes an array of tables to fill.
            Confere(dms.BuscaEspelhoOS(new[] { os }, 1, 1, 100, true, 2) && os.Count() == 0, "BuscaEspelhoOS", "\"NroOS\":100");
            Confere(!app.BuscaUltimoServico(40, true, false, 1).Erro, "BuscaUltimoServico", "\"ApenasQuantidade\":true");
        }

        [Fact]
        public void Veiculos()
        {
            Aplicacao dms = Entra(TModuloApp.Geral);
            // One table is reused across calls; BuscaVeiculosDMS and BuscaEstoqueModelo also check
            // that it ends empty.
            ERPDataTable dt = new ERPDataTable(TModuloApp.Geral);

            Confere(app.BuscaVeiculosDMS(40, dt, true, "9BWCHASSI01", "A,F", false) && dt.Count() == 0, "BuscaVeiculos", "\"ListaSituacoesOs\":\"A,F\"");
            Confere(app.BuscaFichaDMS("ABC1D23", dt), "BuscaFicha", "\"PlacaChassi\":\"ABC1D23\"");
            Confere(!app.BuscaDadosChassi("9BWCHASSI01", "ABC1D23", 4).Erro, "BuscaDadosChassiDMS", "\"Placa\":\"ABC1D23\"");
            // An empty plate is accepted here, and only the chassis text is looked for in the
            // body.
            Confere(!dms.BuscaDadosChassi("9BWCHASSI02", "", 4).Erro, "BuscaDadosChassi", "9BWCHASSI02");
            Confere(app.IncluiChassiDMS(40, "ABC-1D23", "Kombi", 12000, new DateTime(2020, 1, 5)), "IncluiChassi", "\"KmAtual\":12000");
            Confere(app.ExcluiVeiculoDMS(40, "9BWCHASSI01", "ABC1D23", "Ana", "(51) 90000-0000"), "ExcluiVeiculo", "\"NomeProprietario\":\"Ana\"");
            // Most arguments are one-letter codes, and the date is passed as text; only Cor is
            // checked.
            Confere(app.AtualizaFichaVeiculoDMS("A", "9BWCHASSI01", 2019, 2020, "G", "Azul", "E1", "Kombi", "ABC-1D23", "S", "P", "05/01/2020", "123456", 40, 1, 1),
                "AtualizaFichaVeiculo", "\"Cor\":\"Azul\"");
            Confere(app.IncluiFichaUsuario("9BWCHASSI01", 40, 41, true, false), "IncluiFichaUsuario", "\"ClienteUsuario\":41");
            Confere(app.OperacaoFichaFoto(9, new double[] { 21, 22 }, "I", true), "OperacaoFichaFoto", "\"Publico\":true");
            Confere(app.CalculaPeriodicosDMS("9BWCHASSI01", 15000, new DateTime(2020, 1, 5), 15500, "P"), "CalculaPeriodicos", "\"KmAtualizacao\":15500");
            Confere(!app.BuscaListaVeiculos(new double[] { 40 }, true).Erro, "BuscaListaVeiculos", "\"IgnorarSocios\":true");
            Confere(!app.BuscaCadastroVeiculo(1, "V77", true, "CHASSI").Erro, "BuscaCadastroVeiculo", "\"CampoPesquisa\":\"CHASSI\"");
            Confere(app.AtualizaCadastroVeiculoDMS(1, "V77", "E", "Documento entregue"), "AtualizaCadastroVeiculo", "Documento entregue");
            Confere(app.BuscaCusteioVeiculo(dt, 1, "V77"), "BuscaCusteioVeiculo", "\"Veiculo\":\"V77\"");
            Confere(app.BuscaEstoque(dt, "1,2", "N", "3"), "BuscaEstoque", "\"NovoUsado\":\"N\"");
            Confere(app.BuscaEstoqueModelo(dt, true, false, 1, 1, 1, "TORVILIO") && dt.Count() == 0, "BuscaEstoqueModelo", "\"Marca\":\"TORVILIO\"");

            // With IdEmpresaPreferencia set to 0 and persisted, ExcluiVeiculoDMS refuses locally
            // with the preference-store message, so a chosen store is a precondition of that call.
            app.Configuracoes.IdEmpresaPreferencia = 0;
            app.CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);
            Assert.False(app.ExcluiVeiculoDMS(40, "9BWCHASSI01", "ABC1D23", "Ana", ""));
            Assert.Equal("Loja de preferência não selecionada.", app.getMensagemErro());
        }

        [Fact]
        public void Cliente()
        {
            // The returned instance is not needed because every call in this test goes through
            // app.
            Entra(TModuloApp.ClienteFinal);
            ERPDataTable dt = new ERPDataTable(TModuloApp.ClienteFinal);

            // The client user is expected to have a CPF on record after login.
            Assert.True(app.PossuiCPFCadastrado());
            // AtualizaCadastro and AtualizaCadastroDMS both post to the AtualizaCadastro endpoint;
            // the DMS variant is recognised by IdClienteDMS.
            Confere(app.AtualizaCadastro("111.444.777-35"), "AtualizaCadastro", "\"IdCliente\":4");
            Confere(app.AtualizaCadastroDMS(new DateTime(1990, 7, 20), "maria@cliente.example", "(51) 98765-4321", "Maria Cliente", 7, "APP", 40),
                "AtualizaCadastro", "\"IdClienteDMS\":40");
            Confere(app.BuscaCadastroCliente(dt, "111.444.777-35") && dt.Count() == 0, "BuscaCadastroCliente", "\"Cpf\":\"111.444.777-35\"");
            // The method and endpoint names differ: ConectarContaPJ posts to ConectarClientePJ.
            Confere(app.ConectarContaPJ(4, 9, false), "ConectarClientePJ", "\"Excluir\":false");
            Confere(app.AtualizaLojaPreferencia(1), "AtualizaLojaPreferencia", "\"IdEmpresa\":1");
        }

        [Fact]
        public void Entregas()
        {
            Entra(TModuloApp.Geral);

            // Takes a null end date and many flag strings; only the ColunaData choice is checked
            // in the body.
            Confere(!app.BuscaAgendaEntrega("1,2", new DateTime(2026, 6, 1), null, "DTA_ENTREGA", "V", "N", 1, 0, "", 1, "", "3", "L", "9BWCHASSI01", "S").Erro,
                "BuscaAgendaEntrega", "\"ColunaData\":\"DTA_ENTREGA\"");
            // A default TMovimentoEntrega and null optional arguments are enough for the request
            // to be sent; only StatusEmplacamento is checked.
            Confere(!app.AtualizaAgendaEntrega(1, 55, "S", "N", "N", "S", "N", "S", "N", false, "", 0, false, "", new TMovimentoEntrega(),
                1, 1, 900, 3, null, false, true, false, false, "", "Cliente avisado", null, 1, 1, false).Erro, "AtualizaAgendaEntrega", "\"StatusEmplacamento\":\"S\"");
        }

        [Fact]
        public void CRM()
        {
            Aplicacao dms = Entra(TModuloApp.Geral);

            // IncluiAtendimento and IncluiAtendimentoDMS post to the same endpoint name and are
            // told apart by DescricaoAtendimento versus DescricaoContato.
            TResposta r = dms.IncluiAtendimento("Orçamento de show", "APP", true, 2, false, 1, true, 1, 2, 4);
            Confere(!r.Erro, "IncluiAtendimento", "\"DescricaoAtendimento\":\"Orçamento de show\"");
            Confere(dms.IncluiAtendimentoDMS(1, 1, "Quer contratar", 40, "K1", "A", "N", "APP", false, 1500, "V77", "Kombi", "ABC1D23"),
                "IncluiAtendimento", "\"DescricaoContato\":\"Quer contratar\"");
            // AvaliaAtendimento posts to AvaliacaoAtendimento, and the grade travels as a string.
            Confere(app.AvaliaAtendimento(12, "C", "5", "Muito bom"), "AvaliacaoAtendimento", "\"Nota\":\"5\"");
            // default(...) passes the zero value of each enum.
            Confere(app.IncluiAprovacao("Desconto no cachê", default(TTipoAprovacao), 1, "10%", ""), "IncluiAprovacao", "Desconto no cachê");
            Confere(app.AprovaRejeitaSolicitacao(true, "Desconto", "Aprovado", 8), "AprovaRejeitaSolicitacao", "\"Aprovar\":true");
            Confere(app.EnviaPush(4, "Agenda", "Show confirmado", default(TOrigemNotificacao), 1), "EnviaPush", "\"Titulo\":\"Agenda\"");
            // ConfirmaLeituraNotificacao returns nothing, so Confere gets true and checks only the
            // recorded request.
            app.ConfirmaLeituraNotificacao("N-31", true, default(TTipoPush));
            Confere(true, "ConfirmaLeituraNotificacao", "\"IdNotificacao\":\"N-31\"");
        }

        [Fact]
        public void ArquivosECheckin()
        {
            Entra(TModuloApp.Geral);

            Confere(app.OperacaoImagem(new double[] { 21 }, "E"), "OperacaoImagem", "\"Operacao\":\"E\"");
            Confere(!app.BuscaPacote("B", 17, "Fotos do palco").Erro, "BuscaPacote", "Fotos do palco");
            // An empty value array plus one sketch; the sketch's Codigo is serialized into the
            // body.
            Confere(app.AtualizaCheckin(30, new TModeloCheckinValor[0], new[] { new TSketch { Codigo = "R1", IdPacote = 17 } }), "AtualizaCheckin", "\"Codigo\":\"R1\"");
            Confere(!app.BuscaDadosCheckin(1, 30, 5, "C", "9BWCHASSI01", 40, "Ana", "E").Erro, "BuscaDadosCheckin", "\"NomeCliente\":\"Ana\"");
        }

        [Fact]
        public void Promocoes()
        {
            Entra(TModuloApp.ClienteFinal);

            TBuscaPromocaoResultado p = app.BuscaPromocao("3,4", true);
            Confere(!p.Erro, "BuscaPromocao", "\"IdCategoria\":\"3,4\"");
            // No rows come back, so category 3 is not found even though it was requested.
            Assert.False(app.PossuiCategoriaPromo(p, 3));
            // MontaUrl is static and makes no request: id 7 combined with the external folder
            // gives the promotion image path shown.
            Assert.Equal("externo/imagens_app_7.jpg", Utils.MontaUrl("7", app.Configuracoes.S3ExternalFolder, TMontaUrlTipo.PROMOCAO, TTipoRecurso.IMAGEM));
        }

        [Fact]
        public void ServerHandshake()
        {
            Entra(TModuloApp.Geral);

            // Without the DMS flag the handshake succeeds with no checked request; with it, the
            // handshake asks BuscaUrlServicosDMS and afterwards UrlServicosDMS equals the test
            // server's base.
            Assert.True(app.ServerHandshake(false, 1));
            Confere(app.ServerHandshake(true, 1), "BuscaUrlServicosDMS", "\"IdEmpresaGrupo\":1");
            Assert.Equal(servidor.UrlBase, app.Configuracoes.UrlServicosDMS);
            // Pointing AGENDA_URL_SERVICOS at port 1, where nothing listens, makes the plain
            // handshake fail.
            Environment.SetEnvironmentVariable("AGENDA_URL_SERVICOS", "http://127.0.0.1:1/agenda/");
            Assert.False(app.ServerHandshake(false, 1));
        }
    }
}

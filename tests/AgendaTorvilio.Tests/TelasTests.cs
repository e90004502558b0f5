/*
 * Runs the app's screens on the emulated device, Aparelho, against the test back-end. Tests drive
 * it with text commands such as "toca n", "digita n texto", "data n", "ok", "atualiza" and
 * "retoma", then check the text dump of the screen, which starts with "== PageName ==" and numbers
 * touchable elements as [n]. Agenda logs in through Aplicacao before starting the device, so the
 * app opens straight on MainPage. N finds element numbers from nearby text, and database changes
 * made with Sql are expected to appear after refresh or resume.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Emulador;
using Xamarin.Forms;
using Xunit;

namespace AgendaTorvilio.Tests
{
    // As telas do app no aparelho stand-in (stubs/Emulador) contra o back-end stand-in (stubs/Servidor).
    public class TelasTests : ComServidor
    {
        readonly Componentes.Aplicacao app;

        public TelasTests()
        {
            app = Ambiente.NovoApp(Componentes.TModuloApp.Geral);
        }

        // Número do último elemento tocável antes do texto na tela
        static string N(string tela, string texto)
        {
            // Cuts the dump just before the first occurrence of texto and returns the last [n] in
            // it; for example, "[4] x [5] Filtro" gives "5". Throws if the text is missing or no
            // number comes before it.
            MatchCollection m = Regex.Matches(tela.Substring(0, tela.IndexOf(texto)), @"\[(\d+)\]");
            return m[m.Count - 1].Groups[1].Value;
        }

        Aparelho Agenda(string login = "admin", string senha = "1234")
        {
            // The login is stored before the device starts, which is why it opens on MainPage.
            Assert.True(app.EfetuaLogin(login, app.ut.CriptografaSenha(senha)));
            return Aparelho.Inicia();
        }

        static ListView Lista()
        {
            // Expects the main page to be a NavigationPage whose current page has an element named
            // "lista".
            return (ListView)((NavigationPage)Application.Current.MainPage).CurrentPage.FindByName("lista");
        }

        [Fact]
        public void IniciaNoLoginSemUsuarioENaAgendaComLoginGuardado()
        {
            // With no stored login the app starts on actLogin.
            Assert.StartsWith("== actLogin ==", Aparelho.Inicia().Tela());

            string tela = Agenda().EsperaTexto("Banda Estrela");
            Assert.StartsWith("== MainPage ==", tela);
            Assert.Contains("Olá, admin", tela);
        }

        [Fact]
        public void EntraPelaTelaDeLogin()
        {
            Aparelho ap = Aparelho.Inicia();
            // Touching 3 with both fields empty shows the warning, which "ok" dismisses.
            Assert.Contains("!! Aviso: Informe o login e a senha.", ap.Executa("toca 3"));
            ap.Executa("ok");
            ap.Executa("digita 1 admin");
            ap.Executa("digita 2 errada");
            Thread.Sleep(1100); // ValidClick ignora o mesmo botão por 1 s
            ap.Executa("toca 3");
            Assert.Contains("!! Aviso: Usuário ou senha inválidos.", ap.EsperaTexto("inválidos"));
            ap.Executa("ok");
            ap.Executa("digita 2 1234");
            Thread.Sleep(1100);
            ap.Executa("toca 3");
            string tela = ap.EsperaTexto("Banda Estrela");
            Assert.StartsWith("== MainPage ==", tela);
            Assert.Contains("Olá, admin", tela);
        }

        [Fact]
        public void AgendaMostraABandaPrincipalEmOrdemDeDataComOContratadoEmAzul()
        {
            string tela = Agenda().EsperaTexto("CTG Porteira Aberta");
            // Only the principal band's entries are listed, in date order, and an excluded entry
            // is hidden.
            Assert.Matches(@"Banda Estrela[\s\S]*30/05/2026 - sábado\s+Clube Harmonia[\s\S]*13/06/2026 - sábado\s+Montenegro Salão Paroquial[\s\S]*04/07/2026 - sábado\s+CTG Porteira Aberta", tela);
            Assert.DoesNotContain("Festa cancelada", tela);

            // Text colour of the second label in row i: black for the first row and #003399 for
            // the second.
            Func<int, Color> corDoLocal = i => ((Label)((StackLayout)((ViewCell)Lista().TemplatedItems[i]).View).Children[1]).TextColor;
            Assert.Equal(Color.FromHex("#000000"), corDoLocal(0));
            Assert.Equal(Color.FromHex("#003399"), corDoLocal(1));
        }

        [Fact]
        public void PuxarParaAtualizarERetomarTrazemOsNovosAgendamentos()
        {
            Aparelho ap = Agenda();
            ap.EsperaTexto("CTG Porteira Aberta");
            const string inclui = "insert into CAD_AGENDA (BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL) values (11, 5011, 0, ";

            // Rows inserted outside the app show up after a refresh ("atualiza") and after a
            // resume ("retoma").
            Sql(inclui + "'2026-09-05 21:00:00', 'N', 'Baile da Primavera')");
            ap.Executa("atualiza");
            Assert.Contains("05/09/2026 - sábado", ap.EsperaTexto("Baile da Primavera"));

            Sql(inclui + "'2026-10-10 21:00:00', 'N', 'Festa da Uva')");
            ap.Executa("retoma");
            Assert.Contains("10/10/2026 - sábado", ap.EsperaTexto("Festa da Uva"));

            // With the server stopped, refreshing warns about missing internet and must still end
            // the refreshing state.
            servidor.Para();
            Assert.Contains("!! Aviso: Internet não disponível no momento.", ap.Executa("atualiza"));
            Assert.False(Lista().IsRefreshing);
        }

        [Fact]
        public void EscolheOutraBandaNoFiltro()
        {
            Aparelho ap = Agenda();
            // The filter opens SelRegistro; picking another band returns to MainPage showing only
            // that band's entries.
            string tela = ap.Executa("toca " + N(ap.EsperaTexto("CTG Porteira Aberta"), "Filtro"));
            Assert.StartsWith("== SelRegistro ==", tela);
            Assert.Contains("Filtro da Agenda", tela);

            ap.Executa("toca " + N(tela, "Banda Alegria"));
            tela = ap.EsperaTexto("Praça Central");
            Assert.StartsWith("== MainPage ==", tela);
            Assert.Matches(@"Banda Alegria[\s\S]*Sociedade Ginástica[\s\S]*Praça Central", tela);
            Assert.DoesNotContain("Clube Harmonia", tela);
        }

        [Fact]
        public void SemBandaOFiltroAvisa()
        {
            // With the user's bands removed the filter warns, yet a refresh still returns to
            // MainPage and stops refreshing.
            Sql("delete from GER_USUARIO_BANDA where ID_USUARIO = 2");
            Aparelho ap = Agenda("carla", "4321");
            string tela = ap.EsperaTexto("Olá, carla");
            Assert.Contains("!! Aviso: Não foram encontrados dados para seleção.", ap.Executa("toca " + N(tela, "Filtro")));

            ap.Executa("ok");
            ap.Executa("retoma");
            Assert.StartsWith("== MainPage ==", ap.Executa("atualiza"));
            Assert.False(Lista().IsRefreshing);
        }

        [Fact]
        public void IncluiAgendamentoPeloBotaoMais()
        {
            Aparelho ap = Agenda();
            string tela = ap.Executa("toca " + N(ap.EsperaTexto("CTG Porteira Aberta"), "ic_add.png"));
            Assert.StartsWith("== actIncluiAgendamento", tela);
            Assert.Contains("[1] data: Selecione...", tela);

            ap.Executa("data 1 20/08/2026");
            // A date alone is not enough to save; once a place is typed, the row is stored with
            // band 11, client 5011, contract 0 and not excluded.
            Assert.Contains("!! Aviso: Informe a data e o local do agendamento.", ap.Executa("toca 3"));
            ap.Executa("ok");
            ap.Executa("digita 2 Teatro Municipal");
            // The same 1 s ValidClick wait as in the login test, needed before touching 3 again.
            Thread.Sleep(1100);
            tela = ap.Executa("toca 3");
            Assert.StartsWith("== MainPage ==", tela);
            Assert.Contains("20/08/2026 - quinta-feira", ap.EsperaTexto("Teatro Municipal"));
            Assert.Equal("11 5011 0 N", Sql("select BANDA || ' ' || CLIENTE || ' ' || CONTRATO || ' ' || EXCLUIDO from CAD_AGENDA where LOCAL = 'Teatro Municipal'"));
        }

        [Fact]
        public void AbreEAlteraUmAgendamento()
        {
            Aparelho ap = Agenda();
            // Opening an entry shows its place and date; after the place is changed and saved, the
            // list shows the new place instead of the old one.
            ap.Executa("toca " + N(ap.EsperaTexto("CTG Porteira Aberta"), "Clube Harmonia"));
            string tela = ap.EsperaTexto("Local: Clube Harmonia");
            Assert.Contains("[1] data: 30/05/2026", tela);

            ap.Executa("digita 2 Ginásio Novo");
            tela = ap.Executa("toca 3");
            Assert.StartsWith("== MainPage ==", tela);
            Assert.Matches(@"30/05/2026 - sábado\s+Ginásio Novo", ap.EsperaTexto("Ginásio Novo"));
            Assert.DoesNotContain("Clube Harmonia", ap.Tela());
        }
    }
}

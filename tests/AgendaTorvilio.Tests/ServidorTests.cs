/*
 * Covers the server-facing methods of Aplicacao and Utils against the test back-end: login with
 * hashed passwords and the version gate, remote SQL, session renewal, account changes,
 * connectivity probing, and S3 upload and delete. Entra resets the login before each attempt, so
 * one instance can log in several times with different users. Results are checked both through the
 * app's settings and error text and directly in the back-end database through Sql.
 */
using System;
using System.IO;
using Componentes;
using Xunit;

namespace AgendaTorvilio.Tests
{
    // Chamadas do Aplicacao ao back-end stand-in (stubs/Servidor), iniciado por teste numa porta livre.
    public class ServidorTests : ComServidor
    {
        readonly Aplicacao app;

        public ServidorTests()
        {
            // The ComServidor base constructor runs before this one, so it has finished its own
            // setup by the time the app is created.
            app = Ambiente.NovoApp(TModuloApp.Geral);
        }

        bool Entra(string login, string senha)
        {
            // Resets the stored login so each attempt starts logged out.
            app.LimpaLogin();
            return app.EfetuaLogin(login, app.ut.CriptografaSenha(senha));
        }

        [Fact]
        public void EntraComSenhaCertaEErrada()
        {
            Assert.False(Entra("admin", "errada"));
            // A wrong password fails with a fixed invalid-credentials message.
            Assert.Equal("Usuário ou senha inválidos.", app.getMensagemErro());

            Assert.True(Entra("admin", "1234"));
            Assert.Equal(1, app.Configuracoes.IdUsuario);
            Assert.Equal("Administrador", app.Configuracoes.NomeUsuario);
            Assert.Equal("1,2", app.Configuracoes.ListaEmpresas);
            // The session id held in settings must match the GER_SESSAO row created for user 1.
            Assert.Equal(Sql("select SESSION_ID from GER_SESSAO where ID_USUARIO = 1"), app.Configuracoes.SessionId);
        }

        [Fact]
        public void VersaoRecusadaNaoAtivaLogin()
        {
            // With the minimum mobile version set to 99, login is refused before any session
            // exists: LoginAtivo stays false and GER_SESSAO has no row.
            Sql("update GER_PARAMETRO set VALOR = '99' where NOME = 'VERSAO_MINIMA_MOBILE'");

            Assert.False(Entra("admin", "1234"));
            Assert.Equal("Existe uma versão mais atualizada deste aplicativo.", app.getMensagemErro());
            Assert.False(app.Configuracoes.LoginAtivo);
            Assert.Null(Sql("select SESSION_ID from GER_SESSAO"));
        }

        [Fact]
        public void SQLRemoto()
        {
            Assert.True(Entra("admin", "1234"));
            ERPDataTable bandas = new ERPDataTable(TModuloApp.Geral), horario = new ERPDataTable(TModuloApp.Geral);

            // Both queries run in one call, and each result lands in the table at the same
            // position in the array.
            Assert.True(app.BuscaDados(new[] { "select A.ID_BANDA, A.PRINCIPAL, B.NOME from GER_USUARIO_BANDA A, CAD_CLIENTE B where A.ID_BANDA = B.CLIENTE and A.ID_USUARIO = 1 order by B.NOME",
                "select HORA1_INI, PRECO from GER_HORARIO, ITEM_ESTOQUE where GER_HORARIO.ID = 1 and ITEM_ESTOQUE.ID = 1" }, new[] { bandas, horario }, null, null));
            Assert.Equal(2, bandas.Count());
            Assert.Equal(11, bandas.get(1).AsInteger("ID_BANDA"));
            Assert.Equal("S", bandas.get(1).AsString("PRINCIPAL"));
            // Time columns come back as DateTime on the base date and prices as decimal.
            Assert.Equal(new DateTime(1900, 1, 1, 8, 0, 0), horario.Rows[0]["HORA1_INI"]);
            Assert.Equal(49.9m, horario.Rows[0]["PRECO"]);

            // The returned key is then used as AGENDA in the update that follows.
            double id = app.ExecutaERetornaID("insert into CAD_AGENDA (BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL) values (10, 5010, 0, " +
                app.ut.DataHoraPSQL(new DateTime(2026, 9, 1, 21, 0, 0), TTipoBanco.SQLSERVER) + ", 'N', 'Clube')");
            Assert.Equal(8, id);
            Assert.True(app.ExecutaComandos("update CAD_AGENDA set LOCAL = 'Clube Novo' where AGENDA = 8"));
            // The row is found by the date text that DataHoraPSQL wrote in SQL Server form.
            Assert.Equal("Clube Novo", app.ExecutaSQLString("select LOCAL from CAD_AGENDA where DATA = '2026-09-01 21:00:00'"));

            // GeraCodigoArquivo records the relative path together with the bucket and the logged
            // user's id, 1.
            double arquivo = app.GeraCodigoArquivo("F", "fotos/show.jpg", 0);
            Assert.Equal("fotos/show.jpg agenda-torvilio 1", app.ExecutaSQLString("select CAMINHO_RELATIVO || ' ' || BUCKET || ' ' || ID_USUARIO from GER_ARQUIVO where ID = " + arquivo));

            // A failing command returns false and leaves the database error text in
            // getMensagemErro.
            Assert.False(app.ExecutaComandos("update TABELA_INEXISTENTE set X = 1"));
            Assert.Contains("no such table", app.getMensagemErro());
        }

        [Fact]
        public void InternetAtivaSoQuandoOServidorResponde()
        {
            app.ut.UrlBase = servidor.UrlBase;
            Assert.True(app.ut.InternetAtiva());

            Assert.Null(app.ut.DescomprimirString("<html>"));    // erro antigo que ninguém leu
            Assert.True(app.ut.InternetAtiva());

            // Nothing listens on port 1, so the probe fails.
            app.ut.UrlBase = "http://127.0.0.1:1/agenda";
            Assert.False(app.ut.InternetAtiva());

            // Um servidor que derruba a primeira tentativa do HttpPost e responde à segunda
            var instavel = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            instavel.Start();
            var respostas = System.Threading.Tasks.Task.Run(() =>
            {
                // The first connection is closed at once and the second gets a 200 reply, so
                // InternetAtiva passes only by retrying.
                instavel.AcceptSocket().Close();
                using (var s = instavel.AcceptSocket())
                {
                    s.Receive(new byte[4096]);
                    s.Send(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nOK"));
                }
            });
            // Port 0 asked the system for a free port, and the real one is read back from
            // LocalEndpoint.
            app.ut.UrlBase = "http://127.0.0.1:" + ((System.Net.IPEndPoint)instavel.LocalEndpoint).Port + "/agenda";
            Assert.True(app.ut.InternetAtiva());
            respostas.Wait();
            instavel.Stop();
        }

        [Fact]
        public void SessaoDerrubadaEntraDeNovo()
        {
            Assert.True(Entra("admin", "1234"));
            string sessaoAntiga = app.Configuracoes.SessionId;
            // With every session deleted, the next remote call must log in again by itself and
            // store the new session id.
            Sql("delete from GER_SESSAO");

            Assert.Equal("Administrador", app.ExecutaSQLString("select NOME from GER_USUARIO where ID = 1"));

            Assert.NotEqual(sessaoAntiga, app.Configuracoes.SessionId);
            Assert.Equal(Sql("select SESSION_ID from GER_SESSAO where ID_USUARIO = 1"), app.Configuracoes.SessionId);
        }

        [Fact]
        public void ContaDoUsuario()
        {
            Assert.True(Entra("admin", "1234"));
            // After the change the old password fails and the new one works.
            Assert.True(app.AlteraSenha("nova", ""));
            Assert.False(Entra("admin", "1234"));
            Assert.True(Entra("admin", "nova"));

            // ResetarSenha hands back a provisional password through out; an unknown login fails.
            Assert.True(app.ResetarSenha("admin", out string provisoria));
            Assert.False(Entra("admin", "casa"));
            Assert.True(Entra("admin", provisoria));
            Assert.False(app.ResetarSenha("ninguem", out _));

            Assert.True(app.IncluiUsuarioConcessionaria(1, "Joana Lima", "joana", "abc", 1, "529.982.247-25", null, "(51) 98888-0000"));
            // A second user with an existing login is refused.
            Assert.False(app.IncluiUsuarioConcessionaria(1, "Outra Joana", "joana", "xyz", 1, null, null, null));
            Assert.True(Entra("joana", "abc"));
            Assert.Equal("Joana Lima", app.Configuracoes.NomeUsuario);

            // Closing the session deletes the user's GER_SESSAO rows; count(*) comes back as a
            // long.
            Assert.True(app.FecharSessao());
            Assert.Equal(0L, Sql("select count(*) from GER_SESSAO where ID_USUARIO = " + app.Configuracoes.IdUsuario));
        }

        [Fact]
        public async System.Threading.Tasks.Task S3EnviaEApaga()
        {
            Assert.True(Entra("admin", "1234"));
            // Points the S3 client at the test server root, which stores objects under
            // pasta/s3/<bucket>/<key>.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", servidor.UrlBase.Replace("agenda/", ""));
            string arquivo = Path.Combine(pasta, "s3", "agenda-torvilio", "fotos", "show.jpg");

            Assert.True(await app.AmazonUpload("fotos/show.jpg", new MemoryStream(new byte[] { 1, 2, 3 })));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(arquivo));

            Assert.True(await app.AmazonDelete("fotos/show.jpg"));
            Assert.False(File.Exists(arquivo));
        }
    }
}

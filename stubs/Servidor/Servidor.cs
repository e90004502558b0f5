// Stand-in do back-end Torvilio (os serviços .ashx que o Aplicacao chama) e do S3 (PUT/DELETE de objeto):
// HttpListener em 127.0.0.1, corpo e resposta em base64 de gzip de JSON, Verificador conferido, sessões,
// dados num SQLite criado a cada início a partir de banco.sql.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ICSharpCode.SharpZipLib.GZip;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public class Servidor
    {
        const string SaltVerificador = "<VERIFICADOR_SALT>";
        const string MensagemErroHash = "Cálculo do hash incorreto. Não é possível continuar!";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        HttpListener ouvinte;
        string pastaDados;
        string conexao;
        readonly object travaBanco = new object();

        public string UrlBase { get; private set; }
        public string CaminhoBanco { get; private set; }

        public static void Main(string[] args)
        {
            int porta = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string pasta = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "agenda-servidor-" + porta);
            Servidor s = Inicia(porta, pasta);
            Console.WriteLine("Back-end Torvilio (stand-in) em " + s.UrlBase);
            Console.WriteLine("S3 (stand-in) em " + s.UrlBase.Replace("agenda/", "") + "  -> AWS_ENDPOINT_URL_S3");
            Console.WriteLine("Usuário padrão: admin  Senha: 1234");
            Console.WriteLine("Dados: " + s.CaminhoBanco);
            Thread.Sleep(Timeout.Infinite);
        }

        public static Servidor Inicia(int porta, string pastaDados)
        {
            Servidor s = new Servidor();
            s.pastaDados = Path.GetFullPath(pastaDados);
            Directory.CreateDirectory(s.pastaDados);
            s.CaminhoBanco = Path.Combine(s.pastaDados, "servidor.db");
            File.Delete(s.CaminhoBanco);
            s.conexao = new SqliteConnectionStringBuilder { DataSource = s.CaminhoBanco, Pooling = false }.ToString();
            using (SqliteConnection c = s.Abre())
            using (SqliteCommand cmd = c.CreateCommand())
            {
                cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "banco.sql"));
                cmd.ExecuteNonQuery();
            }

            if (porta == 0)
            {
                TcpListener t = new TcpListener(IPAddress.Loopback, 0);
                t.Start();
                porta = ((IPEndPoint)t.LocalEndpoint).Port;
                t.Stop();
            }
            s.UrlBase = "http://127.0.0.1:" + porta + "/agenda/";
            s.ouvinte = new HttpListener();
            s.ouvinte.Prefixes.Add("http://127.0.0.1:" + porta + "/");
            s.ouvinte.Start();
            Thread laco = new Thread(s.Escuta) { IsBackground = true };
            laco.Start();
            return s;
        }

        public void Para()
        {
            ouvinte.Close();
        }

        void Escuta()
        {
            while (ouvinte.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = ouvinte.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Atende(ctx));
            }
        }

        void Atende(HttpListenerContext ctx)
        {
            try
            {
                string caminho = Regex.Replace(ctx.Request.Url.AbsolutePath, "/+", "/");
                if (caminho.StartsWith("/agenda/", StringComparison.OrdinalIgnoreCase))
                {
                    AtendeServico(ctx, caminho.Substring(8).ToLowerInvariant());
                }
                else
                {
                    AtendeS3(ctx, caminho);
                }
            }
            catch (Exception e)
            {
                // Errors on any path, the S3 path included, come back as 500 with the exception
                // message as plain text, while S3 sends an XML error document with its own status
                // codes.
                try { Responde(ctx, 500, Encoding.UTF8.GetBytes(e.Message)); } catch { }
            }
        }

        static void Responde(HttpListenerContext ctx, int status, byte[] corpo)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentLength64 = corpo.Length;
            ctx.Response.OutputStream.Write(corpo, 0, corpo.Length);
            ctx.Response.Close();
        }

        static byte[] LeCorpo(HttpListenerRequest req)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        #region Serviços (.ashx)

        void AtendeServico(HttpListenerContext ctx, string servico)
        {
            if (!servico.StartsWith("comandos/") || !servico.EndsWith(".ashx"))
            {
                Responde(ctx, 404, new byte[0]);
                return;
            }

            string corpo = Encoding.UTF8.GetString(LeCorpo(ctx.Request)).Trim();
            if (corpo == "")
            {
                // GET de verificação (ServerHandshake) ou POST vazio (InternetAtiva)
                Responde(ctx, 200, Encoding.UTF8.GetBytes(DateTime.Now.ToString(Inv) + " - Serviço em operação."));
                return;
            }

            JObject resposta;
            Match m = Regex.Match(Descomprime(corpo), "^(.*),\"Verificador\":\"([0-9A-F]*)\"}$", RegexOptions.Singleline);
            if (!m.Success || Hash(m.Groups[1].Value + "}" + SaltVerificador) != m.Groups[2].Value)
            {
                resposta = Erro(MensagemErroHash);
            }
            else
            {
                string json = m.Groups[1].Value + "}";
                JObject req = JObject.Parse(json);
                lock (travaBanco)
                {
                    using (SqliteConnection c = Abre())
                    {
                        Executa(c, "insert into REQUISICAO (ENDPOINT, JSON, DTA_HORA) values (@p0, @p1, @p2)",
                            servico, json, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Inv));
                        try
                        {
                            resposta = Despacha(c, servico, req);
                        }
                        catch (Exception e)
                        {
                            resposta = Erro(e.Message);
                        }
                    }
                }
            }

            Responde(ctx, 200, Encoding.UTF8.GetBytes(Comprime(resposta.ToString(Formatting.None))));
        }

        JObject Despacha(SqliteConnection c, string servico, JObject req)
        {
            if (servico == "comandos/login.ashx")
                return Login(c, req);
            if (servico == "comandos/fecharsessao.ashx")
            {
                Executa(c, "delete from GER_SESSAO where ID_USUARIO = @p0 and SESSION_ID = @p1", (long)(double)req["IdUsuario"], (string)req["SessionId"]);
                return Sucesso();
            }

            if (req["SessionId"] != null)
            {
                object sessao = Valor(c, "select SESSION_ID from GER_SESSAO where ID_USUARIO = @p0", (long)(double)(req["IdUsuario"] ?? 0));
                if (!((string)req["SessionId"]).Equals(sessao))
                {
                    JObject r = Erro("Sessão inválida.");
                    r["SessaoValida"] = false;
                    return r;
                }
            }

            switch (servico)
            {
                case "comandos/retornadados.ashx": return RetornaDados(c, req);
                case "comandos/executasqlstring.ashx": return ExecutaSQLString(c, req);
                case "comandos/executaeretornaid.ashx": return ExecutaERetornaID(c, req);
                case "comandos/executacomandos.ashx": return ExecutaComandos(c, req);
                case "comandos/buscaagendamentos.ashx": return BuscaAgendamentos(c, req);
                case "comandos/alterasenha.ashx": return AlteraSenha(c, req);
                case "comandos/resetarsenha.ashx": return ResetarSenha(c, req);
                case "comandos/incluiusuario.ashx": return IncluiUsuario(c, req);
                case "comandos/buscanotificacoes.ashx": return BuscaNotificacoes(c, req);
                case "comandos/chatnovo.ashx": return ChatNovo(c, req);
                case "comandos/chatmensagem.ashx": return ChatMensagem(c, req);
                case "comandos/buscaurlservicosdms.ashx":
                    JObject u = Sucesso();
                    u["UrlServicosDMS"] = UrlBase;
                    u["IntegracaoExterna"] = false;
                    u["EmpresaPadraoDMS"] = 1;
                    u["RevendaPadraoDMS"] = 1;
                    return u;
                default:
                    // ValidaSessao, GravaLog e o resto do DMS: registrado em REQUISICAO, responde sucesso sem linhas
                    // (listas vazias onde o cliente lê linhas ou itens; OperacaoOkString "S" onde lê a operação feita)
                    JObject v = Sucesso();
                    v["GrupoCampos"] = new JArray();
                    v["ListaDados"] = new JArray();
                    v["Itens"] = new JArray();
                    v["OperacaoOkString"] = "S";
                    return v;
            }
        }

        JObject Login(SqliteConnection c, JObject req)
        {
            JObject r = new JObject();
            Dictionary<string, object> u = Linha(c, "select * from GER_USUARIO where upper(LOGIN) = upper(@p0) and ATIVO = 1", (string)req["Login"] ?? "");
            if (u == null || !Equals(u["SENHA"], (string)req["Senha"]))
            {
                r["LoginAutorizado"] = false;
                r["MensagemErro"] = "Usuário ou senha inválidos.";
                return r;
            }

            string parametroVersao = (bool?)req["LoginApp"] == true ? "VERSAO_MINIMA_APP" : "VERSAO_MINIMA_MOBILE";
            long versaoMinima = Convert.ToInt64(Valor(c, "select VALOR from GER_PARAMETRO where NOME = @p0", parametroVersao), Inv);
            long idUsuario = (long)u["ID"];
            long idGrupoEmpresa = (long)u["ID_EMPRESA_GRUPO"];

            r["LoginAutorizado"] = true;
            r["VersaoOk"] = ((long?)req["VersaoPrograma"] ?? 0) >= versaoMinima;
            if ((bool)r["VersaoOk"])
            {
                string sessao = Guid.NewGuid().ToString("N").ToUpperInvariant();
                Executa(c, "insert or replace into GER_SESSAO (ID_USUARIO, SESSION_ID, DTA_LOGIN) values (@p0, @p1, @p2)",
                    idUsuario, sessao, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Inv));
                r["SessionId"] = sessao;
            }

            r["IdUsuario"] = idUsuario;
            r["NomeUsuario"] = (string)u["NOME"];
            r["IdClienteUsuario"] = Convert.ToInt64(u["ID_CLIENTE"] ?? 0L);
            r["IdEmpresaGrupo"] = idGrupoEmpresa;
            r["IdGrupo"] = Convert.ToInt64(Valor(c, "select ID_GRUPO from GER_EMPRESA_GRUPO where ID = @p0", idGrupoEmpresa) ?? 0L);
            r["IdEmpresaPadrao"] = Convert.ToInt64(u["ID_EMPRESA_PADRAO"] ?? 0L);
            r["IdEmpresaPreferencia"] = r["IdEmpresaPadrao"];
            r["IdDepartamento"] = Convert.ToInt64(u["ID_DEPARTAMENTO"] ?? 0L);
            r["EmailEnderecoUsuario"] = (string)u["E_MAIL"];
            r["UrlServicos"] = UrlBase;
            r["UrlServicosDMS"] = UrlBase;
            r["EmpresaPadraoDMS"] = 1;
            r["RevendaPadraoDMS"] = 1;
            r["BancoDados"] = "S";
            r["FusoHorario"] = ((int)Math.Round((DateTime.Now - DateTime.UtcNow).TotalHours, 0)).ToString(Inv);
            r["DataHoraServidor"] = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", Inv);
            foreach (string[] p in new[] { new[] { "DominioGrupo", "DOMINIO_GRUPO" }, new[] { "Marca", "MARCA" }, new[] { "S3BucketName", "S3_BUCKET" },
                new[] { "S3User", "S3_USUARIO" }, new[] { "S3Password", "S3_SENHA" }, new[] { "S3ExternalFolder", "S3_PASTA_EXTERNA" } })
            {
                r[p[0]] = (string)Valor(c, "select VALOR from GER_PARAMETRO where NOME = @p0", p[1]);
            }

            JArray filiais = new JArray();
            foreach (Dictionary<string, object> e in Linhas(c, "select ID, NOME, ID_EMPRESA_GRUPO from GER_EMPRESA where ID_EMPRESA_GRUPO = @p0 and ATIVO = 1 order by ID", idGrupoEmpresa))
            {
                filiais.Add(new JObject { ["IdEmpresa"] = (long)e["ID"], ["Nome"] = (string)e["NOME"], ["IdEmpresaGrupo"] = (long)e["ID_EMPRESA_GRUPO"],
                    ["EmpresaPadrao"] = Equals(e["ID"], u["ID_EMPRESA_PADRAO"]) });
            }
            r["Filiais"] = filiais;

            JArray funcoes = new JArray();
            foreach (Dictionary<string, object> f in Linhas(c, "select FUNCAO, MENU from GER_FUNCAO_USUARIO where ID_USUARIO = @p0", idUsuario))
            {
                funcoes.Add(new JObject { ["Funcao"] = (long)f["FUNCAO"], ["Menu"] = (long)f["MENU"] == 1 });
            }
            r["FuncoesUsuario"] = funcoes;
            r["FuncoesGrupo"] = new JArray();
            return r;
        }

        JObject RetornaDados(SqliteConnection c, JObject req)
        {
            foreach (JToken comando in (JArray)req["ExecutaComandos"] ?? new JArray())
            {
                Executa(c, TraduzSQL((string)comando));
            }

            JArray grupos = new JArray();
            JArray dados = new JArray();
            int total = 0;
            foreach (JToken comando in (JArray)req["ListaComandos"] ?? new JArray())
            {
                JArray colunas = new JArray();
                JArray linhas = new JArray();
                using (SqliteCommand cmd = c.CreateCommand())
                {
                    cmd.CommandText = TraduzSQL((string)comando["Comando"]);
                    using (SqliteDataReader dr = cmd.ExecuteReader())
                    {
                        string[] tipos = new string[dr.FieldCount];
                        List<object[]> valores = new List<object[]>();
                        while (dr.Read())
                        {
                            object[] v = new object[dr.FieldCount];
                            dr.GetValues(v);
                            valores.Add(v);
                            for (int i = 0; i < v.Length; i++)
                            {
                                if (tipos[i] == null && v[i] != DBNull.Value)
                                    tipos[i] = TipoNet(dr.GetDataTypeName(i));
                            }
                        }

                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            if (tipos[i] == null)
                            {
                                try { tipos[i] = TipoNet(dr.GetDataTypeName(i)); } catch { }
                                if (tipos[i] == null || tipos[i] == "System.Byte[]")
                                    tipos[i] = "System.String";
                            }
                            colunas.Add(new JObject { ["Nome"] = dr.GetName(i), ["Tipo"] = tipos[i] });
                        }

                        foreach (object[] v in valores)
                        {
                            JObject linha = new JObject();
                            for (int i = 0; i < v.Length; i++)
                            {
                                if (v[i] != DBNull.Value)
                                    linha[dr.GetName(i)] = ValorJson(v[i], tipos[i]);
                            }
                            linhas.Add(linha);
                        }
                        total += valores.Count;
                    }
                }
                grupos.Add(new JObject { ["Colunas"] = colunas });
                dados.Add(linhas.ToString(Formatting.None));
            }

            JObject r = Sucesso();
            r["GrupoCampos"] = grupos;
            r["ListaDados"] = dados;
            r["RecordCount"] = total;
            return r;
        }

        static string TipoNet(string tipoDeclarado)
        {
            string t = (tipoDeclarado ?? "").ToUpperInvariant();
            if (t.Contains("INT")) return "System.Int32";
            if (t.Contains("DATE") || t.Contains("TIME")) return "System.DateTime";
            if (t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB") || t.Contains("NUMERIC") || t.Contains("DECIMAL") || t.Contains("MONEY")) return "System.Decimal";
            if (t.Contains("BLOB")) return "System.Byte[]";
            if (t == "") return null;
            return "System.String";
        }

        static JToken ValorJson(object v, string tipo)
        {
            switch (tipo)
            {
                case "System.Int32": return Convert.ToInt64(v, Inv);
                case "System.Decimal": return Convert.ToDecimal(v, Inv);
                case "System.DateTime":
                    DateTime d;
                    if (DateTime.TryParse(Convert.ToString(v, Inv), Inv, DateTimeStyles.None, out d))
                        return d.ToString("yyyy-MM-ddTHH:mm:ss", Inv);
                    return Convert.ToString(v, Inv);
                case "System.Byte[]": return Convert.ToBase64String((byte[])v);
                default: return Convert.ToString(v, Inv);
            }
        }

        JObject ExecutaSQLString(SqliteConnection c, JObject req)
        {
            object v = Valor(c, TraduzSQL((string)req["ComandoSQL"]));
            JObject r = Sucesso();
            r["ResultadoSelect"] = v == null || v == DBNull.Value ? "" : Convert.ToString(v, Inv);
            return r;
        }

        JObject ExecutaERetornaID(SqliteConnection c, JObject req)
        {
            Executa(c, TraduzSQL((string)req["ComandoSQL"]));
            JObject r = Sucesso();
            r["NovoId"] = (long)Valor(c, "select last_insert_rowid()");
            return r;
        }

        JObject ExecutaComandos(SqliteConnection c, JObject req)
        {
            using (SqliteTransaction t = c.BeginTransaction())
            {
                foreach (JToken comando in (JArray)req["Comandos"] ?? new JArray())
                {
                    Executa(c, TraduzSQL((string)comando));
                }
                t.Commit();
            }
            return Sucesso();
        }

        JObject BuscaAgendamentos(SqliteConnection c, JObject req)
        {
            long banda = (long?)req["CodigoClienteBanda"] ?? 0;
            long usuario = (long?)req["CodigoUsuario"] ?? 0;
            if ((long)Valor(c, "select count(*) from GER_USUARIO_BANDA where ID_USUARIO = @p0 and ID_BANDA = @p1", usuario, banda) == 0)
                return Erro("Usuário sem acesso à agenda desta banda.");

            JArray agendamentos = new JArray();
            foreach (Dictionary<string, object> a in Linhas(c, "select * from CAD_AGENDA where BANDA = @p0 and coalesce(EXCLUIDO, 'N') <> 'S' order by DATA, AGENDA", banda))
            {
                agendamentos.Add(new JObject
                {
                    ["Agenda"] = (long)a["AGENDA"],
                    ["Banda"] = (long)a["BANDA"],
                    ["Cliente"] = Convert.ToInt64(a["CLIENTE"] ?? 0L, Inv),
                    ["Contrato"] = Convert.ToInt64(a["CONTRATO"] ?? 0L, Inv),
                    ["Data"] = ValorJson(a["DATA"], "System.DateTime"),
                    ["Excluido"] = (string)a["EXCLUIDO"],
                    ["Local"] = (string)a["LOCAL"]
                });
            }
            JObject r = Sucesso();
            r["Agendamentos"] = agendamentos;
            r["ClienteBanda"] = Convert.ToString(Valor(c, "select CLIBANDA from CAD_CLIENTE where CLIENTE = @p0", banda), Inv);
            return r;
        }

        JObject AlteraSenha(SqliteConnection c, JObject req)
        {
            long id = (long)(double)req["IdUsuario"];
            if (!Equals(Valor(c, "select SENHA from GER_USUARIO where ID = @p0", id), (string)req["SenhaAtual"]))
                return Erro("Senha atual não confere.");

            string novoLogin = (string)req["NovoLogin"];
            if (!string.IsNullOrEmpty(novoLogin))
            {
                if ((long)Valor(c, "select count(*) from GER_USUARIO where upper(LOGIN) = upper(@p0) and ID <> @p1", novoLogin, id) > 0)
                    return Erro("Já existe um usuário com este login.");
                Executa(c, "update GER_USUARIO set LOGIN = @p0 where ID = @p1", novoLogin, id);
            }
            // o app manda o hash da senha vazia quando só o login muda
            if ((string)req["NovaSenha"] != CriptografaSenha(""))
                Executa(c, "update GER_USUARIO set SENHA = @p0 where ID = @p1", (string)req["NovaSenha"], id);
            return Sucesso();
        }

        JObject ResetarSenha(SqliteConnection c, JObject req)
        {
            string login = (string)req["Login"] ?? "";
            int n = Executa(c, "update GER_USUARIO set SENHA = @p0 where upper(LOGIN) in (upper(@p1), upper(@p2))",
                (string)req["NovaSenha"], login, login + (string)req["Dominio"]);
            return n == 0 ? Erro("Login não encontrado.") : Sucesso();
        }

        JObject IncluiUsuario(SqliteConnection c, JObject req)
        {
            if ((long)Valor(c, "select count(*) from GER_USUARIO where upper(LOGIN) = upper(@p0)", (string)req["Login"] ?? "") > 0)
                return Erro("Já existe um usuário com este login.");

            DateTime? nascimento = (DateTime?)req["DataNascimento"];
            Executa(c, "insert into FAT_CLIENTE (NOME, CPF_CNPJ, TEL_CELULAR, E_MAIL, DTA_NASCIMENTO, ID_CATEGORIA) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                (string)req["Nome"], (string)req["CPF"], (string)req["Telefone"], (string)req["Email"],
                nascimento == null ? null : nascimento.Value.ToString("yyyy-MM-dd HH:mm:ss", Inv), (long?)req["IdCategoriaCliente"]);
            long cliente = (long)Valor(c, "select last_insert_rowid()");
            long grupo = (long?)req["IdEmpresaGrupo"] ?? 0;
            Executa(c, "insert into GER_USUARIO (LOGIN, SENHA, NOME, E_MAIL, ID_EMPRESA_GRUPO, ID_EMPRESA_PADRAO, ID_CLIENTE, USUARIO_MOBILE, ATIVO) " +
                "values (@p0, @p1, @p2, @p3, @p4, (select min(ID) from GER_EMPRESA where ID_EMPRESA_GRUPO = @p4), @p5, 1, 1)",
                (string)req["Login"], (string)req["Senha"], (string)req["Nome"], (string)req["Email"], grupo, cliente);
            JObject r = Sucesso();
            r["IdResposta"] = (long)Valor(c, "select last_insert_rowid()");
            return r;
        }

        JObject BuscaNotificacoes(SqliteConnection c, JObject req)
        {
            JArray notificacoes = new JArray();
            foreach (Dictionary<string, object> n in Linhas(c, "select * from GER_NOTIFICACAO where (ID_CLIENTE = @p0 or ID_USUARIO = @p1) and DTA_LEITURA is null order by ID",
                (long)(double)req["IdCliente"], (long)(double)req["IdUsuario"]))
            {
                notificacoes.Add(new JObject { ["Id"] = (long)n["ID"], ["Titulo"] = (string)n["TITULO"], ["Mensagem"] = (string)n["MENSAGEM"],
                    ["KM"] = Convert.ToInt64(n["KM"] ?? 0L), ["Chassi"] = (string)n["CHASSI"], ["OrigemNotificacaoInt"] = Convert.ToInt64(n["ORIGEM_NOTIFICACAO"] ?? 0L),
                    ["IdEmpresa"] = Convert.ToInt64(n["ID_EMPRESA"] ?? 0L), ["DataHoraEnvio"] = ValorJson(n["DTA_ENVIO"], "System.DateTime") });
            }
            JObject r = Sucesso();
            r["Notificacoes"] = notificacoes;
            return r;
        }

        // Chat aberto pelo vendedor (IdCliente) ou pelo cliente do app (IdCliente 0: o cliente do usuário)
        JObject ChatNovo(SqliteConnection c, JObject req)
        {
            long usuario = (long)(double)req["IdUsuario"], tomador = (long)(double)req["IdUsuarioTomador"];
            DateTime agora = DateTime.Now;
            Executa(c, "insert into CHAT_CAPA (ID_CLIENTE, ID_EMPRESA, ID_DEPARTAMENTO, ID_USUARIO_TOMADOR, ID_ATENDIMENTO, ASSUNTO, DTA_INICIO, ANDAMENTO, EXCLUIDO_CLIENTE, OCULTAR, ENCERRAMENTO_SOLICITADO) " +
                "values (coalesce(nullif(@p0, 0), (select ID_CLIENTE from GER_USUARIO where ID = @p1)), @p2, @p3, nullif(@p4, 0), nullif(@p5, 0), @p6, @p7, 1, 0, 0, 0)",
                (long)(double)req["IdCliente"], usuario, (long)req["IdEmpresa"], (long)req["IdDepartamento"], tomador, (long)(double)req["IdAtendimento"],
                (string)req["Assunto"], agora.ToString("yyyy-MM-dd HH:mm:ss", Inv));
            JObject r = Sucesso();
            r["IdChat"] = (long)Valor(c, "select last_insert_rowid()");
            r["DataInicio"] = agora.ToString("dd/MM/yyyy HH:mm:ss", Inv);
            r["NomeUsuario"] = (string)Valor(c, "select NOME from GER_USUARIO where ID = @p0", tomador);
            return r;
        }

        // Grava a mensagem no chat e devolve os dados pedidos em BuscaDados
        JObject ChatMensagem(SqliteConnection c, JObject req)
        {
            string agora = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Inv);
            long chat = (long)(double)req["IdChat"], usuario = (long)(double)req["IdUsuario"];
            Executa(c, "insert into CHAT_ITEM (ID_CHAT, ID_USUARIO, MENSAGEM, DTA_MENSAGEM) values (@p0, @p1, @p2, @p3)", chat, usuario, (string)req["Mensagem"], agora);
            JObject r = Sucesso();
            r["IdResposta"] = (long)Valor(c, "select last_insert_rowid()");
            Executa(c, "update CHAT_CAPA set ULTIMA_MENSAGEM = @p0, DTA_ULTIMA_MENSAGEM = @p1, ID_USUARIO_ULTIMA_MENSAGEM = @p2 where ID = @p3", (string)req["Mensagem"], agora, usuario, chat);
            r["RetornoDados"] = RetornaDados(c, (JObject)req["BuscaDados"]);
            return r;
        }

        static JObject Sucesso()
        {
            return new JObject { ["Erro"] = false, ["MensagemErro"] = "", ["SessaoValida"] = true };
        }

        static JObject Erro(string mensagem)
        {
            return new JObject { ["Erro"] = true, ["MensagemErro"] = mensagem, ["SessaoValida"] = true };
        }

        // Literais de data do SQL Server (Utils.DataHoraPSQL/DataPSql) viram literais simples; '+' junto de texto vira '||'.
        static string TraduzSQL(string sql)
        {
            sql = Regex.Replace(sql, @"convert\s*\(\s*(DATETIME|DATE)\s*,\s*('[^']*')\s*,\s*21\s*\)", "$2", RegexOptions.IgnoreCase);
            string[] partes = Regex.Split(sql, "('(?:[^']|'')*')");
            for (int i = 0; i < partes.Length; i += 2)
            {
                if (i > 0) partes[i] = Regex.Replace(partes[i], @"^\s*\+", " ||");
                if (i < partes.Length - 1) partes[i] = Regex.Replace(partes[i], @"\+\s*$", "|| ");
            }
            return string.Concat(partes);
        }

        #endregion

        #region SQLite

        SqliteConnection Abre()
        {
            SqliteConnection c = new SqliteConnection(conexao);
            c.Open();
            c.CreateFunction("CRIPTOGRAFA_SENHA", (string senha) => CriptografaSenha(senha));
            return c;
        }

        static SqliteCommand Comando(SqliteConnection c, string sql, object[] p)
        {
            SqliteCommand cmd = c.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < p.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, p[i] ?? DBNull.Value);
            return cmd;
        }

        static int Executa(SqliteConnection c, string sql, params object[] p)
        {
            using (SqliteCommand cmd = Comando(c, sql, p))
                return cmd.ExecuteNonQuery();
        }

        static object Valor(SqliteConnection c, string sql, params object[] p)
        {
            using (SqliteCommand cmd = Comando(c, sql, p))
                return cmd.ExecuteScalar();
        }

        static List<Dictionary<string, object>> Linhas(SqliteConnection c, string sql, params object[] p)
        {
            List<Dictionary<string, object>> lista = new List<Dictionary<string, object>>();
            using (SqliteCommand cmd = Comando(c, sql, p))
            using (SqliteDataReader dr = cmd.ExecuteReader())
            {
                while (dr.Read())
                {
                    Dictionary<string, object> l = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < dr.FieldCount; i++)
                        l[dr.GetName(i)] = dr.IsDBNull(i) ? null : dr.GetValue(i);
                    lista.Add(l);
                }
            }
            return lista;
        }

        static Dictionary<string, object> Linha(SqliteConnection c, string sql, params object[] p)
        {
            List<Dictionary<string, object>> l = Linhas(c, sql, p);
            return l.Count > 0 ? l[0] : null;
        }

        #endregion

        #region Codificação como Utils (hash, gzip+base64)

        static string Hash(string texto)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in SHA256.HashData(Encoding.UTF8.GetBytes(texto)))
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        static string CriptografaSenha(string senha)
        {
            return Hash("<SENHA_SALT_INICIO>" + senha + "<SENHA_SALT_FIM>");
        }

        static string Comprime(string texto)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipOutputStream gz = new GZipOutputStream(ms))
                {
                    byte[] b = Encoding.UTF8.GetBytes(texto);
                    gz.Write(b, 0, b.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        static string Descomprime(string base64)
        {
            using (GZipInputStream gz = new GZipInputStream(new MemoryStream(Convert.FromBase64String(base64))))
            using (StreamReader sr = new StreamReader(gz, Encoding.UTF8))
                return sr.ReadToEnd();
        }

        #endregion

        #region S3

        // Objeto S3 em estilo de caminho (/<bucket>/<chave>), guardado como arquivo em <pastaDados>/s3/<bucket>/<chave>.
        void AtendeS3(HttpListenerContext ctx, string caminho)
        {
            // Reads only path-style addresses, bucket then key, and ignores both the Host header
            // and the query string. S3 also accepts virtual-hosted addresses, with the bucket in
            // the host name, and relies on query parameters such as uploadId and partNumber. So a
            // multipart part PUT here overwrites the whole file with that one part.
            string relativo = Uri.UnescapeDataString(caminho.TrimStart('/'));
            string raiz = Path.Combine(pastaDados, "s3");
            // Keys become file paths. Dot segments collapse, and a key cannot be stored alongside
            // a longer key under it, such as a and a/c, because one needs a file and the other a
            // folder of the same name. On a case-insensitive file system, keys that differ only in
            // case share one file. S3 treats keys as opaque, case-sensitive strings.
            string arquivo = Path.GetFullPath(Path.Combine(raiz, relativo));
            // A path with no key, such as /fotos, or one that resolves outside the s3 folder gets
            // 400 with an empty body. S3 serves bucket-level requests such as listing and answers
            // errors with XML documents.
            if (relativo.IndexOf('/') <= 0 || !arquivo.StartsWith(raiz + Path.DirectorySeparatorChar))
            {
                Responde(ctx, 400, new byte[0]);
                return;
            }

            // No signature, credentials or bucket existence are checked, and any bucket name
            // becomes a folder on the first PUT. S3 refuses unsigned writes to a private bucket
            // and answers NoSuchBucket for a missing one.
            if (ctx.Request.HttpMethod == "PUT")
            {
                byte[] corpo = LeCorpo(ctx.Request);
                string conteudo = ctx.Request.Headers["x-amz-content-sha256"] ?? "";
                if (conteudo.StartsWith("STREAMING-") || (ctx.Request.Headers["Content-Encoding"] ?? "").Contains("aws-chunked"))
                    corpo = DecodificaAwsChunked(corpo);
                Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
                File.WriteAllBytes(arquivo, corpo);
                ctx.Response.Headers["ETag"] = "\"" + Convert.ToHexString(MD5.HashData(corpo)).ToLowerInvariant() + "\"";
                Responde(ctx, 200, new byte[0]);
            }
            else if (ctx.Request.HttpMethod == "DELETE")
            {
                File.Delete(arquivo);
                Responde(ctx, 204, new byte[0]);
            }
            else
            {
                // Every other method, GET and HEAD included, gets 405, so an object cannot be read
                // back or inspected over HTTP as S3 allows. POST, which S3 uses to start and
                // complete multipart uploads, is refused too.
                Responde(ctx, 405, new byte[0]);
            }
        }

        /// <summary>
        /// Keeps only the chunk data and checks nothing. Example: 5;chunk-signature=X, CRLF, hello,
        /// CRLF, then 0;chunk-signature=Y gives hello, because the hex size 5 copies five bytes
        /// after the header's CRLF and pos then skips those bytes and their CRLF. S3 verifies each
        /// chunk signature and any checksum trailer after the zero-size chunk, which this code
        /// never reads.
        /// </summary>
        static byte[] DecodificaAwsChunked(byte[] b)
        {
            MemoryStream saida = new MemoryStream();
            int pos = 0;
            while (pos < b.Length)
            {
                int fim = pos;
                while (fim < b.Length - 1 && !(b[fim] == '\r' && b[fim + 1] == '\n')) fim++;
                int tamanho = Convert.ToInt32(Encoding.ASCII.GetString(b, pos, fim - pos).Split(';')[0].Trim(), 16);
                if (tamanho == 0) break;
                saida.Write(b, fim + 2, tamanho);
                pos = fim + 2 + tamanho + 2;
            }
            return saida.ToArray();
        }

        #endregion
    }
}

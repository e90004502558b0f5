/*
 * Keeps the signed-in user's session settings and acts as the app's gateway to the remote
 * services. The settings live in a TConfigMobile that is stored as JSON in Android shared
 * preferences. Most remote methods reload it first, build a typed request carrying user and
 * session fields, and send it through HttpExecute. HttpExecute serializes, signs and compresses
 * the request, picks a base URL from localServicos, and logs in again once if the server reports
 * an invalid session. Refresh methods copy the returned rows into the local SQLite database by
 * deleting and reinserting inside one transaction. Failures are reported through lcMensagemErro,
 * which getMensagemErro reads once and clears, and static locks serialize settings I/O, login and
 * lead/chat refreshes across instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Dynamic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Data.SqlClient;
using Mono.Data.Sqlite;
using Plugin.InputKit.Shared.Controls;
using Android.Content;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace Componentes
{
    /// <summary>
    /// Each instance is bound to one page and one module, but every instance of the same domain
    /// shares the same preference file, the same local database and the static locks. State written
    /// by one instance is seen by another only after it calls CarregaGravaConfiguracoes(CARREGAR).
    /// </summary>
    public class Aplicacao
    {

        #region descricao

        /// <summary>
        /// Chooses the base URL in HttpExecute: LOCAL_PRINCIPAL uses Configuracoes.UrlServicos and
        /// LOCAL_DMS uses Configuracoes.UrlServicosDMS, and either falls back to
        /// VariaveisLocais.UrlServicos() when empty. Several methods switch it for a single call
        /// and then restore it, so its value outside those calls is the one given to the
        /// constructor.
        /// </summary>
        private TTipoLocalServicos localServicos;

        /// <summary>
        /// DominioLogin from this object names the preference file and the local database, and is
        /// appended to the login in modules other than Geral.
        /// </summary>
        public TConfigApp configApp;        
        public TModuloApp Modulo;        
        public ExtendedContentPage page = null;
        public Utils ut = null;
        /// <summary>
        /// Set only by CarregaEmpresaRevendaPreferencia from the local GER_EMPRESA row of the
        /// preferred store, and zero until that call succeeds.
        /// </summary>
        public int EmpresaDMSPreferencia = 0;
        public int RevendaDMSPreferencia = 0;

        /// <summary>
        /// Time of the last click accepted by ValidClick, compared only when the next click comes
        /// from the same origin stored in ultimaOrigemClick.
        /// </summary>
        private DateTime mLastClickTime;

        //Acompanhamento de resultado de login
        private string lcMensagemErro = "";

        /// <summary>
        /// Starts as an empty object, so reads never see null even when the constructor's load
        /// returns early because the Android context is missing.
        /// </summary>
        public TConfigMobile Configuracoes = new TConfigMobile();
        /// <summary>
        /// Origin string of the last accepted click, and it is empty until the first accepted
        /// click.
        /// </summary>
        private string ultimaOrigemClick = "";

        /// <summary>
        /// Uses the main service location, so requests go to Configuracoes.UrlServicos (or the
        /// default URL) and session checks stay on.
        /// </summary>
        public Aplicacao(ExtendedContentPage _page, TModuloApp mod) : this(_page, mod, TTipoLocalServicos.LOCAL_PRINCIPAL)
        {

        }

        /// <summary>
        /// The order of the steps matters: configApp must be read before the settings are loaded,
        /// because the preference file name contains configApp.DominioLogin, and ut must exist
        /// because loading deserializes through ut.FromJson.
        /// </summary>
        public Aplicacao(ExtendedContentPage _page, TModuloApp mod, TTipoLocalServicos lcServicos)
        {
            VariaveisLocais variaveisLocais;

            // Clears the app-wide LOGANDO flag, which EfetuaLogin raises only while it talks to
            // the login service.
            Application.Current.Properties["LOGANDO"] = false;

            //Instancia as variáveis locais            
            variaveisLocais = new VariaveisLocais();
            page = _page;
            Modulo = mod;

            // The configuration comes from VariaveisLocais, whose instance is used only here and
            // is not kept.
            this.configApp = variaveisLocais.buscaConfigApp();
            this.localServicos = lcServicos;
            ut = new Utils(page);

            // Fills Configuracoes from preferences right away, so SessionId, URLs and time zone
            // are ready before the first call.
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

        }

        /// <summary>
        /// Moves a server time to device time by the whole-hour difference from
        /// getDiferencaHorasFuso. For example, if Utils.FusoHorarioAtual() gives -3 and
        /// Configuracoes.FusoHorario is -2, the delta is -1 and 10:00 becomes 09:00.
        /// </summary>
        public DateTime ConverteHoraLocal(DateTime dt)
        {
            int delta;
            delta = getDiferencaHorasFuso();
            return dt.AddHours(delta);
        }

        /// <summary>
        /// Same shift as the DateTime overload after Convert.ToDateTime, which throws for values
        /// that cannot be converted and turns a null object into DateTime.MinValue.
        /// </summary>
        public DateTime ConverteHoraLocal(object dt)
        {
            int delta;
            delta = getDiferencaHorasFuso();
            return Convert.ToDateTime(dt).AddHours(delta);
        }

        /// <summary>
        /// Converts a "dd/MM/yyyy HH:mm:ss" text from server time to device time and returns it in
        /// the same format. For example, with a delta of -1, "05/03/2024 10:00:00" becomes
        /// "05/03/2024 09:00:00".
        /// </summary>
        public string ConverteStringDataHoraLocal(string dt)
        {
            DateTime lcData;

            // Null or empty input is returned as given, without parsing.
            if (Utils.StringEmpty(dt)){
                return dt;
            }
            
            // If ut.StringToDate cannot parse the text and yields null, .Value throws
            // InvalidOperationException, so the input must match the format exactly.
            lcData = ut.StringToDate(dt, "dd/MM/yyyy HH:mm:ss").Value;
            lcData = ConverteHoraLocal(lcData);

            return ut.dateToString(lcData, "dd/MM/yyyy HH:mm:ss");
        }

        /// <summary>
        /// Builds a SELECT-list expression that shows a date column in device time, using the SQL
        /// Server DATEADD syntax of the remote database.
        /// </summary>
        public string SQLColunaDataLocal(string nomeColuna, string alias)
        {
            long delta;
            string retorno;

            delta = getDiferencaHorasFuso();
            // A zero delta needs no function, so the column is used as it is. For example,
            // ("DTA","DTA") gives "DTA" and ("A.DTA","DTA") gives "A.DTA DTA".
            if (delta == 0)
            {
                retorno = nomeColuna;

                if (!nomeColuna.Equals(alias))
                {
                    retorno += " " + alias;
                }

            }else
            {
                // For example, a delta of -1 with ("A.DTA","DTA") gives "DATEADD(hour,-1,A.DTA)
                // DTA", and the alias is always added here even when it equals the column.
                retorno = "DATEADD(hour," + delta.ToString() + "," + nomeColuna + ") " + alias;
            }
            

            return retorno;
        }

        /// <summary>
        /// These locks are static, so they serialize across every Aplicacao instance in the
        /// process. LockLogin guards EfetuaLogin's network section, LockLeads guards
        /// AtualizaChatCapa and AtualizaLeadsCapa, and LockConfiguracoes guards each single
        /// preference read or write.
        /// </summary>
        private static object LockLogin = new object();
        private static object LockLeads = new object();
        private static object LockConfiguracoes = new object();
        private static object LockMensagemPendente = new object();

        #endregion

        #region Configurações Gerais
        /// <summary>
        /// Synchronizes Configuracoes with shared preferences in either direction. The lock covers
        /// one load or one save, not a load-modify-save sequence, so callers that change settings
        /// reload first to work on the newest copy and then save.
        /// </summary>
        public void CarregaGravaConfiguracoes(TTipoConfiguracao operacao)
        {
            string retorno;

            // Monitor locks are re-entrant, so the same thread can call this again from a nested
            // path without deadlocking.
            lock (LockConfiguracoes)
            {

                // A load replaces the whole in-memory object, so unsaved changes made to
                // Configuracoes before this call are lost.
                if (operacao == TTipoConfiguracao.CARREGAR)
                {

                    // Without an Android context the load is skipped and the current Configuracoes
                    // stays as it is.
                    if (Android.App.Application.Context == null)
                    {
                        return;
                    }

                    // There is one private preference file per login domain, so apps or instances
                    // with different DominioLogin values keep separate settings.
                    ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("JALVAVEX" + configApp.DominioLogin, FileCreationMode.Private);
                    retorno = prefs.GetString("CONFIG", null);

                    // A missing or empty "CONFIG" entry leaves the in-memory settings unchanged
                    // instead of resetting them.
                    if (!Utils.StringEmpty(retorno))
                    {
                        try
                        {
                            // Invalid JSON resets the settings to defaults and reports the failure
                            // to the remote log through GravaLog, which makes a network call while
                            // this lock is held.
                            this.Configuracoes = ut.FromJson<TConfigMobile>(retorno);
                        }
                        catch
                        {
                            this.Configuracoes = new TConfigMobile();

                            GravaLog("iOS - falha ao ler configurações JSON.");
                        }

                    }

                    // Guards against deserialization that succeeds but yields null, for example
                    // when the stored text is the JSON literal null.
                    if (this.Configuracoes == null)
                    {
                        this.Configuracoes = new TConfigMobile();
                    }

                }
                else
                {
                    // A save writes the entire current object, so it also stores any field that
                    // was changed in memory since the last load.
                    retorno = ut.ToJson(this.Configuracoes);

                    ISharedPreferences preferencias = Android.App.Application.Context.GetSharedPreferences("JALVAVEX" + configApp.DominioLogin, FileCreationMode.Private);
                    ISharedPreferencesEditor editPreferencias = preferencias.Edit();
                    editPreferencias.PutString("CONFIG", retorno);
                    // Commit writes synchronously, so the stored JSON is up to date when this
                    // method returns.
                    editPreferencias.Commit();
                }


            }
                
        }

        #endregion

        #region monta comandos


        /// <summary>
        /// Builds the SQL for the lead list, filtered by the companies checked in the saved state
        /// of the "actLeadsPrincipal" screen. It creates one CheckBox per local GER_EMPRESA row
        /// only to receive that saved state, and the boxes are never displayed. With sumario it
        /// returns a count query, otherwise a full select.
        /// </summary>
        public string MontaComandoLeads(bool sumario, DBLocalOperacoes dbOperacoes)
        {
            string cmdSql;
            ERPDataTable dt;
            List<object> itens = new List<object>();
            List<string> empresas;


            // Reads through the caller's DBLocalOperacoes, which this method does not close.
            cmdSql = "select * from GER_EMPRESA order by EMPRESA_DMS, REVENDA_DMS";
            dt = dbOperacoes.BuscaDados(cmdSql);
            dt.ColunaToString = "NOME";

            foreach (ERPDataRow dr in dt.Rows)
            {

                string lcCodigoEmpresa;
                CheckBox chk;

                // Display code is EMPRESA_DMS and REVENDA_DMS joined by a dot, so company 1 with
                // store 2 shows as "1.2 <NOME>".
                lcCodigoEmpresa = dr.AsString("EMPRESA_DMS") + "." + dr.AsString("REVENDA_DMS");

                // CommandParameter holds the row's ID_ARQUIVO, which is both the key
                // CarregaConfiguracoes matches against and the id used in the ID_EMPRESA filter.
                chk = new CheckBox();
                chk.Text = lcCodigoEmpresa + " " + dr.AsString("NOME");
                chk.CommandParameter = dr.AsString("ID_ARQUIVO");
                chk.Type = CheckBox.CheckType.Circle;
                chk.FontFamily = "Roboto-Regular";
                chk.TextFontSize = 15;

                itens.Add(chk);
            }

            // Restores IsChecked from GER_DEFAULT by matching each saved NomeParametro to a
            // CheckBox's CommandParameter. Boxes with no saved entry keep their initial state.
            CarregaConfiguracoes("actLeadsPrincipal", itens);

            // Collects the ID_ARQUIVO values of the checked boxes, in GER_EMPRESA order.
            empresas = new List<string>();
            foreach (object o in itens)
            {
                if (o is CheckBox)
                {
                    CheckBox chk = (CheckBox)o;
                    if (chk.IsChecked)
                    {
                        empresas.Add(chk.CommandParameter.ToString());
                    }
                }
            }




            // Summary mode counts leads that have a pending message or that no user has taken yet.
            cmdSql = "select count(*) from LEAD_CAPA where (MENSAGEM_PENDENTE = 1 or ID_USUARIO_TOMADOR is null) ";


            if (!sumario)
            {
                // "ID = ID" is always true and exists only so that the company filter below can
                // always start with " and ".
                cmdSql = "select * from LEAD_CAPA where ID = ID ";
            }

            // If no company is checked, no filter is added and every lead is included.
            if (empresas.Count > 0)
            {
                // For example, checked ids 3 and 7 give " and ID_EMPRESA in (3,7)".
                cmdSql += " and ID_EMPRESA in (" + String.Join(",", empresas) + ")";
            }

            // Only the full list is ordered, by company, store and then ORDEM descending.
            if (!sumario)
            {
                cmdSql += " order by EMPRESA_DMS, REVENDA_DMS, ordem desc ";
            }

            return cmdSql;
        }
        #endregion

        #region utilitários





        /// <summary>
        /// Returns device zone minus configured server zone, in whole hours. A result of 0 means
        /// both clocks agree, and it is the value every local/server time conversion in this class
        /// adds or subtracts.
        /// </summary>
        public int getDiferencaHorasFuso()
        {
            int lcFusoHorario, resultado;

            lcFusoHorario = Convert.ToInt32(Configuracoes.FusoHorario);
            // For example, FusoHorarioAtual() = -3 and FusoHorario = -3 give 0, while -3 and 0
            // give -3.
            resultado = Convert.ToInt32(Utils.FusoHorarioAtual()) - lcFusoHorario;
            return resultado;
        }

        /// <summary>
        /// Escapes a value for a single-quoted SQL literal by doubling apostrophes, so O'Neil
        /// becomes O''Neil.
        /// </summary>
        private static string EscapaSQL(string valor)
        {
            if (valor == null)
            {
                return null;
            }

            // A null value stays null, and when it is concatenated into the SQL text it adds
            // nothing, which produces the literal ''.
            return valor.Replace("'", "''");
        }
        #endregion

        #region Componentes visuais

        /// <summary>
        /// Uses a one-second window for repeated clicks from the same origin.
        /// </summary>
        public bool ValidClick(string origemClick)
        {

            return ValidClick(origemClick, 1000);

        }

        /// <summary>
        /// Click debouncer: returns false only when the same origin repeats within ms of the last
        /// accepted click. A rejected click does not move the timestamp. For example, with 1000 ms,
        /// "btnA" at 0 ms is accepted, at 400 ms rejected, and at 1100 ms accepted.
        /// </summary>
        public bool ValidClick(string origemClick, int ms)
        {
            TimeSpan ts;

            // A different origin skips the time test entirely, so alternating between two buttons
            // is never blocked.
            if (ut.IsEqual(origemClick, ultimaOrigemClick))
            {
                ts = DateTime.Now.Subtract(mLastClickTime);

                // The comparison is strict, so a repeat exactly ms milliseconds later is accepted.
                if (ts.TotalMilliseconds < ms)
                {
                    return false;
                }
            }


            // Only accepted clicks reach this point and restart the window.
            ultimaOrigemClick = origemClick;

            mLastClickTime = DateTime.Now;

            return true;


        }

        #endregion

        #region busca dados remotos


        /// <summary>
        /// Checks the permission against the in-memory Configuracoes without reloading it, so it
        /// reflects the last load or login in this instance.
        /// </summary>
        public bool PermissaoFuncao(TDicFuncao idFuncao, bool Grupo)
        {
            return AplicacaoUtils.PermissaoFuncao(Configuracoes, idFuncao, Grupo);
        }

        /// <summary>
        /// Chat notification ids carry the prefix "2-", for example chat 15 becomes "2-15".
        /// </summary>
        public void RemoveNotificacaoChat(string idChat)
        {
            RemoveNotificacao("2-" + idChat);
        }

        /// <summary>
        /// Delivery-schedule notification ids carry the prefix "6-".
        /// </summary>
        public void RemoveNotificacaoAgendaEntrega(string idAgendamento)
        {
            RemoveNotificacao("6-" + idAgendamento);
        }

        private void RemoveNotificacao(string notificationId)
        {

        }

        public void HideKeyboard()
        {
        }


        /// <summary>
        /// Logs in, or reuses a login made less than 60 minutes ago with the same app version. On
        /// success it saves the server's user, company and URL data and refreshes the local master
        /// tables for the module. An empty login reuses the stored Login and Senha, which is how
        /// HttpExecute logs in again after an invalid session. It returns false when there is no
        /// response, the login is refused, or the version is outdated, and the reason can be read
        /// with getMensagemErro.
        /// </summary>
        public bool EfetuaLogin(string login, string senha)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);
            string lcVersaoApp;

            // VersionName of the installed package. It is compared with the version saved at the
            // last login and sent to the server.
            lcVersaoApp = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationContext.PackageName, 0).VersionName;

            
            // Fast path without the lock: an active login stamped less than an hour ago with the
            // same version returns true with no request.
            if (Configuracoes.LoginAtivo && !Utils.StringEmpty(Configuracoes.DataHoraUltimoLoginStr))
            {
                DateTime lcDataHoraUltimoLogin = ut.StringToDate(Configuracoes.DataHoraUltimoLoginStr, "dd/MM/yyyy HH:mm:ss").Value;
                // For example, a last login at 10:15 checked at 11:10 gives 55 minutes and is
                // reused, while 11:20 gives 65 and goes on to a real login.
                if (ut.MinutosEntreDatas(lcDataHoraUltimoLogin, ut.DataHoraAtual()) < 60 && ut.IsEqual(lcVersaoApp, Configuracoes.VersaoApp))
                {
                    return true;
                }
            }

            // Raised before waiting on the lock and lowered on each return path inside it.
            Application.Current.Properties["LOGANDO"] = true;

            // Serializes logins across every instance, so concurrent callers make one request
            // while the others wait and then reuse its result through the check below.
            lock (LockLogin)
            {


                TLogin logar;
                TResultadoLogin resultLogin;
                string resultado;





                // Reloads after getting the lock because another thread may have just logged in
                // and saved a fresh session while this one waited.
                CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);


                DataBase db;
                db = new DataBase(this.configApp.DominioLogin, Modulo);
                db.close();


                // Same 60-minute and version test as the fast path, this time on the freshly
                // loaded settings. If it fails, the login is marked inactive before a new request.
                if (Configuracoes.LoginAtivo)
                {
                    if (!Utils.StringEmpty(Configuracoes.DataHoraUltimoLoginStr))
                    {

                        DateTime lcDataHoraUltimoLogin = ut.StringToDate(Configuracoes.DataHoraUltimoLoginStr, "dd/MM/yyyy HH:mm:ss").Value;
                        if (ut.MinutosEntreDatas(lcDataHoraUltimoLogin, ut.DataHoraAtual()) < 60)
                        {
                            if (ut.IsEqual(lcVersaoApp, Configuracoes.VersaoApp))
                            {
                                Application.Current.Properties["LOGANDO"] = false;
                                return true;
                            }
                            else
                            {
                                LimpaLogin();
                            }
                        }
                        else
                        {
                            LimpaLogin();
                        }

                    }
                    else
                    {
                        LimpaLogin();
                    }

                }


                // A non-empty login replaces the stored credentials before the request, and they
                // are saved with the rest of the settings once the response has been parsed.
                if (!Utils.StringEmpty(login))
                {
                    Configuracoes.Login = login;
                    Configuracoes.Senha = senha;
                }

                if (Utils.StringEmpty(getFirebaseTokenId()))
                {
                    GravaLog("iOS - Efetua Login / erro ao buscar token. LOGIN: " + Configuracoes.Login);
                }

                // The device fields below are fixed values for every Android device.
                logar = new TLogin();
                resultLogin = new TResultadoLogin();

                logar.ComputerName = "Android-001";
                logar.Programa = "Android";
                logar.DeviceName = "Android";
                logar.WindowsUser = "ANDROID_USER";

                logar.VersaoApp = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationContext.PackageName, 0).VersionName;

                // In the Geral module the login is sent without the domain suffix and the numeric
                // version is taken from VersionName starting at its third character. For example,
                // "1.25" gives "25" and so 25. A name shorter than two characters, or one with
                // other non-digits after that point such as "1.2.3", makes the conversion throw.
                if (this.Modulo == TModuloApp.Geral)
                {
                    logar.Login = Configuracoes.Login;
                    logar.LoginClientMobile = true;
                    int lcVersaoAppInt = Convert.ToInt32(lcVersaoApp.Substring(2));
                    logar.VersaoPrograma = lcVersaoAppInt;
                    logar.VersaoApp = logar.VersaoPrograma.ToString();
                }
                else
                {
                    // Other modules send login plus DominioLogin, the domain's company group, a
                    // fixed VersaoPrograma of 2 and the full version name.
                    logar.Login = Configuracoes.Login + this.configApp.DominioLogin;
                    logar.IdEmpresaGrupo = this.configApp.DominioIdEmpresaGrupo;
                    logar.LoginApp = true;
                    logar.VersaoPrograma = 2;
                    logar.VersaoApp = lcVersaoApp;
                }


                // The fixed operating-system code from getSistemaOperacional is sent along with
                // the stored password.
                logar.SistemaOperacional = getSistemaOperacional();
                logar.Senha = Configuracoes.Senha;
                logar.Homologacao = false;
                logar.TokenID = getFirebaseTokenId();
                logar.IdEmpresa = 0;



                // Session validation is off, because a login response must never trigger another
                // login. HttpExecute also always sends this path to the default base URL.
                resultado = HttpExecute("Comandos/Login.ashx", logar, false);


                // No response: the login is marked inactive and saved, so the next call makes a
                // fresh attempt instead of using the fast path.
                if (resultado == null)
                {
                    CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);
                    Configuracoes.LoginAtivo = false;
                    Configuracoes.DataHoraUltimoLoginStr = "";
                    CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);

                    Application.Current.Properties["LOGANDO"] = false;

                    return false;
                }
                else
                {


                    // ut.getMensagemErro reports problems from the HTTP layer or JSON parsing, and
                    // the server's own verdict is checked only when it is empty.
                    resultLogin = ut.FromJson<TResultadoLogin>(resultado);
                    lcMensagemErro = ut.getMensagemErro();
                    if (lcMensagemErro == "")
                    {
                        // A refused login also forgets the stored login, so a later
                        // EfetuaLogin("","") sends no user name.
                        if (!resultLogin.LoginAutorizado)
                        {
                            lcMensagemErro = resultLogin.MensagemErro;

                            Configuracoes.Login = null;
                            Configuracoes.LoginAtivo = false;
                            Configuracoes.DataHoraUltimoLoginStr = "";
                        }
                        else
                        {
                            // The credentials were accepted but the app version is outdated, so
                            // the login stays inactive and the caller gets false with an upgrade
                            // message.
                            if (!resultLogin.VersaoOk)
                            {
                                lcMensagemErro = "Existe uma versão mais atualizada deste aplicativo.";

                                Configuracoes.LoginAtivo = false;
                                Configuracoes.DataHoraUltimoLoginStr = "";
                            }
                            else
                            {

                                // On success every session, company, URL, S3 and permission field
                                // is copied from the server reply. A later CARREGAR in the same
                                // instance before the save below would discard these values.
                                Configuracoes.TokenId = getFirebaseTokenId();
                                Configuracoes.LoginAtivo = true;
                                Configuracoes.VersaoApp = lcVersaoApp;
                                Configuracoes.DominioGrupo = resultLogin.DominioGrupo;
                                Configuracoes.IdGrupo = resultLogin.IdGrupo;
                                Configuracoes.EmailEnderecoUsuario = resultLogin.EmailEnderecoUsuario;
                                Configuracoes.EmailUsuarioLogin = resultLogin.EmailUsuarioLogin;
                                Configuracoes.EmailUsuarioSenha = resultLogin.EmailUsuarioSenha;
                                Configuracoes.Filiais = resultLogin.Filiais;
                                Configuracoes.FusoHorario = resultLogin.FusoHorario;
                                Configuracoes.S3BucketName = resultLogin.S3BucketName;
                                Configuracoes.S3ExternalFolder = resultLogin.S3ExternalFolder;
                                Configuracoes.IdEmpresaGrupo = resultLogin.IdEmpresaGrupo;
                                Configuracoes.IdEmpresaPreferencia = resultLogin.IdEmpresaPreferencia;
                                Configuracoes.FuncoesUsuario = resultLogin.FuncoesUsuario;
                                Configuracoes.FuncoesGrupo = resultLogin.FuncoesGrupo;
                                Configuracoes.NomeUsuario = resultLogin.NomeUsuario;
                                Configuracoes.KmDesconsiderar = resultLogin.KmDesconsiderar;
                                // This timestamp, in "dd/MM/yyyy HH:mm:ss", is what the 60-minute
                                // reuse test parses on later calls.
                                Configuracoes.DataHoraUltimoLoginStr = ut.dateToString(ut.DataHoraAtual(), "dd/MM/yyyy HH:mm:ss");
                                Configuracoes.EmpresaPadraoDMS = resultLogin.EmpresaPadraoDMS;
                                Configuracoes.RevendaPadraoDMS = resultLogin.RevendaPadraoDMS;
                                Configuracoes.IdClienteUsuario = resultLogin.IdClienteUsuario;
                                Configuracoes.IdClienteDMS = resultLogin.IdClienteDMS;
                                Configuracoes.UrlServicos = resultLogin.UrlServicos;
                                Configuracoes.UrlServicosDMS = resultLogin.UrlServicosDMS;
                                Configuracoes.IdUsuario = resultLogin.IdUsuario;
                                Configuracoes.SessionId = resultLogin.SessionId;
                                Configuracoes.BDCode = resultLogin.BancoDados;
                                Configuracoes.LogAtivo = resultLogin.LogAtivo;
                                Configuracoes.IntegracaoExterna = resultLogin.IntegracaoExterna;
                                Configuracoes.AtualizaCadastroDMS = resultLogin.AtualizaCadastroDMS;
                                Configuracoes.MostraHistoricoGarantia = resultLogin.MostraHistoricoGarantia;
                                Configuracoes.CategoriasOsExibir = resultLogin.CategoriasOsExibir;
                                Configuracoes.IdEmpresaPadrao = resultLogin.IdEmpresaPadrao;
                                Configuracoes.Marca = resultLogin.Marca;
                                Configuracoes.S3User = resultLogin.S3User;
                                Configuracoes.S3Password = resultLogin.S3Password;
                                Configuracoes.IdDepartamento = resultLogin.IdDepartamento;
                                Configuracoes.CodigoDMS = resultLogin.CodigoDMS;
                                Configuracoes.QtdParcelasOficina = resultLogin.QtdParcelasOficina;
                                Configuracoes.ValorParcelaMinima = resultLogin.ValorParcelaMinima;
                                Configuracoes.URLRadio = resultLogin.URLRadio;

                                // In Geral the preferred store is always the server's default
                                // store, and any preference sent by the server is replaced.
                                if (Modulo == TModuloApp.Geral)
                                {
                                    Configuracoes.IdEmpresaPreferencia = Configuracoes.IdEmpresaPadrao;
                                }

                                //Lista de empresas liberadas para os dados gerais
                                List<string> lstEmpresas = new List<string>();
                                // Joins the allowed company ids for AtualizaDadosGerais's IN
                                // clause, so companies 4 and 9 give "4,9". A null Filiais list
                                // would throw here.
                                foreach (TFilial f in Configuracoes.Filiais)
                                {
                                    lstEmpresas.Add(f.IdEmpresa.ToString());
                                }
                                
                                Configuracoes.ListaEmpresas = String.Join(",", lstEmpresas);
                                
                                
                            }
                        }
                    }

                    // Saved on every parsed response, successful or not, so refused logins and
                    // version failures are also stored as inactive.
                    CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);

                    Application.Current.Properties["LOGANDO"] = false;

                    // Local master data is refreshed only after a full success, and still inside
                    // LockLogin, so other logins wait for it.
                    if (resultLogin.LoginAutorizado && resultLogin.VersaoOk)
                    {
                        if (this.Modulo == TModuloApp.ClienteFinal)
                        {
                            AtualizaDadosGeraisConcessionaria();
                        }

                        if (this.Modulo == TModuloApp.Geral)
                        {
                            AtualizaDadosGerais();
                        }
                    }

                    // True only when the login was authorized and the version accepted.
                    return resultLogin.LoginAutorizado && resultLogin.VersaoOk;


                }


            }
        }

        /// <summary>
        /// Maps the one-letter database code from login to an engine: "O" is Oracle, "F" is
        /// Firebird, and "S", null or any other value is SQL Server.
        /// </summary>
        public TTipoBanco BancoDadosDMS()
        {
            if (Configuracoes.BDCode == null)
            {
                return TTipoBanco.SQLSERVER;
            }

            if (Configuracoes.BDCode == "O")
            {
                return TTipoBanco.ORACLE;
            }
            else if (Configuracoes.BDCode == "S")
            {
                return TTipoBanco.SQLSERVER;
            }
            else if (Configuracoes.BDCode == "F")
            {
                return TTipoBanco.FIREBIRD;
            }
            else
            {
                return TTipoBanco.SQLSERVER;
            }
        }

      
        public bool NotificacoesAtivas()
        {
            return true;
        }

        /// <summary>
        /// Writes an unsent lead message to local LEAD_ITEM with PENDENTE = 1 so it can be shown
        /// before the server confirms it. LeadMensagem deletes the pending rows of that chat after
        /// sending.
        /// </summary>
        public void GravaLeadMensagemLocal(double idChat,  string  mensagem, int tipo, double idArquivo)
        {
            ContentValuesProp bdAux;
            DataBase db;
            DBLocalOperacoes dbo;

            bdAux = new ContentValuesProp();

            bdAux.put("ID_CHAT", idChat);
            bdAux.put("MENSAGEM", mensagem);
            // The timestamp uses ut.DataHoraAtual(), whereas GravaChatMensagemLocal stores
            // DataHoraServidor().
            bdAux.put("DTA_MENSAGEM", ut.DataHoraAtual());
            bdAux.put("PENDENTE", 1);
            bdAux.put("ID_USUARIO", Configuracoes.IdUsuario);
            bdAux.put("TIPO", tipo);
            // ID_ARQUIVO is written only for a positive attachment id, otherwise the column is
            // left out of the insert.
            if (idArquivo > 0)
            {
                bdAux.put("ID_ARQUIVO",idArquivo);
            }


            db = new DataBase(this.configApp.DominioLogin, Modulo);
            dbo = new DBLocalOperacoes(db);

            dbo.insert("LEAD_ITEM", null, bdAux);

            db.close();
        }

        /// <summary>
        /// Refreshes the customer-app master data: companies, the user's client record, stock, chat
        /// departments, hidden customer categories and schedules. It fetches them in a single
        /// BuscaDados request and replaces the local tables in one transaction. It returns true
        /// only if the request succeeded and at least one company came back, and in any other case
        /// the local tables are left untouched.
        /// </summary>
        private bool AtualizaDadosGeraisConcessionaria()
        {
            bool lcResultado;
            ERPDataTable[] listaCds;
            string[] listaSQL;
            DataBase db;

            lcResultado = false;
            // listaSQL[i] is run on the server and its rows go into listaCds[i], so adding a query
            // means enlarging both arrays and keeping the indexes aligned.
            listaCds = new ERPDataTable[6];
            listaSQL = new string[6];

            ERPDataTable cmdEmpresa = new ERPDataTable(this.Modulo);
            listaCds[0] = cmdEmpresa;
            // Remote query in the server's SQL dialect (+ concatenation), limited to active
            // companies of the logged-in group. B.ID is returned as ID_ARQUIVO, the column that
            // local lookups in MontaComandoLeads, AtualizaAgendaOficinaDMS and
            // CarregaEmpresaRevendaPreferencia match on.
            string cmdSql = "select B.EMPRESA_DMS, " +
                "       B.REVENDA_DMS, " +
                "       B.NOME, " +
                "       C.LOGRADOURO + ', ' + C.NUMERO  + ' ' + coalesce(C.COMPLEMENTO,'') ENDERECO, " +
                "       D.NOME + ' - ' + D.UF NOME_CIDADE, " +
                "       C.CEP, " +
                "       C.TEL_RESIDENCIAL, " +
                "       B.DISPONIVEL_AGENDAMENTOS, " +
                "       B.ID ID_ARQUIVO, " +
                "       B.LISTA_EMPRESAS_FILTRO, " +
                "       B.ID_EMPRESA_GRUPO, " +
                "       B.VERSAO_FOTO " +
                "  from GER_EMPRESA B, FAT_CLIENTE C, GER_CIDADE D " +
                " where B.ID_EMPRESA_GRUPO = " + Configuracoes.IdEmpresaGrupo.ToString() +
                "   and B.ID_CLIENTE = C.ID " +
                "    and C.ID_CIDADE = D.ID " +
                "    and B.ATIVO = 1 order by B.EMPRESA_DMS, B.REVENDA_DMS ";
            listaSQL[0] = cmdSql;






            // The client query comes from Utils, and only its first row is stored locally.
            ERPDataTable cmdCliente = new ERPDataTable(this.Modulo);
            listaCds[1] = cmdCliente;
            cmdSql = ut.MontaSelectFatCliente(Configuracoes.IdClienteUsuario);
            listaSQL[1] = cmdSql;





            //Estoque
            ERPDataTable cmdEstoque = new ERPDataTable(this.Modulo);
            listaCds[2] = cmdEstoque;
            // Stock items whose group has TIPO_PECA = 0 and belongs to any company group of the
            // user's IdGrupo, sorted by description.
            cmdSql = "select A.ID, " +
                "        A.ITEM_COD_PUB, " +
                "        A.DESCRICAO, " +
                "        B.DESCRICAO DESCRICAO_GRUPO, " +
                "       A.PRECO, " +
                "       A.QTD_MINIMA, " +
                "       B.ID_EMPRESA_GRUPO " +
                "  from ITEM_ESTOQUE A, ITEM_GRUPO B, GER_EMPRESA_GRUPO C " +
                " where A.ID_GRUPO = B.ID " +
                "   and B.TIPO_PECA = 0 " +
                "   and B.ID_EMPRESA_GRUPO = C.ID " +
                "   and C.ID_GRUPO = " + Configuracoes.IdGrupo.ToString() + " order by A.DESCRICAO ";

            listaSQL[2] = cmdSql;




            //Departamentos
            ERPDataTable cmdDepartamento = new ERPDataTable(this.Modulo);
            listaCds[3] = cmdDepartamento;

            // Chat-enabled active departments linked to active companies of the app's domain
            // group, which uses configApp.DominioIdEmpresaGrupo rather than the login's group. The
            // GROUP BY removes the duplicate rows produced when a department has several user
            // links.
            cmdSql = "select A.ID_DEPARTAMENTO, A.ID_EMPRESA, B.DESCRICAO, B.TIPO, "+
                        "B.ID_HORARIO_SEMANA, B.ID_HORARIO_SABADO, B.ID_HORARIO_DOMINGO " +
                     " from GER_DEPARTAMENTO_USUARIO A, GER_DEPARTAMENTO B, GER_EMPRESA C " +
                     " where A.ID_DEPARTAMENTO = B.ID " +
                     "   and A.ID_EMPRESA = C.ID " +
                     "   and B.ATIVO = 1 " +
                     "   and B.DISPONIVEL_CHAT = 1 "+
                     "   and C.ID_EMPRESA_GRUPO = "+this.configApp.DominioIdEmpresaGrupo.ToString() +
                     "   and C.ATIVO = 1 " +
                     " group by  A.ID_DEPARTAMENTO, A.ID_EMPRESA, B.DESCRICAO, B.TIPO, " +
                     "B.ID_HORARIO_SEMANA, B.ID_HORARIO_SABADO, B.ID_HORARIO_DOMINGO " +
                     " order by B.DESCRICAO ";

            listaSQL[3] = cmdSql;


            //Chat ocultar - Categoria de cliente
            ERPDataTable cmdChatOcultarCatCli = new ERPDataTable(this.Modulo);

            listaCds[4] = cmdChatOcultarCatCli;
            // Customer categories marked VISIVEL_APP for the domain group.
            cmdSql = "select ID, DES_CATEGORIA " +
                "  from FAT_CATEGORIA_CLIENTE " +
                " where ID_EMPRESA_GRUPO = " + configApp.DominioIdEmpresaGrupo.ToString() +
                "  and VISIVEL_APP = 1 " +
                "  order by ID ";
            listaSQL[4] = cmdSql;





            //Horários
            ERPDataTable cmdHorario = new ERPDataTable(this.Modulo);

            listaCds[5] = cmdHorario;
            // Schedule rows referenced by GER_DEPARTAMENTO's ID_HORARIO_* columns, read later by
            // MontaTextoExpedienteDepartamento and DepartamentoEmExpediente.
            cmdSql = "select ID, DESCRICAO, HORA1_INI, HORA1_FIM, HORA2_INI, HORA2_FIM " +
                "  from GER_HORARIO " +
                " where ID_EMPRESA_GRUPO = " + configApp.DominioIdEmpresaGrupo.ToString() + " order by ID ";
            listaSQL[5] = cmdSql;



            // All six queries travel in one request. If any step fails, every table is left
            // unfilled and the local data is kept.
            bool result = BuscaDados(listaSQL, listaCds, null, null);

            if (result)
            {
                // An empty company list counts as a failure, so a partial or empty reply does not
                // wipe the local cache.
                if (cmdEmpresa.Count() > 0)
                {
                    lcResultado = true;

                    db = new DataBase(this.configApp.DominioLogin, Modulo);

                    DBLocalOperacoes dbo = new DBLocalOperacoes(db);

                    // If anything throws before Commit, disposing the transaction rolls back the
                    // deletes, so the old data survives.
                    using (SqliteTransaction trans = db.Conexao.BeginTransaction())
                    {

                        // Every target table is emptied first, so a table whose query returned no
                        // rows ends up empty.
                        db.execSQL("delete from GER_EMPRESA", trans);
                        db.execSQL("delete from FAT_CLIENTE", trans);
                        db.execSQL("delete from ITEM_ESTOQUE", trans);
                        db.execSQL("delete from GER_DEPARTAMENTO", trans);
                        db.execSQL("delete from GER_HORARIO", trans);
                        db.execSQL("delete from FAT_CATEGORIA_CLIENTE", trans);

                        // Rows are inserted in server order through dbo.Insert, which maps them by
                        // the result's columns.
                        for (int t = 0; t < cmdEmpresa.Count(); t++)
                        {
                            dbo.Insert(cmdEmpresa.Rows[t], cmdEmpresa.Columns, "GER_EMPRESA", trans);
                        }

                        // Only the first client row is stored, as the user's own record.
                        if (cmdCliente.Count() > 0)
                        {
                            dbo.Insert(cmdCliente.Rows[0], cmdCliente.Columns, "FAT_CLIENTE", trans);
                        }

                        if (cmdEstoque.Count() > 0)
                        {
                            for (int t = 0; t < cmdEstoque.Count(); t++)
                            {
                                dbo.Insert(cmdEstoque.Rows[t], cmdEstoque.Columns, "ITEM_ESTOQUE", trans);
                            }
                        }

                        if (cmdDepartamento.Count() > 0)
                        {
                            for (int t = 0; t < cmdDepartamento.Count(); t++)
                            {
                                dbo.Insert(cmdDepartamento.Rows[t], cmdDepartamento.Columns, "GER_DEPARTAMENTO", trans);
                            }
                        }

                        if (cmdHorario.Count() > 0)
                        {
                            for (int t = 0; t < cmdHorario.Count(); t++)
                            {
                                dbo.Insert(cmdHorario.Rows[t], cmdHorario.Columns, "GER_HORARIO", trans);
                            }
                        }

                        if (cmdChatOcultarCatCli.Count() > 0)
                        {
                            for (int t = 0; t < cmdChatOcultarCatCli.Count(); t++)
                            {
                                dbo.Insert(cmdChatOcultarCatCli.Rows[t], cmdChatOcultarCatCli.Columns, "FAT_CATEGORIA_CLIENTE", trans);
                            }
                        }

                        trans.Commit();

                    }

                    db.close();


                }

            }

            return lcResultado;
        }

     

        /// <summary>
        /// Returns the server's package result object. Transport or parse failures are folded into
        /// it as Erro = true with a message instead of a null or exception. When there is no
        /// response, MensagemErro comes from this class's getMensagemErro, which also clears it.
        /// </summary>
        public TBuscaPacoteResultado BuscaPacote(string operacao, double idPacote, string observacao)
        {

            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TBuscaPacoteResultado res;
            TBuscaPacote r;

            res = new TBuscaPacoteResultado();
            r = new TBuscaPacote();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.Operacao = operacao;
            r.IdPacote = idPacote;
            r.Observacao = observacao;



            resultado = HttpExecute("comandos/BuscaPacote.ashx", r, true);

            // A null reply means HttpExecute got an empty body, and lcMensagemErro then holds
            // whatever the HTTP layer reported.
            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            // The server's own Erro and MensagemErro come through deserialization, and a local
            // parse error overrides them below.
            res = ut.FromJson<TBuscaPacoteResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            // A parse error replaces the result's message, and the field is then left holding that
            // same error.
            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;


        }

        /// <summary>
        /// Sends the check-in values and sketches and returns true only when the server replies
        /// without error. On false, lcMensagemErro holds the transport, parse or server message for
        /// getMensagemErro. The same reply handling is repeated by the bool methods that follow.
        /// </summary>
        public bool AtualizaCheckin(double idCheckin, TModeloCheckinValor[] itensCheck, TSketch[] itensSketch)
        {

            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TResposta res;
            TAtualizaCheckin r;

            res = new TResposta();
            r = new TAtualizaCheckin();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.IdCheckin = idCheckin;
            r.ItensCheck = itensCheck;
            r.ItensSketch = itensSketch;

            resultado = HttpExecute("comandos/AtualizaCheckin.ashx", r, true);

            // No reply: lcMensagemErro still holds what HttpExecute captured.
            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            // The server's Erro flag is checked only when the reply parsed cleanly.
            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs a photo operation on a vehicle file. IdCliente is 0 except in the ClienteFinal
        /// module, where the logged-in customer's id is sent.
        /// </summary>
        public bool OperacaoFichaFoto(double idFicha, double[] listaArquivos, string operacao, bool publico)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TResposta res;
            TOperacaoFichaFoto r;

            res = new TResposta();
            r = new TOperacaoFichaFoto();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.IdFicha = idFicha;
            r.ListaIdArquivo = listaArquivos;
            r.Operacao = operacao;
            r.Publico = publico;
            r.IdCliente = 0;

            // In the customer app the request is tied to the logged-in customer, and in other
            // modules the 0 above is sent.
            if (this.Modulo == TModuloApp.ClienteFinal)
            {
                r.IdCliente = Configuracoes.IdClienteUsuario;
            }

            resultado = HttpExecute("comandos/OperacaoFichaFoto.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends a service rating for an attendance, validating the session. True means the server
        /// accepted it, false leaves the reason for getMensagemErro.
        /// </summary>
        public bool AvaliaAtendimento(double id, string tipo, string nota, string observacao)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TResposta res;
            TAvaliacaoAtendimento r;

            res = new TResposta();
            r = new TAvaliacaoAtendimento();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.Id = id;
            r.Tipo = tipo;
            r.Nota = nota;
            r.Observacao = observacao;


            resultado = HttpExecute("comandos/AvaliacaoAtendimento.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }



        /// <summary>
        /// Links or unlinks a user to a vehicle by chassis. It sends no session fields and runs
        /// with session validation off, so an expired session does not trigger a new login here.
        /// </summary>
        public bool IncluiFichaUsuario(string chassi, int clienteProprietario, int clienteUsuario, bool principal, bool excluir)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TResposta res;
            TMobIncluiFichaUsuario r;

            res = new TResposta();
            r = new TMobIncluiFichaUsuario();

            r.IdUsuario = Configuracoes.IdUsuario;

            r.Chassi = chassi;
            r.ClienteProprietario = clienteProprietario;
            r.ClienteUsuario = clienteUsuario;
            r.Principal = principal;
            r.Excluir = excluir;


            resultado = HttpExecute("comandos/IncluiFichaUsuario.ashx", r, false);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stores the customer's preferred store on the server only, and
        /// Configuracoes.IdEmpresaPreferencia is not changed by this method.
        /// </summary>
        public bool AtualizaLojaPreferencia(int idEmpresa)
        {

            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TResposta res;
            TAtualizaLojaPreferencia r;

            res = new TResposta();
            r = new TAtualizaLojaPreferencia();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            // The customer is always the logged-in one from the settings, not a parameter.
            r.IdCliente = Configuracoes.IdClienteUsuario;
            r.IdEmpresa = idEmpresa;


            resultado = HttpExecute("comandos/AtualizaLojaPreferencia.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs a named operation on a list of image ids on the server and returns true only on an
        /// error-free reply.
        /// </summary>
        public bool OperacaoImagem(double[] listaArquivos, string operacao)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TResposta res;
            TOperacaoImagem r;

            res = new TResposta();
            r = new TOperacaoImagem();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.Operacao = operacao;
            r.ListaArquivos = listaArquivos;

            resultado = HttpExecute("comandos/OperacaoImagem.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Forwards a chat attendance to another user. It validates the session and reports failure
        /// through lcMensagemErro.
        /// </summary>
        public bool EncaminhaAtendimento(double idChat, double idUsuarioDestino)
        {

            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TResposta res;
            TEncaminhaAtendimento r;

            res = new TResposta();
            r = new TEncaminhaAtendimento();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.IdChat = idChat;
            r.IdUsuarioDestino = idUsuarioDestino;


            resultado = HttpExecute("comandos/EncaminhaAtendimento.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Refreshes the staff-app master data: allowed companies, the user's own record, stock and
        /// all departments of the group. It uses one BuscaDados request and replaces the local
        /// tables in one transaction, with the same rule as AtualizaDadosGeraisConcessionaria that
        /// nothing changes unless the request succeeds with at least one company.
        /// </summary>
        private bool AtualizaDadosGerais()
        {
            bool lcResultado;
            ERPDataTable[] listaCds;
            string[] listaSQL;
            DataBase db;

            lcResultado = false;
            listaCds = new ERPDataTable[4];
            listaSQL = new string[4];

            ERPDataTable cmdEmpresa = new ERPDataTable(this.Modulo);
            listaCds[0] = cmdEmpresa;
            // Companies come from Configuracoes.ListaEmpresas, built at login. It must not be
            // empty, because "in ()" is not valid SQL and the request would fail.
            string cmdSql = "select B.EMPRESA_DMS, " +
                "       B.REVENDA_DMS, " +
                "       B.NOME, " +
                "       C.LOGRADOURO + ', ' + C.NUMERO  + ' ' + coalesce(C.COMPLEMENTO,'') ENDERECO, " +
                "       D.NOME + ' - ' + D.UF NOME_CIDADE, " +
                "       C.CEP, " +
                "       C.TEL_RESIDENCIAL, " +
                "       B.DISPONIVEL_AGENDAMENTOS, " +
                "       B.ID ID_ARQUIVO, " +
                "       B.LISTA_EMPRESAS_FILTRO, " +
                "       B.ID_EMPRESA_GRUPO, " +
                "       B.VERSAO_FOTO " +
                "  from GER_EMPRESA B, FAT_CLIENTE C, GER_CIDADE D " +
                " where B.ID in (" + Configuracoes.ListaEmpresas + ") " +
                "   and B.ID_CLIENTE = C.ID " +
                "    and C.ID_CIDADE = D.ID " +
                "    and B.ATIVO = 1 order by B.ID_EMPRESA_GRUPO, B.EMPRESA_DMS, B.REVENDA_DMS ";
            listaSQL[0] = cmdSql;

            

            // The user query comes from Utils, and only its first row is stored in GER_USUARIO.
            ERPDataTable cmdUsuario = new ERPDataTable(this.Modulo);
            listaCds[1] = cmdUsuario;
            cmdSql = ut.MontaSelectGerUsuario(Configuracoes.IdUsuario);
            listaSQL[1] = cmdSql;

            //Estoque
            ERPDataTable cmdEstoque = new ERPDataTable(this.Modulo);
            listaCds[2] = cmdEstoque;
            cmdSql = "select A.ID, " +
                "        A.ITEM_COD_PUB, " +
                "        A.DESCRICAO, " +
                "        B.DESCRICAO DESCRICAO_GRUPO, " +
                "       A.PRECO, " +
                "       A.QTD_MINIMA, " +
                "       B.ID_EMPRESA_GRUPO " +
                "  from ITEM_ESTOQUE A, ITEM_GRUPO B, GER_EMPRESA_GRUPO C " +
                " where A.ID_GRUPO = B.ID " +
                "   and B.TIPO_PECA = 0 " +
                "   and B.ID_EMPRESA_GRUPO = C.ID " +
                "   and C.ID_GRUPO = " + Configuracoes.IdGrupo.ToString() + " order by A.DESCRICAO ";

            listaSQL[2] = cmdSql;

            //Departamentos
            ERPDataTable cmdDepartamento = new ERPDataTable(this.Modulo);
            listaCds[3] = cmdDepartamento;

            // Unlike the customer app, every department of the user's group is taken, without the
            // active or chat filters and with A.ID instead of ID_DEPARTAMENTO.
            cmdSql = "select A.ID, A.ID_EMPRESA_GRUPO, A.DESCRICAO, A.TIPO " +
                     " from GER_DEPARTAMENTO A, GER_EMPRESA_GRUPO B " +
                     " where A.ID_EMPRESA_GRUPO = B.ID " +
                     "   and B.ID_GRUPO = " + Configuracoes.IdGrupo.ToString() + " order by A.DESCRICAO ";

            listaSQL[3] = cmdSql;

            // The four queries and tables are index-aligned in one request.
            bool result = BuscaDados(listaSQL, listaCds, null, null);

            if (result)
            {
                // No companies means no local changes and a false result.
                if (cmdEmpresa.Count() > 0)
                {
                    lcResultado = true;

                    db = new DataBase(this.configApp.DominioLogin, Modulo);

                    DBLocalOperacoes dbo = new DBLocalOperacoes(db);

                    using (SqliteTransaction trans = db.Conexao.BeginTransaction())
                    {

                        // GER_USUARIO takes the place of FAT_CLIENTE, and the schedule and
                        // category tables are not touched in this module.
                        db.execSQL("delete from GER_EMPRESA", trans);
                        db.execSQL("delete from GER_USUARIO", trans);
                        db.execSQL("delete from ITEM_ESTOQUE", trans);
                        db.execSQL("delete from GER_DEPARTAMENTO", trans);

                        for (int t = 0; t < cmdEmpresa.Count(); t++)
                        {
                            dbo.Insert(cmdEmpresa.Rows[t], cmdEmpresa.Columns, "GER_EMPRESA", trans);
                        }

                        if (cmdUsuario.Count() > 0)
                        {
                            dbo.Insert(cmdUsuario.Rows[0], cmdUsuario.Columns, "GER_USUARIO", trans);
                        }

                        if (cmdEstoque.Count() > 0)
                        {
                            for (int t = 0; t < cmdEstoque.Count(); t++)
                            {
                                dbo.Insert(cmdEstoque.Rows[t], cmdEstoque.Columns, "ITEM_ESTOQUE", trans);
                            }
                        }

                        if (cmdDepartamento.Count() > 0)
                        {
                            for (int t = 0; t < cmdDepartamento.Count(); t++)
                            {
                                dbo.Insert(cmdDepartamento.Rows[t], cmdDepartamento.Columns, "GER_DEPARTAMENTO", trans);
                            }
                        }

                        trans.Commit();

                    }

                    db.close();

                }

            }

            return lcResultado;
        }







        /// <summary>
        /// Fetches the customer's appointments and appends every returned field group into the
        /// caller's single table. It returns false on transport, parse or server errors, or when
        /// filling the table throws, and the message is kept for getMensagemErro.
        /// </summary>
        public bool BuscaMeusAgendamentosDMS(double idClienteDMS, int empresa, ERPDataTable dt)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            bool lcResultado = false;
            TRetornoDados retorno = new TRetornoDados();
            TMobBuscaMeusAgendamentos gd = new TMobBuscaMeusAgendamentos();

            gd.IdCliente = idClienteDMS;
            gd.Empresa = empresa;
            gd.IdUsuario = Configuracoes.IdUsuario;

            string resultado = HttpExecute("comandos/BuscaMeusAgendamentos.ashx", gd, false);
            if (resultado == null)
            {
                return lcResultado;
            }

            retorno = ut.FromJson<TRetornoDados>(resultado);
            lcMensagemErro = ut.getMensagemErro();
            if (lcMensagemErro == "")
            {
                if (retorno.Erro)
                {
                    lcMensagemErro = retorno.MensagemErro;
                }
                else
                {
                    try
                    {
                        // GrupoCampos[i] describes the columns of ListaDados[i], so the server
                        // must send both arrays with the same length.
                        for (int i = 0; i < retorno.GrupoCampos.Length; i++)
                        {
                            ut.AlimentaDataTable(ref dt, retorno.GrupoCampos[i], retorno.ListaDados[i]);
                        }
                        lcResultado = true;
                    }
                    catch (Exception e)
                    {
                        // An exception while filling becomes a message, and rows already added
                        // before it stay in the table.
                        lcMensagemErro = "Erro ao alimentar campos da tabela.\r\n" + e.Message;
                    }
                }
            }

            return lcResultado;
        }

        /// <summary>
        /// Fetches the customer's vehicles, optionally with service history and pending requests.
        /// The rows go into the caller's table the same way as in BuscaMeusAgendamentosDMS.
        /// </summary>
        public bool BuscaVeiculosDMS(double idClienteDMS, ERPDataTable dt, bool buscaHistorico, string chassi, string listaSituacoesOs, bool mostrarSolicitacoes)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            bool lcResultado = false;
            TRetornoDados retorno = new TRetornoDados();
            TMobBuscaVeiculos gd = new TMobBuscaVeiculos();

            gd.IdCliente = idClienteDMS;
            gd.BuscaHistorico = buscaHistorico;
            gd.Chassi = chassi;
            gd.ListaSituacoesOs = listaSituacoesOs;
            gd.CategoriasOsExibir = Configuracoes.CategoriasOsExibir;
            gd.IdUsuario = Configuracoes.IdUsuario;
            gd.MostrarSolicitacoes = mostrarSolicitacoes;

            // Staff in Geral always see warranty history, while other modules follow the server's
            // MostraHistoricoGarantia setting.
            if (this.Modulo == TModuloApp.Geral)
            {
                gd.MostraHistoricoGarantia = true;
            }
            else
            {
                gd.MostraHistoricoGarantia = Configuracoes.MostraHistoricoGarantia;
            }


            string resultado = HttpExecute("comandos/BuscaVeiculos.ashx", gd, false);
            if (resultado == null)
            {
                return lcResultado;
            }

            retorno = ut.FromJson<TRetornoDados>(resultado);
            lcMensagemErro = ut.getMensagemErro();
            if (lcMensagemErro == "")
            {
                if (retorno.Erro)
                {
                    lcMensagemErro = retorno.MensagemErro;
                }
                else
                {
                    try
                    {
                        for (int i = 0; i < retorno.GrupoCampos.Length; i++)
                        {
                            ut.AlimentaDataTable(ref dt, retorno.GrupoCampos[i], retorno.ListaDados[i]);
                        }
                        lcResultado = true;
                    }
                    catch (Exception e)
                    {
                        lcMensagemErro = "Erro ao alimentar campos da tabela.\r\n" + e.Message;
                    }
                }
            }

            return lcResultado;
        }

        /// <summary>
        /// Looks up a vehicle file by plate or chassis and fills the caller's table, with no
        /// session fields and with session validation off.
        /// </summary>
        public bool BuscaFichaDMS(string placaChassi, ERPDataTable dt)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            bool lcResultado = false;
            TRetornoDados retorno = new TRetornoDados();
            TMobBuscaFicha gd = new TMobBuscaFicha();

            gd.PlacaChassi = placaChassi;
            gd.IdUsuario = Configuracoes.IdUsuario;


            string resultado = HttpExecute("comandos/BuscaFicha.ashx", gd, false);
            if (resultado == null)
            {
                return lcResultado;
            }

            retorno = ut.FromJson<TRetornoDados>(resultado);
            lcMensagemErro = ut.getMensagemErro();
            if (lcMensagemErro == "")
            {
                if (retorno.Erro)
                {
                    lcMensagemErro = retorno.MensagemErro;
                }
                else
                {
                    try
                    {
                        for (int i = 0; i < retorno.GrupoCampos.Length; i++)
                        {
                            ut.AlimentaDataTable(ref dt, retorno.GrupoCampos[i], retorno.ListaDados[i]);
                        }
                        lcResultado = true;
                    }
                    catch (Exception e)
                    {
                        lcMensagemErro = "Erro ao alimentar campos da tabela.\r\n" + e.Message;
                    }
                }
            }

            return lcResultado;
        }




        /// <summary>
        /// Builds the TBuscaDados request shared by BuscaDados and LeadMensagem: the session fields
        /// plus one TComandoSQL per query, labeled with the table name of the matching
        /// ERPDataTable.
        /// </summary>
        private TBuscaDados BuscaDadosPrepara(string[] ListaComandoSQL, ERPDataTable[] ListaCds, string[] FiltroColunasRepetidas, TParametroSQL[] FiltroParametros)
        {
            TBuscaDados dd;

            dd = new TBuscaDados();
            dd.GravarLog = Configuracoes.LogAtivo;
            dd.IdUsuario = Configuracoes.IdUsuario;
            dd.SessionId = Configuracoes.SessionId;

            dd.RetornaQuantidade = false;
            dd.ExecutaComandos = new string[] { };
            dd.FiltroColunasRepetidas = FiltroColunasRepetidas;
            dd.FiltroParametros = FiltroParametros;

            // ListaCds must have at least as many elements as ListaComandoSQL, or ListaCds[i]
            // throws IndexOutOfRangeException.
            dd.ListaComandos = new TComandoSQL[ListaComandoSQL.Length];

            for (int i = 0; i < ListaComandoSQL.Length; i++) {
                TComandoSQL cs;
                cs = new TComandoSQL();
                cs.Comando = ListaComandoSQL[i];
                // The table name lets the server label each result set, and its groups come back
                // in the same order.
                cs.NomeTabela = ListaCds[i].NomeTabela;
                dd.ListaComandos[i] = cs;
            }

            return dd;
        }

        /// <summary>
        /// Fills each target table from its column group and data, then marks it as remote. It
        /// returns true only if every table was filled, and on an exception it stores the message
        /// and returns false.
        /// </summary>
        public bool BuscaDadosFinaliza(TGrupoCampos[] grupoCampos, ref ERPDataTable[] ListaCds, string[] listaDados)
        {
            try
            {
                // Runs over the server's groups, so a reply with more groups than tables throws
                // and is caught below.
                for (int i = 0; i < grupoCampos.Length; i++)
                {
                    ut.AlimentaDataTable(ref ListaCds[i], grupoCampos[i], listaDados[i]);
                    // Tables are tagged Remoto so later code can tell them apart from tables read
                    // locally.
                    ListaCds[i].Tipo = ERPDataTable.TTipo.Remoto;
                }

                return true;
            }
            catch (Exception e)
            {
                // A null grupoCampos or a failure inside AlimentaDataTable both end here, and
                // earlier tables stay filled.
                lcMensagemErro = "Erro ao alimentar campos da tabela." + Environment.NewLine + e.Message;
            }

            return false;
        }



        /// <summary>
        /// Fetches stock and/or models for the given company, group and brand into one table. It
        /// also fails with the message "Erro 001" when the reply reports an invalid session, which
        /// can happen when HttpExecute's new login attempt did not succeed.
        /// </summary>
        public bool BuscaEstoqueModelo(ERPDataTable dt, bool estoque, bool modelo, int idEmpresa, int idEmpresaGrupo, int idGrupo, string marca)
        {

            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TRetornoDados res;
            TBuscaEstoqueModelo r;
            bool lcResultado = false;


            res = new TRetornoDados();
            r = new TBuscaEstoqueModelo();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.OpcaoEstoque = estoque;
            r.OpcaoModelo = modelo;
            r.IdEmpresa = idEmpresa;
            r.IdEmpresaGrupo = idEmpresaGrupo;
            r.IdGrupo = idGrupo;
            r.Marca = marca;


            resultado = HttpExecute("comandos/BuscaEstoqueModelo.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TRetornoDados>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                // An invalid session takes priority over Erro when choosing the message.
                if (res.Erro || !res.SessaoValida)
                {
                    if (!res.SessaoValida)
                    {
                        lcMensagemErro = "Erro 001: Sessão Inválida.";
                    }
                    else
                    {
                        lcMensagemErro = res.MensagemErro;
                    }
                }
                else
                {

                    ERPDataTable[] cds;

                    // The single caller table is wrapped so BuscaDadosFinaliza can be reused, and
                    // it fills that same object.
                    cds = new ERPDataTable[] { dt };

                    lcResultado = BuscaDadosFinaliza(res.GrupoCampos, ref cds, res.ListaDados);
                }
            }


            return lcResultado;
        }

        /// <summary>
        /// Fetches a client record by CPF into the caller's table, with no session fields and no
        /// session validation.
        /// </summary>
        public bool BuscaCadastroCliente(ERPDataTable dt, string cpf)
        {

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);


            string resultado;
            TRetornoDados res;
            TMobBuscaCadastroCliente r;
            bool lcResultado = false;

            res = new TRetornoDados();
            r = new TMobBuscaCadastroCliente();

            r.IdUsuario = Configuracoes.IdUsuario;
            r.Cpf = cpf;


            resultado = HttpExecute("comandos/BuscaCadastroCliente.ashx", r, false);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TRetornoDados>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {

                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    ERPDataTable[] cds;

                    cds = new ERPDataTable[] { dt };

                    lcResultado = BuscaDadosFinaliza(res.GrupoCampos, ref cds, res.ListaDados);
                }
            }


            return lcResultado;
        }


        /// <summary>
        /// Fetches stock for the given companies, new/used choice and departments. It skips session
        /// validation and AnalisaProcessoLogin.
        /// </summary>
        public bool BuscaEstoque(ERPDataTable dt, string listaEmpresas, string novoUsado, string listaDepartamentos)
        {

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);


            string resultado;
            TRetornoDados res;
            TBuscaEstoqueDMS r;
            bool lcResultado = false;

            res = new TRetornoDados();
            r = new TBuscaEstoqueDMS();

            r.IdUsuario = Configuracoes.IdUsuario;
            r.ListaEmpresas = listaEmpresas;
            r.NovoUsado = novoUsado;
            r.ListaDepartamentos = listaDepartamentos;
            

            resultado = HttpExecute("comandos/BuscaEstoque.ashx", r, false);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TRetornoDados>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {

                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    ERPDataTable[] cds;

                    cds = new ERPDataTable[] { dt };

                    lcResultado = BuscaDadosFinaliza(res.GrupoCampos, ref cds, res.ListaDados);
                }
            }


            return lcResultado;
        }

        /// <summary>
        /// Fetches cost data for one vehicle of one company into the caller's table, with session
        /// validation off.
        /// </summary>
        public bool BuscaCusteioVeiculo(ERPDataTable dt, int empresa, string veiculo)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TRetornoDados res;
            TMobBuscaCusteioVeiculo r;
            bool lcResultado = false;

            res = new TRetornoDados();
            r = new TMobBuscaCusteioVeiculo();

            r.IdUsuario = Configuracoes.IdUsuario;
            r.Empresa = empresa;
            r.Veiculo = veiculo;            

            resultado = HttpExecute("comandos/BuscaCusteioVeiculo.ashx", r, false);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TRetornoDados>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {

                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    ERPDataTable[] cds;

                    cds = new ERPDataTable[] { dt };

                    lcResultado = BuscaDadosFinaliza(res.GrupoCampos, ref cds, res.ListaDados);
                }
            }


            return lcResultado;
        }

        /// <summary>
        /// Runs a batch of SELECTs on the server and fills ListaCds by index. With LOCAL_PRINCIPAL
        /// it runs the login process check and validates the session, so it may log in again once.
        /// With LOCAL_DMS it goes to the DMS URL without either. It returns false on transport,
        /// parse, server or invalid-session failures.
        /// </summary>
        public bool BuscaDados(string[] ListaComandoSQL, ERPDataTable[] ListaCds, string[] FiltroColunasRepetidas = null, TParametroSQL[] FiltroParametros = null)
        {
            // AnalisaProcessoLogin runs only for the main service, matching the session-validation
            // flag passed to HttpExecute below.
            if (this.localServicos == TTipoLocalServicos.LOCAL_PRINCIPAL)
            {
                ut.AnalisaProcessoLogin();
            }            
            


            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TRetornoDados res;
            bool lcResultado = false;

            res = new TRetornoDados();
            TBuscaDados bd = BuscaDadosPrepara(ListaComandoSQL, ListaCds, FiltroColunasRepetidas, FiltroParametros);
            // retornadados.ashx is requested with the base URL chosen by localServicos.
            resultado = HttpExecute("comandos/retornadados.ashx", bd, this.localServicos == TTipoLocalServicos.LOCAL_PRINCIPAL);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TRetornoDados>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {

                // Even with validation on, a reply can still report an invalid session when the
                // new login failed, and that case gets its own message.
                if (res.Erro || !res.SessaoValida)
                {
                    if (!res.SessaoValida)
                    {
                        lcMensagemErro = "Erro 001: Sessão Inválida.";
                    }
                    else
                    {
                        lcMensagemErro = res.MensagemErro;
                    }
                }
                else
                {
                    // ListaCds is passed by reference, but the caller's array elements are filled
                    // in place.
                    lcResultado = BuscaDadosFinaliza(res.GrupoCampos, ref ListaCds, res.ListaDados);
                }
            }


            return lcResultado;
        }


        /// <summary>
        /// Fetches the detail view of a service order into the caller's tables, with session
        /// validation only when the main service is in use.
        /// </summary>
        public bool BuscaEspelhoOS(ERPDataTable[] ListaCds, int empresa, int revenda, int nroOS, bool mostrarGarantia, int tipoSituacaoOs)
        {
            
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            bool lcResultado = false;
            TMobBuscaEspelhoOS r;
            TRetornoDados retorno;

            r = new TMobBuscaEspelhoOS();
            retorno = new TRetornoDados();

            r.Empresa = empresa;
            r.Revenda = revenda;
            r.NroOS = nroOS;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.MostrarGarantia = mostrarGarantia;
            r.TipoSituacaoOs = tipoSituacaoOs;


            // The endpoint name is the same for both locations, and only the base URL changes with
            // localServicos.
            string resultado = HttpExecute("comandos/BuscaEspelhoOS.ashx", r, this.localServicos == TTipoLocalServicos.LOCAL_PRINCIPAL); 

            if (resultado == null)
            {
                return false;
            }

            retorno = ut.FromJson<TRetornoDados>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {

                if (retorno.Erro || !retorno.SessaoValida)
                {
                    if (!retorno.SessaoValida)
                    {
                        lcMensagemErro = "Erro 001: Sessão Inválida.";
                    }
                    else
                    {
                        lcMensagemErro = retorno.MensagemErro;
                    }
                }
                else
                {
                    lcResultado = BuscaDadosFinaliza(retorno.GrupoCampos, ref ListaCds, retorno.ListaDados);
                }
            }

            return lcResultado;
        }

        /// <summary>
        /// Returns whether the text already existed in local GER_HISTORICO, and inserts it when it
        /// did not. So the first call with "troca de óleo" returns false and stores it, and the
        /// second returns true.
        /// </summary>
        public bool ContemHistorico(string descricao)
        {
            DataBase db;
            bool lcExiste;
            string sql;
            DBLocalOperacoes dbo;

            db = new DataBase(configApp.DominioLogin, Modulo);
            dbo = new DBLocalOperacoes(db);

            // Apostrophes are doubled by EscapaSQL before the text is put in the literal.
            sql = "select NOME from GER_HISTORICO where NOME = '" + EscapaSQL(descricao) + "'";
            lcExiste = !Utils.StringEmpty(dbo.ExecutaSQLString(sql));

            // The insert runs only for new texts, which keeps one row per distinct name.
            if (!lcExiste)
            {
                sql = "insert into GER_HISTORICO (NOME) values ('"+EscapaSQL(descricao)+"')";
                db.execSQL(sql);
            }

            db.close();

            return lcExiste;
        }

        /// <summary>
        /// Asks the DMS server to calculate periodic services for a chassis from mileage,
        /// first-sale date and status, temporarily switching the service location to LOCAL_DMS.
        /// </summary>
        public bool CalculaPeriodicosDMS(string chassi, int KmAtual, DateTime? dataPrimeiraVenda, int kmAtualizacao, string status)
        {

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobCalculaPeriodicos d;
            TResposta retorno;
            bool lcAux;

            d = new TMobCalculaPeriodicos();
            retorno = new TResposta();

            d.Chassi = chassi;
            d.KmAtual = KmAtual;
            d.DataPrimeiraVenda = dataPrimeiraVenda;
            d.KmAtualizacao = kmAtualizacao;
            d.Status = status;
            d.IdUsuario = Configuracoes.IdUsuario;

            // lcAux records whether the instance was on a location other than DMS, so that only
            // then is it switched back to LOCAL_PRINCIPAL after the call.
            lcAux = (this.localServicos != TTipoLocalServicos.LOCAL_DMS);

            this.localServicos = TTipoLocalServicos.LOCAL_DMS;
            string resultado = HttpExecute("Comandos/CalculaPeriodicos.ashx", d, false);


            // If HttpExecute throws, this restore is skipped and the instance stays on LOCAL_DMS.
            if (lcAux)
            {
                this.localServicos = TTipoLocalServicos.LOCAL_PRINCIPAL;
            }


            if (resultado == null)
            {
                return false;
            }

            retorno = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (retorno.Erro)
                {
                    lcMensagemErro = retorno.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        //Busca as promoções
        public TBuscaPromocaoResultado BuscaPromocao(string listaCategorias, bool buscaEntregas)
        {

            // Fetches promotions for the preferred company and the given categories, with session
            // validation. When buscaEntregas is set it also sends the list of client ids below.
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TBuscaPromocao r;
            TBuscaPromocaoResultado res;

            r = new TBuscaPromocao();
            res = new TBuscaPromocaoResultado();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            // The client list comes from local FAT_LISTA_CLIENTE, which BuscaUltimoServico fills,
            // and it is sent as comma-separated ids.
            if (buscaEntregas)
            {
                List<string> listaClientes;

                listaClientes = new List<string>();

                DataBase db;
                DBLocalOperacoes dbo;
                string cmdSql;
                ERPDataTable dt;

                db = new DataBase(this.configApp.DominioLogin, Modulo);
                dbo = new DBLocalOperacoes(db);
                cmdSql = "select * from FAT_LISTA_CLIENTE";
                dt = dbo.BuscaDados(cmdSql);
                db.close();

                // For example, rows 101 and 205 give "101,205".
                if (dt.Count() > 0)
                {
                    foreach (ERPDataRow dr in dt.Rows)
                    {
                        listaClientes.Add(dr.AsString("CLIENTE"));
                    }
                }
                else
                {
                    // With no stored clients, only the user's DMS client id is sent.
                    listaClientes.Add(Configuracoes.IdClienteDMS.ToString());
                }

                r.ListaClientes = String.Join(",", listaClientes);
            }

            // Company group and preferred company come from the settings, and the categories are
            // passed through unchanged.
            r.IdEmpresaGrupo = Configuracoes.IdEmpresaGrupo;
            r.IdCategoria = listaCategorias;
            r.IdEmpresa = Configuracoes.IdEmpresaPreferencia;



            resultado = HttpExecute("comandos/BuscaPromocao.ashx", r, true);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TBuscaPromocaoResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;
        }

        /// <summary>
        /// Linear search of the promotion items for a category id, returning true at the first
        /// match.
        /// </summary>
        public bool PossuiCategoriaPromo(TBuscaPromocaoResultado retorno, int codigoCategoria)
        {
            foreach (TBuscaPromocaoResItem item in retorno.Itens)
            {
                if (item.IdCategoria == codigoCategoria)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes every saved screen state in GER_DEFAULT, and FecharSessao calls it before ending
        /// the session.
        /// </summary>
        public void LimpaDefault()
        {
            DataBase db;
            DBLocalOperacoes dbo;
            string cmdSql;

            db = new DataBase(this.configApp.DominioLogin, this.Modulo);
            dbo = new DBLocalOperacoes(db);
            cmdSql = "delete from GER_DEFAULT";
            dbo.ExecutaComando(cmdSql);
            db.close();
        }

        /// <summary>
        /// Restores the saved state of a screen's controls. The JSON that GravaConfiguracoes wrote
        /// for nomeTela is read and each saved parameter is applied to the first matching control:
        /// RadioButtonGroupView, Switch and Label match on StyleId, CheckBox matches on
        /// CommandParameter. It returns false when nothing is saved for the screen.
        /// </summary>
        public bool CarregaConfiguracoes(string nomeTela, List<object> itens)
        {
            DataBase db;
            DBLocalOperacoes dbo;
            string cmdSql;
            string conf;

            db = new DataBase(this.configApp.DominioLogin, Modulo);
            dbo = new DBLocalOperacoes(db);
            cmdSql = "select CONFIGURACAO from GER_DEFAULT where NOME_TELA = '" + EscapaSQL(nomeTela) + "'";
            conf = dbo.ExecutaSQLString(cmdSql);
            db.close();

            // No saved row, or an empty one, means the controls keep their current values.
            if (Utils.StringEmpty(conf))
            {
                return false;
            }

            TItens2 conf2;

            conf2 = new TItens2();
            conf2 = ut.FromJson<TItens2>(conf);

            // Saved entries with an empty NomeParametro, such as those written for unsupported
            // control types, are skipped.
            foreach (TParametroSQL it in conf2.Objetos)
            {
                if (!Utils.StringEmpty(it.NomeParametro))
                {
                    foreach (object o in itens)
                    {
                        // Each break leaves the inner loop over itens, so one saved entry updates
                        // at most one control, the first one whose key matches.
                        if (o is RadioButtonGroupView)
                        {
                            RadioButtonGroupView r = (RadioButtonGroupView)o;
                            if (it.NomeParametro.Equals(r.StyleId))
                            {
                                int valor;
                                valor = Convert.ToInt32(it.ValorStr);
                                // SelectedIndex -1 is saved when nothing is selected, and such a
                                // value leaves the current selection as it is.
                                if (valor < 0)
                                {
                                    break;
                                }

                                r.SelectedIndex = valor;
                                // Convert.ToInt32 and Convert.ToBoolean throw if the saved text
                                // was edited into something they cannot parse.
                                break;
                            }
                        }

                        if (o is Switch)
                        {
                            Switch r = (Switch)o;
                            if (it.NomeParametro.Equals(r.StyleId))
                            {
                                r.IsToggled = Convert.ToBoolean(it.ValorStr);
                                break;
                            }
                        }

                        // Checkbox values are stored as "True" or "False" by bool.ToString and
                        // read back by Convert.ToBoolean.
                        if (o is CheckBox)
                        {
                            CheckBox chk = (CheckBox)o;

                            if (it.NomeParametro.Equals(chk.CommandParameter.ToString()))
                            {
                                chk.IsChecked = Convert.ToBoolean(it.ValorStr);
                                break;
                            }
                        }

                        if (o is Label)
                        {
                            Label lbl = (Label)o;

                            if (it.NomeParametro.Equals(lbl.StyleId))
                            {
                                lbl.Text = it.ValorStr;
                                break;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Saves the state of a screen's controls as JSON in local GER_DEFAULT, replacing any
        /// earlier row for the same screen. One entry is written per item, in list order.
        /// </summary>
        public void GravaConfiguracoes(string nomeTela, List<object> itens)
        {
            TItens2 conf;
            string item;
            DataBase db;


            conf = new TItens2();

            // The array has one slot per item, including items of types that are not handled and
            // so get an empty entry.
            conf.Objetos = new TParametroSQL[itens.Count];

            int i = -1;
            foreach (object it in itens)
            {
                i = i + 1;
                TParametroSQL para;
                para = new TParametroSQL();
                // For example, a Switch with StyleId "swAtivo" that is on gives
                // {NomeParametro:"swAtivo", ValorStr:"True"}.
                if (it is RadioButtonGroupView)
                {
                    RadioButtonGroupView r = (RadioButtonGroupView)it;
                    para.NomeParametro = r.StyleId;
                    para.ValorStr = r.SelectedIndex.ToString();
                }


                if (it is Switch)
                {
                    Switch r = (Switch)it;
                    para.NomeParametro = r.StyleId;
                    para.ValorStr = r.IsToggled.ToString();
                }

                if (it is CheckBox)
                {
                    CheckBox chk = (CheckBox)it;
                    para.NomeParametro = chk.CommandParameter.ToString();
                    para.ValorStr = chk.IsChecked.ToString();
                }

                if (it is Label)
                {
                    Label lbl = (Label)it;
                    para.NomeParametro = lbl.StyleId;
                    para.ValorStr = lbl.Text;
                }

                // Items of any other type still get an entry with a null name, which
                // CarregaConfiguracoes ignores.
                conf.Objetos[i] = para;
            }


            db = new DataBase(configApp.DominioLogin, Modulo);
            DBLocalOperacoes dbo = new DBLocalOperacoes(db);

            // The JSON is escaped by EscapaSQL because it is inserted inside a single-quoted
            // literal.
            item = ut.ToJson(conf);
            string sql;

            // Delete and insert are two separate commands without a transaction.
            sql = "delete from GER_DEFAULT where NOME_TELA = '" + EscapaSQL(nomeTela) + "'";

            dbo.ExecutaComando(sql);

            sql = "insert into GER_DEFAULT (NOME_TELA, CONFIGURACAO) " +
                " values ('" + EscapaSQL(nomeTela) + "', '" + EscapaSQL(item) + "')";

            dbo.ExecutaComando(sql);

            db.close();

        }


        /// <summary>
        /// Reloads the customer's visible, not-deleted chat headers from the server and replaces
        /// local CHAT_CAPA in one transaction. ORDEM is numbered 1..n in server order. It returns
        /// true whenever the remote query succeeded, even with zero rows, in which case the local
        /// table ends up empty.
        /// </summary>
        public bool AtualizaChatCapa()
        {
            // Shares LockLeads with AtualizaLeadsCapa, so the two refreshes never overlap.
            lock (LockLeads)
            {



                CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);
                bool retorno = false;
                DataBase db;

                ERPDataTable cmdChatCapa = new ERPDataTable(this.Modulo);
                // QTD_PENDENTE counts unread items written by anyone other than the current user,
                // and the result is sorted by the second column, the last-message date with the
                // start date as fallback, newest first.
                string cmdSql = "select A.ID, " +
                    "    coalesce(A.DTA_ULTIMA_MENSAGEM, A.DTA_INICIO) DTA_ULT_MENSAGEM, " +
                    "    A.ANDAMENTO, " +
                    "    (select count (*) from CHAT_ITEM B where A.ID = B.ID_CHAT and B.DTA_LEITURA is null and B.ID_USUARIO <> " + Configuracoes.IdUsuario.ToString() + ") QTD_PENDENTE, " +
                    "    A.ASSUNTO, " +
                    "    coalesce(USU.NOME,'Aguardando Consultor') NOME_USUARIO, " +
                    "    A.ULTIMA_MENSAGEM, " +
                    "    A.ID_DEPARTAMENTO, " +
                    "    0 ORDEM, " +
                    "    USU.ID_ARQUIVO_FOTO, " +
                    "    A.ID_ATENDIMENTO " +
                    " from CHAT_CAPA A left Join GER_USUARIO USU on (A.ID_USUARIO_TOMADOR = USU.ID) " +
                    " where A.ID_CLIENTE = " + Configuracoes.IdClienteUsuario.ToString() +
                    "   and A.EXCLUIDO_CLIENTE = 0 " +
                    "   and A.OCULTAR = 0 " +
                    " order by 2 desc";

                // BuscaDados runs with the current service location, so session handling follows
                // localServicos.
                bool result = BuscaDados(new string[] { cmdSql }, new ERPDataTable[] { cmdChatCapa }, null, null);

                // Only a successful fetch touches the local table.
                if (result)
                {
                    retorno = true;

                    db = new DataBase(this.configApp.DominioLogin, Modulo);

                    DBLocalOperacoes dbo = new DBLocalOperacoes(db);

                    // Dispose without Commit rolls the transaction back, so an exception keeps the
                    // previous headers.
                    using (SqliteTransaction trans = db.Conexao.BeginTransaction())
                    {

                        db.execSQL("delete from CHAT_CAPA", trans);

                        // The query returns ORDEM as 0, and each row is renumbered before insert,
                        // so the third row in server order gets ORDEM = 3.
                        int contador = 0;
                        for (int t = 0; t < cmdChatCapa.Count(); t++)
                        {
                            contador++;
                            cmdChatCapa.Rows[t]["ORDEM"] = contador;
                            dbo.Insert(cmdChatCapa.Rows[t], cmdChatCapa.Columns, "CHAT_CAPA", trans);
                        }



                        trans.Commit();

                    }


                    db.close();

                }

                return retorno;

            }
        }

        /// <summary>
        /// Reloads the lead headers from the server and replaces local LEAD_CAPA in one
        /// transaction, renumbering ORDEM like AtualizaChatCapa. The query is built by
        /// AplicacaoUtils.MontaComandoLeads from the settings, not by this class's
        /// MontaComandoLeads.
        /// </summary>
        public bool AtualizaLeadsCapa()
        {
            // Users without the MenuLead permission get false without a request and without taking
            // the lock.
            if (!this.PermissaoFuncao(TDicFuncao.MenuLead, false))
            {
                return false;
            }

            lock (LockLeads)
            {

                CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);
                bool retorno = false;
                DataBase db;

                ERPDataTable cmdLeads = new ERPDataTable(this.Modulo);
                // The arguments 0 and true are passed unchanged to
                // AplicacaoUtils.MontaComandoLeads.
                string cmdSql = AplicacaoUtils.MontaComandoLeads(ut, Configuracoes, 0, true);
                bool result = BuscaDados(new string[] { cmdSql }, new ERPDataTable[] { cmdLeads }, null, null);

                if (result)
                {
                    retorno = true;

                    db = new DataBase(this.configApp.DominioLogin, Modulo);

                    DBLocalOperacoes dbo = new DBLocalOperacoes(db);

                    using (SqliteTransaction trans = db.Conexao.BeginTransaction())
                    {

                        db.execSQL("delete from LEAD_CAPA", trans);

                        int contador = 0;
                        for (int t = 0; t < cmdLeads.Count(); t++)
                        {
                            contador++;
                            cmdLeads.Rows[t]["ORDEM"] = contador;
                            dbo.Insert(cmdLeads.Rows[t], cmdLeads.Columns, "LEAD_CAPA", trans);
                        }



                        trans.Commit();

                    }


                    db.close();

                }

                return retorno;

            }
        }

        /// <summary>
        /// Updates the statuses, notes and movement of a delivery schedule, and optionally also the
        /// DMS schedule. It returns the server result, with transport or parse failures folded in
        /// as Erro = true.
        /// </summary>
        public TAtualizaAgendaEntregaResultado AtualizaAgendaEntrega(int idEmpresa, double idAgendamento, string statusEmplacamento, string statusAcessorios, string statusSoftware, string statusRevisaoEntrega, string statusAtencao,
            string statusLavagem, string statusSeguro, bool operacaoObservacaoAtencao, string observacaoAtencao, int idMotivo, bool operacaoObservacaoLavagem, string observacaoLavagem, TMovimentoEntrega movimentoEntrega,
            int Empresa, int Revenda, int Proposta, int UsuarioAgenda, DateTime? dataHora, bool operacaoInclusao, bool operacaoObservacao, bool operacaoEntrega, bool operacaoExcluir,
            string operacaoConfirmacao, string observacao, string[] listaComandosRemotos, int empresaEntrega, int revendaEntrega, bool atualizaDMS)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TAtualizaAgendaEntrega r;
            TAtualizaAgendaEntregaResultado res;

            r = new TAtualizaAgendaEntrega();
            res = new TAtualizaAgendaEntregaResultado();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;


            r.IdEmpresa = idEmpresa;
            r.IdAgendamento = idAgendamento;
            r.StatusEmplacamento = statusEmplacamento;
            r.StatusAcessorios = statusAcessorios;
            r.StatusSoftware = statusSoftware;
            r.StatusRevisaoEntrega = statusRevisaoEntrega;
            r.AtualizaDMS = atualizaDMS;

            // AtualizacaoRemota is always created, so an empty object is sent when atualizaDMS is
            // false.
            r.AtualizacaoRemota = new TMobIncluiAgendaEntrega();
            r.ListaComandosRemotos = listaComandosRemotos;

            r.StatusAtencao = statusAtencao;
            r.OperacaoObservacaoAtencao = operacaoObservacaoAtencao;
            r.ObservacaoAtencao = observacaoAtencao;
            r.StatusLavagem = statusLavagem;
            r.IdMotivo = idMotivo;
            r.OperacaoObservacaoLavagem = operacaoObservacaoLavagem;
            r.ObservacaoLavagem = observacaoLavagem;
            r.StatusSeguro = statusSeguro;
            r.DadosMovimentacao = movimentoEntrega;

            // The DMS part is filled only when requested and needs the user's DMS code, which is
            // used as UsuarioAcao.
            if (atualizaDMS)
            {
                // Without a positive DMS code the method returns an error result before any
                // request.
                if (Configuracoes.CodigoDMS <= 0)
                {
                    res.MensagemErro = "Usuário não possui correspondência no DMS.";
                    res.Erro = true;
                    return res;
                }

                r.AtualizacaoRemota.Empresa = Empresa;
                r.AtualizacaoRemota.Revenda = Revenda;
                r.AtualizacaoRemota.Proposta = Proposta;
                r.AtualizacaoRemota.UsuarioAgenda = UsuarioAgenda;
                r.AtualizacaoRemota.UsuarioAcao = Configuracoes.CodigoDMS;
                r.AtualizacaoRemota.DataHora = dataHora;
                r.AtualizacaoRemota.Observacao = observacao;
                r.AtualizacaoRemota.OperacaoInclusao = operacaoInclusao;
                r.AtualizacaoRemota.OperacaoObservacao = operacaoObservacao;
                r.AtualizacaoRemota.OperacaoEntrega = operacaoEntrega;
                r.AtualizacaoRemota.OperacaoExcluir = operacaoExcluir;
                r.AtualizacaoRemota.OperacaoConfirmacao = operacaoConfirmacao;
                r.AtualizacaoRemota.EmpresaEntrega = empresaEntrega;
                r.AtualizacaoRemota.RevendaEntrega = revendaEntrega;
                r.AtualizacaoRemota.IdUsuario = Configuracoes.IdUsuario;
            }

            // Session validation is on, so an expired session is renewed once before this result
            // is returned.
            resultado = HttpExecute("Comandos/AtualizaAgendaEntrega.ashx", r, true);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TAtualizaAgendaEntregaResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;
        }

        /// <summary>
        /// Fetches a DMS vehicle record, optionally with photos, searching by the given field, with
        /// session validation off.
        /// </summary>
        public TMobBuscaCadastroVeiculoResultado BuscaCadastroVeiculo(int empresa, string veiculo, bool comFoto, string campoPesquisa)
        {

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobBuscaCadastroVeiculo r;
            TMobBuscaCadastroVeiculoResultado res;
            string resultado;

            r = new TMobBuscaCadastroVeiculo();
            res = new TMobBuscaCadastroVeiculoResultado();

            r.IdUsuario = Configuracoes.IdUsuario;
            r.Empresa = empresa;
            r.Veiculo = veiculo;
            r.ComFoto = comFoto;
            r.CampoPesquisa = campoPesquisa;


            resultado = HttpExecute("Comandos/BuscaCadastroVeiculo.ashx", r, false);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TMobBuscaCadastroVeiculoResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;

        }


        /// <summary>
        /// Fetches appointments for the given companies, departments and date range, with session
        /// validation off.
        /// </summary>
        public TMobBuscaListaAgendamentosResultado BuscaListaAgendamentos(string listaEmpresas,  string listaDepartamentos, string dataInicio, string dataFim, int empresa, int revenda, int contato)
        {

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobBuscaListaAgendamentos r;
            TMobBuscaListaAgendamentosResultado res;
            string resultado;

            r = new TMobBuscaListaAgendamentos();
            res = new TMobBuscaListaAgendamentosResultado();

            r.IdUsuario = Configuracoes.IdUsuario;
            r.ListaEmpresas = listaEmpresas;
            r.DataInicio = dataInicio;
            r.DataFim = dataFim;
            r.Empresa = empresa;
            r.Revenda = revenda;
            r.Contato = contato;
            r.ListaDepartamentos = listaDepartamentos;

            // Users without the view-all permission are restricted to their own DMS code, and
            // users with it send -1 instead.
            if (!this.PermissaoFuncao(TDicFuncao.FuncaoVisualizaTodosAgendamentosOficina, false))
            {
                r.Usuario = Configuracoes.CodigoDMS;
            }
            else
            {
                r.Usuario = -1;
            }



            resultado = HttpExecute("Comandos/BuscaListaAgendamentos.ashx", r, false);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TMobBuscaListaAgendamentosResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;
        }


        /// <summary>
        /// Fetches delivery schedules filtered by companies, dates, sale type, origin, chassis and
        /// billing status. The user's group is always added from the settings.
        /// </summary>
        public TBuscaAgendaEntregaResultado BuscaAgendaEntrega(string listaEmpresas, DateTime? dataInicial, DateTime? dataFinal,
            string colunaData, string tipoVenda, string novoUsado, int idEmpresa, double idAgendamento,
            string listaClientes, int idEmpresaGrupo, string listaAgendamentos, string listaDepartamentos,
            string origemVenda, string chassi, string statusFaturados)
        {

            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TBuscaAgendaEntrega r;
            TBuscaAgendaEntregaResultado res;

            r = new TBuscaAgendaEntrega();
            res = new TBuscaAgendaEntregaResultado();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;
            r.ListaEmpresas = listaEmpresas;
            r.DataInicial = dataInicial;
            r.DataFinal = dataFinal;
            r.IdEmpresa = idEmpresa;
            r.IdAgendamento = idAgendamento;
            r.ListaClientes = listaClientes;
            r.IdEmpresaGrupo = idEmpresaGrupo;
            r.ListaAgendamentos = listaAgendamentos;
            r.ColunaData = colunaData;
            r.TipoVenda = tipoVenda;
            r.NovoUsado = novoUsado;
            r.ListaDepartamentos = listaDepartamentos;
            r.OrigemVenda = origemVenda;
            r.Chassi = chassi;
            r.IdGrupo = Configuracoes.IdGrupo;
            r.StatusFaturados = statusFaturados;



            resultado = HttpExecute("Comandos/BuscaAgendaEntrega.ashx", r, true);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TBuscaAgendaEntregaResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;
        }


        /// <summary>
        /// Updates reception or completion status of a workshop appointment in the DMS through the
        /// main server. It returns an error result without a request when the user has no DMS code.
        /// </summary>
        public TMobAtualizaAgendaOficinaResultado AtualizaAgendaOficinaDMS(int empresa, int revenda, int contato, int nroOs, string statusRecebimento, string statusConclusao, string chassiAgendamento)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TAtualizaAgendaOficinaDMS r;
            TMobAtualizaAgendaOficinaResultado res;

            r = new TAtualizaAgendaOficinaDMS();
            res = new TMobAtualizaAgendaOficinaResultado();

            // This check runs before the session fields are set and before any database access.
            if (Configuracoes.CodigoDMS <= 0)
            {
                res.Erro = true;
                res.MensagemErro = "Usuário não possui correspondência no DMS.";
                
                return res;
            }

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            //Recuperar Codigo da Loja
            DataBase db;
            DBLocalOperacoes dbo;
            string cmdSql;
            db = new DataBase(this.configApp.DominioLogin, Modulo);
            dbo = new DBLocalOperacoes(db);
            // Looks up the local ID_ARQUIVO of the company/store pair in GER_EMPRESA, which
            // AtualizaDadosGerais* fills, to send as IdEmpresa.
            cmdSql = "select ID_ARQUIVO from GER_EMPRESA " +
                "  where EMPRESA_DMS = " + empresa.ToString() +
                "  and REVENDA_DMS = " + revenda.ToString();
            r.IdEmpresa = dbo.ExecutaSQLInteger(cmdSql);
            db.close();

            r.Operacao = new TMobAtualizaAgendaOficina();
            r.Operacao.Empresa = empresa;
            r.Operacao.Revenda = revenda;
            r.Operacao.Contato = contato;
            r.Operacao.NroOS = nroOs;
            r.Operacao.StatusRecebimento = statusRecebimento;
            r.Operacao.UsuarioAcao = Configuracoes.CodigoDMS;
            r.Operacao.StatusConclusao = statusConclusao;
            r.Operacao.ChassiAgendamento = chassiAgendamento;


            resultado = HttpExecute("Comandos/AtualizaAgendaOficinaDMS.ashx", r, true);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TMobAtualizaAgendaOficinaResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;
        }

        /// <summary>
        /// Links or unlinks a business (PJ) client to an individual client, with session validation
        /// off.
        /// </summary>
        public bool ConectarContaPJ(double idCliente, double idClientePJ, bool excluir)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobConectaPJ r;
            TResposta res;
            string resultado;

            r = new TMobConectaPJ();
            res = new TResposta();

            r.IdCliente = idCliente;
            r.IdClientePJ = idClientePJ;
            r.Excluir = excluir;
            r.IdUsuario = Configuracoes.IdUsuario;

            resultado = HttpExecute("Comandos/ConectarClientePJ.ashx", r, false);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro.Equals(""))
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends a chat or lead message and runs the given queries in the same request, filling
        /// ListaCds from the reply. Whatever the outcome, it then deletes the local pending rows of
        /// that chat, so the placeholders inserted by GravaLeadMensagemLocal or
        /// GravaChatMensagemLocal disappear even when sending failed. The return value is true only
        /// if the message was accepted and the tables were filled.
        /// </summary>
        public bool LeadMensagem(double idChat, string mensagem, bool comandoTermino, string[] ListaComandoSQL, ERPDataTable[] ListaCds, int tipo, double idArquivo, bool encerraAtendimento, double idChatLeitura, double idMensagemLida)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            bool lcResultado = false;

            TChatMensagem chat = new TChatMensagem();
            TChatMensagemResultado retorno = new TChatMensagemResultado();
            chat.GravarLog = Configuracoes.LogAtivo;
            chat.IdUsuario = Configuracoes.IdUsuario;
            chat.SessionId = Configuracoes.SessionId;

            chat.IdChat = idChat;
            chat.Mensagem = mensagem;
            // OrigemMobile is set to true only in the customer-app module.
            chat.OrigemMobile = false;
            chat.IdChatLeitura = idChatLeitura;
            chat.IdMensagemLida = idMensagemLida;

            

            if (this.Modulo == TModuloApp.ClienteFinal)
            {
                chat.OrigemMobile = true;
            }

            chat.ComandoTermino = comandoTermino;

            // The piggybacked queries use the same format as BuscaDados, so ListaCds must align
            // with ListaComandoSQL.
            chat.BuscaDados = BuscaDadosPrepara(ListaComandoSQL, ListaCds, null, null);
            chat.Tipo = tipo;
            chat.IdArquivo = idArquivo;
            chat.EncerraAtendimento = encerraAtendimento;

            string resultado = HttpExecute("Comandos/ChatMensagem.ashx", chat, true);

            // On a null reply the parsing is skipped, but the cleanup below still runs.
            if (resultado != null)
            {
                retorno = ut.FromJson<TChatMensagemResultado>(resultado);
                lcMensagemErro = ut.getMensagemErro();
                if (lcMensagemErro.Equals(""))
                {
                    if (retorno.Erro)
                    {
                        lcMensagemErro = retorno.MensagemErro;
                    }
                    else
                    {


                        // The tables are filled from the nested RetornoDados of the chat result.
                        lcResultado = BuscaDadosFinaliza(retorno.RetornoDados.GrupoCampos, ref ListaCds, retorno.RetornoDados.ListaDados);
                    }
                }
            }

            DataBase db;
            DBLocalOperacoes dbo;
            string comando;
            string ct;

            db = new DataBase(this.configApp.DominioLogin, this.Modulo);
            dbo = new DBLocalOperacoes(db);

            // Staff modules keep pending lead messages in LEAD_ITEM, and the customer app keeps
            // chat messages in CHAT_ITEM.
            ct = "LEAD_ITEM";

            if (this.Modulo == TModuloApp.ClienteFinal)
            {
                ct = "CHAT_ITEM";
            }

            // Only rows still flagged PENDENTE = 1 for this chat are removed.
            comando = "delete from " + ct + " where ID_CHAT = " + idChat.ToString() +
                " and PENDENTE = 1";
            dbo.ExecutaComando(comando);

            db.close();

            return lcResultado;
        }

        /// <summary>
        /// Opens the store page of this app through Device.OpenUri, using the AppStoreId from the
        /// app configuration.
        /// </summary>
        public void AbreAppNaLoja()
        {
            Device.OpenUri(new Uri("itms-apps://itunes.apple.com/us/app/" + this.configApp.AppStoreId + "?l=pt&ls=1&mt=8"));
        }

        /// <summary>
        /// Checks the current session on the server. Because validation is on, an invalid session
        /// makes HttpExecute log in again with the stored credentials, which is why AlteraSenha
        /// calls it after saving new ones.
        /// </summary>
        private bool ValidaSessao()
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TRequisicao r;
            TResposta resp;

            r = new TRequisicao();
            resp = new TResposta();






            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            // A reply without error counts as a valid session.
            resultado = HttpExecute("Comandos/ValidaSessao.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            resp = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro.Equals(""))
            {
                if (resp.Erro)
                {
                    lcMensagemErro = resp.MensagemErro;
                }
                else
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Cancels a DMS appointment and returns true only when the server sets OperacaoOkString to
        /// "S".
        /// </summary>
        public bool CancelaAgendamento(int Empresa, int Revenda, int Contato)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobCancelaAgendamento r;
            TResposta res;
            string resultado;

            r = new TMobCancelaAgendamento();
            res = new TResposta();

            r.Empresa = Empresa;
            r.Revenda = Revenda;
            r.Contato = Contato;
            r.IdUsuario = Configuracoes.IdUsuario;


            resultado = HttpExecute("Comandos/CancelaAgendamento.ashx", r, false);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    // The server message is kept even on success, so the caller can show it
                    // through getMensagemErro.
                    lcMensagemErro = res.MensagemErro;
                    return res.OperacaoOkString == "S";
                }
            }

            return false;
        }

        /// <summary>
        /// Finds a local chat in progress (ANDAMENTO = 1) for a department, given its id or its
        /// type. It returns the chat ID, and stays 0 when no department can be resolved.
        /// </summary>
        public double BuscaChatAndamento(int tipoDepto, int codigoDepto)
        {
            string cmdSql;
            ERPDataTable dt;
            DataBase db;
            DBLocalOperacoes dbo;
            string lcCodigoDepto = "";

            double lcResultado = 0;

            db = new DataBase(this.configApp.DominioLogin, Modulo);
            dbo = new DBLocalOperacoes(db);

            // A positive department id is used directly, and the type lookup runs only otherwise.
            if (codigoDepto > 0)
            {
                lcCodigoDepto = codigoDepto.ToString();
            }
            else
            {
                // The type lookup reads local GER_DEPARTAMENTO, which the refresh methods fill.
                cmdSql = "select ID_DEPARTAMENTO from GER_DEPARTAMENTO where TIPO = " + tipoDepto.ToString();
                lcCodigoDepto = dbo.ExecutaSQLString(cmdSql);
            }


            if (!Utils.StringEmpty(lcCodigoDepto))
            {
                // The result is whatever ExecutaSQLDouble returns for the first matching chat id.
                cmdSql = "select ID from CHAT_CAPA " +
                         " where ID_DEPARTAMENTO = " + lcCodigoDepto + " and ANDAMENTO = 1 ";
                lcResultado = dbo.ExecutaSQLDouble(cmdSql);
            }

            db.close();

            return lcResultado;
        }


        /// <summary>
        /// Opens a new chat with department, company, subject and optional attendant. In the Geral
        /// module a successful creation also refreshes the local lead list so the new chat appears.
        /// </summary>
        public TChatNovoResultado ChatNovo(int IdDepartamento, int IdEmpresa, string Assunto, double IdUsuarioTomador, double IdAtendimento, double IdCliente)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TChatNovo r;
            string resultado;
            TChatNovoResultado res;

            r = new TChatNovo();
            res = new TChatNovoResultado();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.IdCliente = IdCliente;
            r.Assunto = Assunto;
            r.IdDepartamento = IdDepartamento;
            r.IdUsuarioTomador = IdUsuarioTomador;
            r.IdEmpresa = IdEmpresa;
            r.IdAtendimento = IdAtendimento;


            resultado = HttpExecute("Comandos/ChatNovo.ashx", r, true);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TChatNovoResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }



            // AtualizaLeadsCapa runs only when the reply has no error and a positive IdChat.
            if (!res.Erro && res.IdChat > 0 && this.Modulo == TModuloApp.Geral)
            {
                AtualizaLeadsCapa();
            }

            return res;
        }


        /// <summary>
        /// Fetches vehicle data by chassis or plate for a client. Which endpoint is used depends on
        /// localServicos, and session validation is on only for the main service.
        /// </summary>
        public TMobBuscaDadosChassiResultado BuscaDadosChassi(string chassi, string placa, double idCliente)
        {

            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobBuscaDadosChassi r;
            string resultado;
            TMobBuscaDadosChassiResultado res;

            r = new TMobBuscaDadosChassi();
            res = new TMobBuscaDadosChassiResultado();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;
            r.Chassi = chassi;
            r.Placa = placa;
            r.IdEmpresaGrupo = Configuracoes.IdEmpresaGrupo;
            r.IdCliente = idCliente;

            // The main server is called at BuscaDadosChassiDMS.ashx and the DMS server at
            // BuscaDadosChassi.ashx.
            String comando = "Comandos/BuscaDadosChassiDMS.ashx";

            if (this.localServicos == TTipoLocalServicos.LOCAL_DMS)
            {
                comando = "Comandos/BuscaDadosChassi.ashx";
            }

            // With LOCAL_DMS, HttpExecute sends the request to UrlServicosDMS.
            resultado = HttpExecute(comando, r, this.localServicos == TTipoLocalServicos.LOCAL_PRINCIPAL);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TMobBuscaDadosChassiResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;
        }

        /// <summary>
        /// Converts the device's current time to server time, the inverse of ConverteHoraLocal.
        /// </summary>
        public DateTime DataHoraServidor()
        {
            DateTime dt;
            int multiplicador;

            dt = ut.DataHoraAtual();
            // The delta is negated. For example, with a delta of -1, 09:00 on the device becomes
            // 10:00 server time.
            multiplicador = getDiferencaHorasFuso() * -1;

            return dt.AddHours(multiplicador);
        }

        /// <summary>
        /// Inserts an unsent chat message into local CHAT_ITEM with PENDENTE = 1 and returns the id
        /// from dbo.insert. LeadMensagem later deletes these pending rows for the chat.
        /// </summary>
        public long GravaChatMensagemLocal(string mensagem, double idChat, int tipo, double idArquivo)
        {
            ContentValuesProp bd;
            DataBase db;
            DBLocalOperacoes dbo;
            long sequenceId;

            bd = new ContentValuesProp();
            bd.put("ID_CHAT", idChat);
            bd.put("MENSAGEM", mensagem);
            // The timestamp is in server time, so the placeholder is stamped on the same clock as
            // the server's times.
            bd.put("DTA_MENSAGEM", DataHoraServidor());
            bd.put("PENDENTE", 1);
            bd.put("ID_USUARIO", Configuracoes.IdUsuario);

            bd.put("TIPO", tipo);
            if (idArquivo > 0)
            {
                bd.put("ID_ARQUIVO", idArquivo);
            }






            db = new DataBase(this.configApp.DominioLogin, Modulo);
            dbo = new DBLocalOperacoes(db);

            // The return value is the id dbo.insert reports for the new row.
            sequenceId = dbo.insert("CHAT_ITEM", null, bd);

            db.close();

            return sequenceId;
        }

        /// <summary>
        /// Fetches the customer's last service, or just a count of them. In the customer app a
        /// successful reply also replaces local FAT_LISTA_CLIENTE with the client ids the server
        /// sent, which BuscaPromocao later uses.
        /// </summary>
        public TMobBuscaUltimoServicoResultado BuscaUltimoServico(double idClienteDMS, bool ApenasQuantidade, bool MostraHistoricoGarantia, int empresa)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobBuscaUltimoServico r;
            TMobBuscaUltimoServicoResultado res;
            string resultado;


            r = new TMobBuscaUltimoServico();
            res = new TMobBuscaUltimoServicoResultado();

            r.IdCliente = idClienteDMS;
            r.MostraHistoricoGarantia = MostraHistoricoGarantia;
            r.CategoriasOsExibir = Configuracoes.CategoriasOsExibir;
            r.ApenasQuantidade = ApenasQuantidade;
            r.Empresa = empresa;
            r.IdUsuario = Configuracoes.IdUsuario;

            resultado = HttpExecute("Comandos/BuscaUltimoServico.ashx", r, false);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TMobBuscaUltimoServicoResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            // The local list is rewritten only after an error-free reply in the ClienteFinal
            // module.
            if (!res.Erro && this.Modulo == TModuloApp.ClienteFinal)
            {
                DataBase db;
                DBLocalOperacoes dbo;

                db = new DataBase(this.configApp.DominioLogin, this.Modulo);
                dbo = new DBLocalOperacoes(db);

                using (SqliteTransaction trans = db.Conexao.BeginTransaction())
                {
                    // The list is cleared first, so an empty ListaClientes leaves
                    // FAT_LISTA_CLIENTE empty.
                    db.execSQL("delete from FAT_LISTA_CLIENTE", trans);

                    if (!Utils.StringEmpty(res.ListaClientes))
                    {
                        String[] clis;
                        // For example, "101,205" becomes two rows, 101 and 205.
                        clis = res.ListaClientes.Split(',');

                        foreach (string c in clis)
                        {
                            // Each id is inserted without quotes, so the server's list is expected
                            // to hold numeric ids only.
                            db.execSQL("insert into FAT_LISTA_CLIENTE (CLIENTE) values (" + c + ")", trans);
                        }
                    }

                    trans.Commit();

                }

                db.close();
            }

            return res;
        }


        /// <summary>
        /// Fetches the vehicles of several clients, optionally leaving out those of business
        /// partners, with session validation off.
        /// </summary>
        public TMobBuscaListaVeiculosResultado BuscaListaVeiculos(double[] listaIds, bool ignorarSocios)
        {

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobBuscaListaVeiculos r;
            TMobBuscaListaVeiculosResultado res;
            string resultado;

            r = new TMobBuscaListaVeiculos();
            res = new TMobBuscaListaVeiculosResultado();

            r.ListaIdCliente = listaIds;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.IgnorarSocios = ignorarSocios;



            resultado = HttpExecute("Comandos/BuscaListaVeiculos.ashx", r, false);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TMobBuscaListaVeiculosResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;

        }


        /// <summary>
        /// Fetches free delivery time slots for a company, store, user and date, with session
        /// validation off.
        /// </summary>
        public TMobBuscaHorarioEntregaResultado BuscaHorarioEntrega(int Empresa, int Revenda, int Usuario, DateTime data)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobBuscaHorarioEntrega r;
            TMobBuscaHorarioEntregaResultado res;
            string resultado;

            r = new TMobBuscaHorarioEntrega();
            res = new TMobBuscaHorarioEntregaResultado();

            r.Empresa = Empresa;
            r.Revenda = Revenda;
            r.Usuario = Usuario;
            r.Data = data;
            r.IdUsuario = Configuracoes.IdUsuario;



            resultado = HttpExecute("Comandos/BuscaHorarioEntrega.ashx", r, false);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TMobBuscaHorarioEntregaResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;
        }


        /// <summary>
        /// Fetches check-in data by company, id, contact, chassis or client, with session
        /// validation. The user's company group is added from the settings.
        /// </summary>
        public TBuscaDadosCheckinResultado BuscaDadosCheckin(int idEmpresa, double idCheckin, int contato, string operacao,
            string chassi, int cliente, string nomeCliente, string tipo)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TBuscaDadosCheckin r;
            TBuscaDadosCheckinResultado res;

            r = new TBuscaDadosCheckin();
            res = new TBuscaDadosCheckinResultado();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;
            r.IdEmpresaGrupo = Configuracoes.IdEmpresaGrupo;

            r.IdEmpresa = idEmpresa;
            r.IdCheckin = idCheckin;
            r.Contato = contato;
            r.Operacao = operacao;
            r.Chassi = chassi;
            r.Cliente = cliente;
            r.NomeCliente = nomeCliente;
            r.Tipo = tipo;

            resultado = HttpExecute("Comandos/BuscaDadosCheckin.ashx", r, true);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TBuscaDadosCheckinResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;
        }

        /// <summary>
        /// Fetches a DMS workshop appointment by company, store and contact through the main
        /// server. The user's group is added from the settings.
        /// </summary>
        public TMobBuscaDadosAgendaOficinaResultado BuscaDadosAgendaOficinaDMS(int empresa, int revenda, int contato)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            string resultado;
            TBuscaDadosAgendaOficinaDMS r;
            TMobBuscaDadosAgendaOficinaResultado res;

            r = new TBuscaDadosAgendaOficinaDMS();
            res = new TMobBuscaDadosAgendaOficinaResultado();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.Empresa = empresa;
            r.Revenda = revenda;
            r.Contato = contato;
            r.IdGrupo = Configuracoes.IdGrupo;


            resultado = HttpExecute("Comandos/BuscaDadosAgendaOficinaDMS.ashx", r, true);

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TMobBuscaDadosAgendaOficinaResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;
        }





        /// <summary>
        /// Approves or rejects a request, sending a subject and a message, with session validation.
        /// </summary>
        public bool AprovaRejeitaSolicitacao(bool aprovar, string assunto, string mensagem, double idSolicitacao)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TAprovaRejeitaSolicitacao r;
            string resultado;
            TResposta res;

            r = new TAprovaRejeitaSolicitacao();
            res = new TResposta();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.Aprovar = aprovar;
            r.Assunto = assunto;
            r.IdSolicitacao = idSolicitacao;
            r.Mensagem = mensagem;


            resultado = HttpExecute("Comandos/AprovaRejeitaSolicitacao.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Registers an approval request for the logged-in customer and the given company, with
        /// session validation.
        /// </summary>
        public bool IncluiAprovacao(string descricao, TTipoAprovacao tipo, int IdEmpresa, string campoAux1, string campoAux2)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TIncluiAprovacao r;
            string resultado;
            TResposta res;

            r = new TIncluiAprovacao();
            res = new TResposta();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.IdCliente = Configuracoes.IdClienteUsuario;
            r.IdEmpresa = IdEmpresa;
            r.Descricao = descricao;
            r.CampoAux1 = campoAux1;
            r.CampoAux2 = campoAux2;


            resultado = HttpExecute("Comandos/IncluiAprovacao.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }





        /// <summary>
        /// Asks the server to send a push notification to a client with title, message, origin and
        /// company.
        /// </summary>
        public bool EnviaPush(double idCliente, string titulo, string mensagem, TOrigemNotificacao origem, int IdEmpresa)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TEnviaPush r;
            string resultado;
            TResposta res;

            r = new TEnviaPush();
            res = new TResposta();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.IdCliente = idCliente;
            r.Mensagem = mensagem;
            r.Titulo = titulo;
            r.IdEmpresa = IdEmpresa;
            r.Origem = origem;



            resultado = HttpExecute("Comandos/EnviaPush.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Registers a vehicle in the DMS for a client under the user's default company and store,
        /// temporarily switching to LOCAL_DMS and back like CalculaPeriodicosDMS.
        /// </summary>
        public bool IncluiChassiDMS(double idClienteDMS, string placa, string modelo, int kmAtual, DateTime dataPrimeiraVenda)
        {

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobIncluiChassi d;
            TResposta retorno;
            bool lcAux;

            d = new TMobIncluiChassi();
            retorno = new TResposta();

            // AnoModelo is sent as the fixed value 1.
            d.AnoModelo = 1;
            d.Cliente = idClienteDMS;
            d.DataPrimeiraVenda = dataPrimeiraVenda;
            d.KmAtual = kmAtual;
            d.Empresa = Configuracoes.EmpresaPadraoDMS;
            d.Revenda = Configuracoes.RevendaPadraoDMS;
            d.Modelo = modelo;
            // The plate is sent without its mask, as returned by ut.RemoveMascara.
            d.Placa = ut.RemoveMascara(placa);
            d.IdUsuario = Configuracoes.IdUsuario;

            // True when the location was not DMS, meaning it has to be switched back after the
            // call.
            lcAux = (this.localServicos != TTipoLocalServicos.LOCAL_DMS);

            this.localServicos = TTipoLocalServicos.LOCAL_DMS;
            string resultado = HttpExecute("Comandos/IncluiChassi.ashx", d, false);


            if (lcAux)
            {
                this.localServicos = TTipoLocalServicos.LOCAL_PRINCIPAL;
            }

            if (resultado == null)
            {
                return false;
            }

            retorno = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (retorno.Erro)
                {
                    lcMensagemErro = retorno.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates or updates a DMS vehicle file with the given data. It uses the current service
        /// location without switching it, and the user's DMS code is sent as UsuarioAcao.
        /// </summary>
        public bool AtualizaFichaVeiculoDMS(string operacao, string chassi, int anoFabricacao, int anoModelo, string combustivel, string cor, string engenharia,
            string modelo, string placa, string tipoPintura, string tipoVeiculo, string data1Venda, string renavam, int clienteProprietario, int empresa, int revenda)
        {

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobAtualizaFichaVeiculo d;
            TResposta retorno;

            d = new TMobAtualizaFichaVeiculo();
            retorno = new TResposta();

            d.Operacao = operacao;
            d.IdUsuario = Configuracoes.IdUsuario;
            d.UsuarioAcao = Configuracoes.CodigoDMS;
            d.Chassi = chassi;
            d.AnoFabricacao = anoFabricacao;
            d.AnoModelo = anoModelo;
            d.Combustivel = combustivel;
            d.Cor = cor;
            d.Engenharia = engenharia;
            d.Modelo = modelo;
            d.Placa = ut.RemoveMascara(placa);
            d.TipoPintura = tipoPintura;
            d.TipoVeiculo = tipoVeiculo;
            d.Data1Venda = data1Venda;
            d.Renavam = renavam;
            d.ClienteProprietario = clienteProprietario;
            d.Empresa = empresa;
            d.Revenda = revenda;

            string resultado = HttpExecute("Comandos/AtualizaFichaVeiculo.ashx", d, false);
            if (resultado == null)
            {
                return false;
            }

            retorno = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (retorno.Erro)
                {
                    lcMensagemErro = retorno.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the dispatcher (despachante) step of a DMS vehicle record, using the current
        /// service location and the user's DMS code.
        /// </summary>
        public bool AtualizaCadastroVeiculoDMS(int empresa, string veiculo, string operacaoDespachante, string comentarioDespachante)
        {

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobAtualizaCadastroVeiculo d;
            TResposta retorno;

            d = new TMobAtualizaCadastroVeiculo();
            retorno = new TResposta();

            d.IdUsuario = Configuracoes.IdUsuario;
            d.Empresa = empresa;
            d.Veiculo = veiculo;
            d.OperacaoDespachante = operacaoDespachante;
            d.ComentarioDespachante = comentarioDespachante;
            d.UsuarioAcao = Configuracoes.CodigoDMS;


            string resultado = HttpExecute("Comandos/AtualizaCadastroVeiculo.ashx", d, false);
            if (resultado == null)
            {
                return false;
            }

            retorno = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (retorno.Erro)
                {
                    lcMensagemErro = retorno.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves the preferred store's DMS company and store codes from local GER_EMPRESA and
        /// stores them in the public fields. It returns false, with a message, when no preference
        /// is set or the store is not in the local table.
        /// </summary>
        public bool CarregaEmpresaRevendaPreferencia()
        {
            if (Configuracoes.IdEmpresaPreferencia <= 0)
            {
                lcMensagemErro = "Loja de preferência não selecionada.";
                return false;
            }

            DataBase db;
            DBLocalOperacoes dbo;
            ERPDataTable dt;
            string comando;

            db = new DataBase(this.configApp.DominioLogin, Modulo);

            dbo = new DBLocalOperacoes(db);
            // Matches on ID_ARQUIVO, the server company id that the refresh methods store under
            // that name.
            comando = "select * from GER_EMPRESA where ID_ARQUIVO = " + Configuracoes.IdEmpresaPreferencia.ToString();
            dt = dbo.BuscaDados(comando);
            db.close();

            // A store missing from the local cache leaves both public fields unchanged.
            if (dt.Count() == 0)
            {
                lcMensagemErro = "Loja de preferência não localizada.";
                return false;
            }

            // Only the first matching row is used.
            EmpresaDMSPreferencia = Convert.ToInt32(dt.Rows[0]["EMPRESA_DMS"]);
            RevendaDMSPreferencia = Convert.ToInt32(dt.Rows[0]["REVENDA_DMS"]);

            return true;
        }

        /// <summary>
        /// Removes a vehicle from a client in the DMS under the preferred store, switching to
        /// LOCAL_DMS for the call.
        /// </summary>
        public bool ExcluiVeiculoDMS(double idClienteDMS, string chassi, string placa,  string NomeProprietario, string TelefoneProprietario)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            // The preferred store has to resolve first, and its error message is kept for the
            // caller.
            if (!this.CarregaEmpresaRevendaPreferencia())
            {
                return false;
            }


            TMobExcluiVeiculo d;
            TResposta retorno;

            d = new TMobExcluiVeiculo();
            retorno = new TResposta();

            d.Chassi = chassi;
            d.IdClienteDMS = idClienteDMS;
            d.Empresa = EmpresaDMSPreferencia;
            d.Revenda = RevendaDMSPreferencia;
            d.NomeProprietario = NomeProprietario;
            d.TelefoneProprietario = TelefoneProprietario;
            d.Placa = placa;
            d.IdUsuario = Configuracoes.IdUsuario;

            // Restores LOCAL_PRINCIPAL afterwards only if the instance was not already on DMS.
            bool lcAux = (this.localServicos != TTipoLocalServicos.LOCAL_DMS);

            this.localServicos = TTipoLocalServicos.LOCAL_DMS;
            string resultado = HttpExecute("Comandos/ExcluiVeiculo.ashx", d, false);
            
            if (lcAux)
            {
                this.localServicos = TTipoLocalServicos.LOCAL_PRINCIPAL;
            }

            if (resultado == null)
            {
                return false;
            }

            retorno = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (retorno.Erro)
                {
                    lcMensagemErro = retorno.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Changes the password and optionally the login on the server. On success it saves them
        /// locally and calls ValidaSessao, which logs in again with them if the server ended the
        /// session.
        /// </summary>
        public bool AlteraSenha(string novaSenha, string novoLogin)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TAlteraSenha r;
            TResposta res;
            string resultado;

            r = new TAlteraSenha();
            res = new TResposta();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            // The new password is sent through CriptografaSenha, while SenhaAtual is the stored
            // value exactly as saved.
            r.NovaSenha = ut.CriptografaSenha(novaSenha);
            r.SenhaAtual = Configuracoes.Senha;

            // In modules other than Geral the server receives the new login with the domain
            // suffix, while the local copy saved below has no suffix, because EfetuaLogin adds it.
            if (!Utils.StringEmpty(novoLogin))
            {
                if (this.Modulo == TModuloApp.Geral)
                {
                    r.NovoLogin = novoLogin;
                }else
                {
                    r.NovoLogin = novoLogin + this.configApp.DominioLogin;
                }
            }
            else
            {
                r.NovoLogin = "";
            }



            resultado = HttpExecute("Comandos/AlteraSenha.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    // Reloads before editing so that only Senha and Login change in the stored
                    // settings.
                    CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

                    if (!Utils.StringEmpty(novaSenha))
                    {
                        Configuracoes.Senha = ut.CriptografaSenha(novaSenha);
                    }

                    if (!Utils.StringEmpty(novoLogin))
                    {
                        this.Configuracoes.Login = novoLogin;
                    }

                    CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);


                    // Its result is not used, and the method returns true once the server accepted
                    // the change.
                    ValidaSessao();



                    return true;
                }
            }

            return false;
        }

        
        /// <summary>
        /// Reports that a notification was received or read. The reply is not inspected, so
        /// failures are silent.
        /// </summary>
        public void ConfirmaLeituraNotificacao(string idNotificacao, bool recebimento, TTipoPush tipo)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TConfirmaLeituraNotificacao r;
            TResposta res;
            String resultado;

            r = new TConfirmaLeituraNotificacao();
            res = new TResposta();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;
            r.IdNotificacao = idNotificacao;
            r.Recebimento = recebimento;
            r.Tipo = tipo;

            // Session validation is off, so this call never triggers a new login.
            resultado = HttpExecute("Comandos/ConfirmaLeituraNotificacao.ashx", r, false);
        }

        /// <summary>
        /// Ends the server session. It returns true at once when no session exists, and otherwise
        /// clears saved screen states and calls the server. The local login flags and credentials
        /// are not changed here.
        /// </summary>
        public bool FecharSessao()
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            // No session id means nothing to close, so no request is made and GER_DEFAULT is kept.
            if (Utils.StringEmpty(Configuracoes.SessionId))
            {
                return true;
            }
            
            // Screen states are deleted before the request, so they are gone even if the server
            // call fails.
            LimpaDefault();

            TResposta res;
            string resultado;

            res = new TResposta();

            TFechaSessao r = new TFechaSessao();

            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;
            r.GravarLog = Configuracoes.LogAtivo;

            // Only the customer app sends its push token along with the close.
            if (this.Modulo == TModuloApp.ClienteFinal)
            {
                r.TokenId = Configuracoes.TokenId;
            }

            resultado = HttpExecute("Comandos/FecharSessao.ashx", r, false);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends the CPF to update the customer's record on the server, taking the client id from
        /// the local FAT_CLIENTE row.
        /// </summary>
        public bool AtualizaCadastro(string CPF)
        {
            DataBase db;
            DBLocalOperacoes dbo;
            double idCliente;
            string c;

            db = new DataBase(this.configApp.DominioLogin, Modulo);
            dbo = new DBLocalOperacoes(db);
            c = "select ID from FAT_CLIENTE";
            // Reads the single client row stored by AtualizaDadosGeraisConcessionaria. The lookup
            // runs before the login process check and the settings reload.
            idCliente = dbo.ExecutaSQLInteger(c);
            db.close();

            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TAtualizaCadastro r;
            string resultado;
            TResposta res;

            r = new TAtualizaCadastro();
            res = new TResposta();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;
            r.CPF = CPF;
            r.IdCliente = idCliente;

            resultado = HttpExecute("Comandos/AtualizaCadastro.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }



        /// <summary>
        /// Updates the customer's registration in the DMS with the user's default company and
        /// store. It switches to LOCAL_DMS for the call, and AtualizaCadastro.ashx reaches a
        /// different server than AtualizaCadastro uses.
        /// </summary>
        public bool AtualizaCadastroDMS(DateTime? dataNascimento, string login, string telefone, string nome, int usuarioAcao,
            string origem, int cliente)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TMobAtualizaCadastro gd = new TMobAtualizaCadastro();
            TMobAtualizaCadastroResultado retorno = new TMobAtualizaCadastroResultado();

            gd.Empresa = Configuracoes.EmpresaPadraoDMS;
            gd.Revenda = Configuracoes.RevendaPadraoDMS;
            gd.Nome = nome;
            gd.DataNascimento = dataNascimento;
            gd.Email = login;
            gd.Telefone = telefone;
            gd.IdClienteDMS = cliente;
            gd.IdUsuario = Configuracoes.IdUsuario;
            gd.UsuarioAcao = usuarioAcao;
            gd.Origem = origem;

            // Same save, switch and restore pattern as the other DMS calls.
            bool lcAux = (this.localServicos != TTipoLocalServicos.LOCAL_DMS);

            this.localServicos = TTipoLocalServicos.LOCAL_DMS;
            string resultado = HttpExecute("Comandos/AtualizaCadastro.ashx", gd, false);

            if (lcAux)
            {
                this.localServicos = TTipoLocalServicos.LOCAL_PRINCIPAL;
            }

            if (resultado == null)
            {
                return false;
            }

            retorno = ut.FromJson<TMobAtualizaCadastroResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (retorno.Erro)
                {
                    lcMensagemErro = retorno.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates an attendance (lead) on the main server, forcing LOCAL_PRINCIPAL for the call.
        /// The result object carries transport or parse failures as Erro = true.
        /// </summary>
        public TResposta IncluiAtendimento(string descricaoAtendimento, string origem, bool leadPendente, int idOrigemTrafego,
            bool iniciativaAtivo, int idEmpresa, bool origemAplicativo,
            double idUsuarioAcao, double idUsuarioEncaminhado, double idCliente)
        {

            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TResposta res;
            TIncluiAtendimento r;

            res = new TResposta();
            r = new TIncluiAtendimento();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            

            r.DescricaoAtendimento = descricaoAtendimento;
            r.IdEmpresa = idEmpresa;
            r.IdCliente = idCliente;
            r.Origem = origem;
            r.LeadPendente = leadPendente;
            r.IdOrigemTrafego = idOrigemTrafego;
            r.IniciativaAtivo = iniciativaAtivo;
            r.OrigemAplicativo = origemAplicativo;
            r.IdUsuarioEncaminhado = idUsuarioEncaminhado;
            r.IdUsuarioAcao = idUsuarioAcao;
            

            // The reverse of the DMS pattern: this method is switched to the main service, and
            // LOCAL_DMS is restored afterwards only when the instance started there.
            bool lcAux = (this.localServicos != TTipoLocalServicos.LOCAL_PRINCIPAL);

            this.localServicos = TTipoLocalServicos.LOCAL_PRINCIPAL;
            string resultado = HttpExecute("Comandos/IncluiAtendimento.ashx", r, true);

            if (lcAux)
            {
                this.localServicos = TTipoLocalServicos.LOCAL_DMS;
            }

            if (resultado == null)
            {
                res.Erro = true;
                res.MensagemErro = getMensagemErro();
                return res;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (!Utils.StringEmpty(lcMensagemErro))
            {
                res.Erro = true;
                res.MensagemErro = lcMensagemErro;
            }

            return res;
        }

        /// <summary>
        /// Creates a sales contact directly in the DMS under LOCAL_DMS, with session validation
        /// off.
        /// </summary>
        public bool IncluiAtendimentoDMS(int empresa, int revenda, string descricaoContato, double cliente, string modelo, string ativoPassivo,
            string novoUsado, string origem, bool origemIntegracao, double preco, string veiculo, string desModelo, string placa)
        {

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TIncluiAtendimentoDMS r;
            
            
            TResposta res;

            r = new TIncluiAtendimentoDMS();
            res = new TResposta();


            r.Empresa = empresa;
            r.Revenda = revenda;
            r.Cliente = cliente;
            r.AtivoPassivo = ativoPassivo;
            r.DescricaoContato = descricaoContato;
            r.Modelo = modelo;
            r.NovoUsado = novoUsado;
            r.OrigemContato = origem;
            r.OrigemIntegracao = origemIntegracao;
            r.Preco = preco;
            r.Veiculo = veiculo;
            r.DesModelo = desModelo;
            r.Placa = placa;
            r.IdUsuario = Configuracoes.IdUsuario;

            // Switches to LOCAL_DMS for the call and back to LOCAL_PRINCIPAL only if the instance
            // was not already on DMS.
            bool lcAux = (this.localServicos != TTipoLocalServicos.LOCAL_DMS);

            this.localServicos = TTipoLocalServicos.LOCAL_DMS;
            string resultado = HttpExecute("Comandos/IncluiAtendimento.ashx", r, false);

            if (lcAux)
            {
                this.localServicos = TTipoLocalServicos.LOCAL_PRINCIPAL;
            }

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }


            return false;

        }

        /// <summary>
        /// Creates a DMS appointment through the main server. The DMS fields are wrapped in
        /// Operacao and the company and client ids are sent alongside, with session validation on.
        /// </summary>
        public bool IncluiAgendamentoDMS(int empresa, int revenda, int vendedor, int departamento, DateTime dataHoraIni, DateTime dataHoraFim, 
            string solicitacao, double cliente, string placa, string chassi, double idCliente, int idEmpresa)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TIncluiAgendamentoDMS r;
            string resultado;
            TResposta res;

            r = new TIncluiAgendamentoDMS();
            res = new TResposta();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.IdEmpresa = idEmpresa;
            r.IdCliente = idCliente;


            // The plate inside the operation is sent without its mask.
            r.Operacao = new TMobIncluiAgendamento();
            r.Operacao.Empresa = empresa;
            r.Operacao.Revenda = revenda;
            r.Operacao.Vendedor = vendedor;
            r.Operacao.Departamento = departamento;
            r.Operacao.DataHoraIni = dataHoraIni;
            r.Operacao.DataHoraFim = dataHoraFim;
            r.Operacao.Solicitacao = solicitacao;
            r.Operacao.Cliente = cliente;
            r.Operacao.Placa = ut.RemoveMascara(placa);
            r.Operacao.Chassi = chassi;
            r.Operacao.IdUsuario = Configuracoes.IdUsuario;

            // This goes to the current service location with validation on, unlike the direct DMS
            // calls above.
            resultado = HttpExecute("Comandos/IncluiAgendamentoDMS.ashx", r, true);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Replaces every stored setting, credentials and session included, with defaults and saves
        /// them.
        /// </summary>
        public void LimpaConfiguracoes()
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);
            this.Configuracoes = new TConfigMobile();
            CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);
        }

        public string getFirebaseTokenId()
        {
            return "";
        }

        /// <summary>
        /// Registers a new customer user and, on success, stores the login and encrypted password
        /// so a later EfetuaLogin("","") can use them. When AtualizaUrlServicos is set, it first
        /// refreshes the DMS URLs and stops if that fails.
        /// </summary>
        public bool IncluiUsuarioConcessionaria(int IdEmpresaGrupo, string nome, string login, string senha, int IdCategoriaCliente,
            string CPF, DateTime? dataNascimento, string telefone)
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            bool lretorno;

            lretorno = false;


            // The URL refresh clears AtualizaUrlServicos on success, so it runs only until it
            // succeeds once.
            if (Configuracoes.AtualizaUrlServicos)
            {
                if (!AtualizaURLServicos(IdEmpresaGrupo))
                {
                    return false;
                }
            }



            if (Utils.StringEmpty(getFirebaseTokenId()))
            {
                GravaLog("iOS - Inclui usuário / erro ao buscar token. NOME: " + nome + " - LOGIN: " + login + " - CPF: "+ CPF +" - Telefone: "+ telefone);
            }

            TIncluiUsuario r;
            TResposta res;


            r = new TIncluiUsuario();
            res = new TResposta();

            r.IdEmpresaGrupo = IdEmpresaGrupo;
            // The domain suffix is added outside Geral, while Email always gets the bare login.
            if (this.Modulo == TModuloApp.Geral)
            {
                r.Login = login;
            }
            else
            {
                r.Login = login + this.configApp.DominioLogin;
            }

            r.Email = login;
            r.Nome = nome;
            // Only the CriptografaSenha form of the password is sent and stored.
            r.Senha = ut.CriptografaSenha(senha);
            r.IdCategoriaCliente = IdCategoriaCliente;
            r.CPF = CPF;
            r.DataNascimento = dataNascimento;
            r.Telefone = telefone;
            r.TokenId = getFirebaseTokenId();
            r.SistemaOperacional = getSistemaOperacional();
            r.Homologacao = false;

            string resultado = HttpExecute("Comandos/IncluiUsuario.ashx", r, false);

            if (resultado == null)
            {
                return lretorno;
            }

            res = ut.FromJson<TResposta>(resultado);

            lcMensagemErro = ut.getMensagemErro();
            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    // The stored login has no suffix, because EfetuaLogin adds it outside Geral.
                    CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);
                    this.Configuracoes.Login = login;
                    this.Configuracoes.Senha = ut.CriptografaSenha(senha);
                    CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);

                    lretorno = true;
                }
            }

            return lretorno;
        }

        // novaSenha: senha provisória aleatória, que quem pediu o reset repassa ao usuário
        public bool ResetarSenha(string login, out string novaSenha)
        {

            // Sets a temporary password for a login on the server. The plain text goes back to the
            // caller through novaSenha and only its CriptografaSenha form is sent.
            TResetarSenha r;
            TResposta res;


            r = new TResetarSenha();
            res = new TResposta();


            r.Dominio = this.configApp.DominioLogin;
            r.Login = login;
            // Five bytes from the cryptographic generator become ten lowercase hex characters. For
            // example, bytes 1F 00 AB 3C 9D give "1f00ab3c9d". The out value is set before the
            // request, so it exists even when false is returned.
            novaSenha = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(5)).ToLowerInvariant();
            // The server receives the same transformation that AlteraSenha and
            // IncluiUsuarioConcessionaria apply, never the plain text.
            r.NovaSenha = ut.CriptografaSenha(novaSenha);



            // The request carries the domain and login but no session, and validation is off.
            string resultado = HttpExecute("Comandos/ResetarSenha.ashx", r, false);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);

            lcMensagemErro = ut.getMensagemErro();
            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                }
                else
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Sends one request and returns the decompressed reply, or null when the body was empty.
        /// The ut error is copied into lcMensagemErro. With ValidaSessao, a reply containing
        /// "SessaoValida":false triggers one new login with the stored credentials and a single
        /// resend of the same request under the new SessionId.
        /// </summary>
        public string HttpExecute(string url, Object Conteudo, bool ValidaSessao = true)
        {
            // Captured before the request so that, after an invalid-session reply, it can be
            // compared with the stored id to see whether another caller has already logged in
            // again.
            string sessaoAtual = Configuracoes.SessionId;
            String pars;

            // Serialization, verifier and compression run in this order, and the resend below
            // undoes and repeats them in the reverse order.
            pars = ut.ToJson(Conteudo);
            pars = ut.AdicionaVerificadorRequest(pars);
            pars = ut.ComprimirString(pars);


            String lcUrl;

            // Default base URL, and the only one used for the login path.
            lcUrl = VariaveisLocais.UrlServicos(); //produção

            // The match is exact and case-sensitive, so only "Comandos/Login.ashx" skips the
            // configured URLs.
            if (url != "Comandos/Login.ashx")
            {
                
                // Each location falls back to the default when its configured URL is empty.
                if (this.localServicos == TTipoLocalServicos.LOCAL_PRINCIPAL && !Utils.StringEmpty(Configuracoes.UrlServicos))
                {
                    lcUrl = Configuracoes.UrlServicos;
                }
                else
                {
                    if (this.localServicos == TTipoLocalServicos.LOCAL_DMS && !Utils.StringEmpty(Configuracoes.UrlServicosDMS))
                    {
                        lcUrl = Configuracoes.UrlServicosDMS;
                    }
                    
                }
            }


            // The base URL is joined directly to a path without a leading slash, so every base URL
            // must end with "/".
            string resultado = ut.HttpPost(lcUrl+url, pars);

            // Empty bodies become null, the value every caller treats as "no response".
            if (Utils.StringEmpty(resultado))
            {
                resultado = null;
            }
            else
            {
                resultado = ut.DescomprimirString(resultado);
            }


            // Overwrites any earlier message with the HTTP-layer result of this request.
            lcMensagemErro = ut.getMensagemErro();

            if (resultado != null)
            {
                // Login, logging and other unauthenticated calls pass false, so they never start
                // the new-login path.
                if (ValidaSessao)
                {
                    // Plain text match on compact JSON, so a reply formatted with a space after
                    // the colon would not be detected.
                    if (resultado.Contains("\"SessaoValida\":false"))
                    {
                        CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

                        // The login is marked inactive only if the session is still the one this
                        // request used. If another thread has already logged in again, its fresh
                        // login is kept.
                        if (ut.IsEqual(sessaoAtual, Configuracoes.SessionId))
                        {
                            Configuracoes.LoginAtivo = false;
                            Configuracoes.DataHoraUltimoLoginStr = "";
                            CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);
                        }

                        
                        
                        // EfetuaLogin calls this method with validation off, so the new login
                        // cannot recurse back here. It reuses the stored credentials because the
                        // login argument is empty.
                        if (EfetuaLogin("", ""))
                        {
                            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

                            // The original JSON is recovered from the compressed text so its
                            // SessionId can be replaced.
                            pars = ut.DescomprimirString(pars);

                            // Any failure while rebuilding or resending is swallowed, and the
                            // original invalid-session reply is returned.
                            try
                            {
                                JObject obj = (JObject)JsonConvert.DeserializeObject(pars);
                                // The new SessionId from the reloaded settings replaces the stale
                                // one in the request body.
                                obj.Property("SessionId").Value = Configuracoes.SessionId;

                                // The old verifier was computed over the old body, so it is
                                // removed and a new one is added over the edited JSON.
                                obj.Property("Verificador").Remove();    //Remover o Verificador para gerar um novo
                                String lcRecriaRequisicao;
                                lcRecriaRequisicao = ut.AdicionaVerificadorRequest(obj.ToString());
                                lcRecriaRequisicao = ut.ComprimirString(lcRecriaRequisicao);

                                // The resend happens once, with the same URL, and its error text
                                // replaces lcMensagemErro.
                                resultado = ut.HttpPost(lcUrl+url, lcRecriaRequisicao);
                                lcMensagemErro = ut.getMensagemErro();
                                resultado = ut.DescomprimirString(resultado);
                            }
                            catch
                            {

                            }

                        }
                    }
                }
            }

            return resultado;
        }

      
        /// <summary>
        /// Fixed operating-system code "A" sent in login and user-registration requests.
        /// </summary>
        private string getSistemaOperacional()
        {

            string lcResultado;

            lcResultado = "A";

            return lcResultado;
        }

        /// <summary>
        /// Fetches the DMS URL and default DMS company and store for a company group and saves
        /// them. It clears AtualizaUrlServicos on success, and on an error reply it keeps the
        /// server message and returns false.
        /// </summary>
        private bool AtualizaURLServicos(int IdEmpresaGrupo)
        {

            TMobBuscaUrlServicos r;
            TMobBuscaUrlServicosResultado res;

            r = new TMobBuscaUrlServicos();
            res = new TMobBuscaUrlServicosResultado();

            r.IdEmpresaGrupo = IdEmpresaGrupo;
            // Fixed request values, the same VersaoPrograma 2 and LoginApp flag used by non-Geral
            // logins.
            r.VersaoPrograma = 2;
            r.LoginApp = true;

            // Sent without validation, to the base URL chosen by localServicos.
            string resultado = HttpExecute("Comandos/BuscaUrlServicosDMS.ashx", r, false);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TMobBuscaUrlServicosResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                    return false;
                }
                else
                {
                    // Reload, edit and save, so other stored fields are not overwritten by a stale
                    // copy.
                    CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);
                    Configuracoes.UrlServicosDMS = res.UrlServicosDMS;
                    Configuracoes.EmpresaPadraoDMS = res.EmpresaPadraoDMS;
                    Configuracoes.RevendaPadraoDMS = res.RevendaPadraoDMS;
                    Configuracoes.IntegracaoExterna = res.IntegracaoExterna;
                    Configuracoes.AtualizaCadastroDMS = res.AtualizaCadastroDMS;
                    // Clearing this flag stops IncluiUsuarioConcessionaria from fetching the URLs
                    // again.
                    Configuracoes.AtualizaUrlServicos = false;
                    this.CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);
                    return true;
                }

            }


            return false;
        }

        /// <summary>
        /// Checks that the servers answer a GET to retornadados.ashx and counts any non-empty body
        /// as reachable. With atualizaUrl it first refreshes the DMS URL. Otherwise it checks the
        /// default server. In both cases, when IntegracaoExterna is set, the DMS server must also
        /// answer.
        /// </summary>
        public bool ServerHandshake(bool atualizaUrl, int IdEmpresaGrupo)
        {
            string result;
            bool lcResultado;

            result = "";
            lcResultado = false;

            // With atualizaUrl, the default server itself is not checked, only the URL refresh and
            // the optional DMS server.
            if (atualizaUrl)
            {
                if (AtualizaURLServicos(IdEmpresaGrupo))
                {
                    lcResultado = true;

                    if (Configuracoes.IntegracaoExterna)
                    {
                        try
                        {
                            result = ut.HttpGet(Configuracoes.UrlServicosDMS + "comandos/retornadados.ashx");
                        }
                        catch
                        {
                        }

                        // With external integration, the result depends only on the DMS server
                        // answering.
                        lcResultado = !Utils.StringEmpty(result);
                    }
                }
            }
            else
            {
                // Exceptions from HttpGet are swallowed, so an unreachable server gives an empty
                // result and false.
                try
                {
                    result = ut.HttpGet(VariaveisLocais.UrlServicos() + "comandos/retornadados.ashx");
                }
                catch
                {
                }

                // For example, the main server answering with IntegracaoExterna false gives true,
                // and with it true the DMS server must answer as well.
                lcResultado = !Utils.StringEmpty(result);

                if (lcResultado)
                {
                    if (Configuracoes.IntegracaoExterna)
                    {
                        try
                        {
                            result = ut.HttpGet(Configuracoes.UrlServicosDMS + "comandos/retornadados.ashx");
                        }
                        catch
                        {
                        }

                        lcResultado = !Utils.StringEmpty(result);
                    }
                }
            }


            return lcResultado;
        }

        /// <summary>
        /// Returns the last error message and clears it, so a second call returns "". Callers
        /// should read it once, right after the failing call.
        /// </summary>
        public string getMensagemErro()
        {
            string r = lcMensagemErro;
            // Clearing it makes each reported message belong to one failure.
            lcMensagemErro = "";
            return r;
        }

        /// <summary>
        /// Forces the next EfetuaLogin to contact the server, keeping the stored login and
        /// password.
        /// </summary>
        public void LimpaLogin()
        {
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);
            this.Configuracoes.LoginAtivo = false;
            this.Configuracoes.DataHoraUltimoLoginStr = "";
            CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);
        }

        //Grava um texto no log das requisições
        public void GravaLog(string texto)
        {
            // Writes a text to the server's request log. The reply is ignored, and this method is
            // also what CarregaGravaConfiguracoes and login use to report local problems.
            TGravaLog c = new TGravaLog();
            c.Texto = texto;

            bool lcAux;

            // Remembers whether the instance was on DMS so it can return there after the log call
            // on the main service.
            lcAux = (this.localServicos == TTipoLocalServicos.LOCAL_DMS);

            this.localServicos = TTipoLocalServicos.LOCAL_PRINCIPAL;

            // Validation is off, so logging cannot trigger a new login.
            HttpExecute("Comandos/GravaLog.ashx", c, false);

            if (lcAux)
            {
                this.localServicos = TTipoLocalServicos.LOCAL_DMS;
            }
        }

        //Busca as notificações pendentes e grava no banco local
        public bool BuscaNotificacoesPendentes()
        {
            // Fetches pending notifications for the customer and user and stores each one in local
            // GER_NOTIFICACAO as pending. It returns true when the reply contained a notification
            // list, even an empty one, and false on any failure.
            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TBuscaNotificacao r;
            TBuscaNotificacaoResultado res;

            r = new TBuscaNotificacao();
            res = new TBuscaNotificacaoResultado();

            r.IdCliente = this.Configuracoes.IdClienteUsuario;
            r.IdUsuario = Configuracoes.IdUsuario;

            string resultado = HttpExecute("Comandos/BuscaNotificacoes.ashx", r, false);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TBuscaNotificacaoResultado>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                    return false;
                }
                else
                {
                    bool lcNotifica;
                    lcNotifica = false;

                    // A null list means nothing to store and gives false.
                    if (res.Notificacoes != null)
                    {
                        DataBase db;
                        DBLocalOperacoes dbo;
                        ContentValuesProp bd;

                        db = new DataBase(this.configApp.DominioLogin, Modulo);
                        dbo = new DBLocalOperacoes(db);
                        foreach (TPushNotificacao n in res.Notificacoes)
                        {
                            bd = new ContentValuesProp();

                            // The server's notification id is stored in the ID column.
                            bd.put("ID", n.Id);
                            bd.put("TITULO", n.Titulo);
                            bd.put("MENSAGEM", n.Mensagem);
                            // The receipt time is the device clock at the moment of storage, not a
                            // server time.
                            bd.put("DTA_HORA_RECEBIMENTO", ut.DataHoraAtual());
                            bd.put("PENDENTE", 1);
                            bd.put("KM", n.KM);
                            bd.put("CHASSI", n.Chassi);
                            bd.put("ORIGEM_NOTIFICACAO", n.OrigemNotificacaoInt);

                            // ID_EMPRESA is written only for a positive company id, otherwise the
                            // column is left out of the insert.
                            if (n.IdEmpresa > 0)
                            {
                                bd.put("ID_EMPRESA", n.IdEmpresa);
                            }

                            dbo.insert("GER_NOTIFICACAO", bd);
                        }

                        db.close();
                        lcNotifica = true;
                    }

                    // True means a list was received and stored, which callers can use to decide
                    // whether to notify.
                    return lcNotifica;
                }

            }

            return false;
        }

        /// <summary>
        /// Runs one SQL text on the server and returns its single string result. It returns "" on
        /// every failure, which only getMensagemErro can tell apart from an empty result.
        /// </summary>
        public string ExecutaSQLString(string comando)
        {

            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TExecutaSQLString r;
            string resultado;
            TRespostaSQLString res;


            r = new TExecutaSQLString();
            res = new TRespostaSQLString();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.ComandoSQL = comando;

            resultado = HttpExecute("Comandos/ExecutaSQLString.ashx", r, true);

            if (resultado == null)
            {
                // No reply: lcMensagemErro still holds the HTTP-layer message.
                return "";
            }

            res = ut.FromJson<TRespostaSQLString>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                    return "";
                }
                else
                {
                    return res.ResultadoSelect;
                }
            }

            return "";


        }


        /// <summary>
        /// Builds the readable opening-hours text of a department from its weekday, Saturday and
        /// Sunday schedules in local GER_HORARIO. It returns "" if any of the three cannot be
        /// found.
        /// </summary>
        public string MontaTextoExpedienteDepartamento(int idDepartamento)
        {
            DataBase db;
            DBLocalOperacoes dbo;
            string cmdSql;
            ERPDataTable dtSemana;
            ERPDataTable dtSabado;
            ERPDataTable dtDomingo;

            db = new DataBase(this.configApp.DominioLogin, Modulo);
            dbo = new DBLocalOperacoes(db);

            // coalesce turns a missing schedule id into 0, so a department without a schedule
            // looks up ID 0 and usually finds no row.
            cmdSql = "select * from GER_HORARIO " +
                " where ID = (select coalesce(ID_HORARIO_SEMANA,0)" +
                "               from GER_DEPARTAMENTO" +
                "              where ID_DEPARTAMENTO = " + idDepartamento.ToString()+ ")";

            dtSemana = dbo.BuscaDados(cmdSql);


            cmdSql = "select * from GER_HORARIO " +
                " where ID = (select coalesce(ID_HORARIO_SABADO,0)" +
                "               from GER_DEPARTAMENTO" +
                "              where ID_DEPARTAMENTO = " + idDepartamento.ToString() + ")";

            dtSabado = dbo.BuscaDados(cmdSql);

            cmdSql = "select * from GER_HORARIO " +
                " where ID = (select coalesce(ID_HORARIO_DOMINGO,0)" +
                "               from GER_DEPARTAMENTO" +
                "              where ID_DEPARTAMENTO = " + idDepartamento.ToString() + ")";

            dtDomingo = dbo.BuscaDados(cmdSql);


            db.close();



            // All three day types must resolve, otherwise no text is produced.
            if (dtSemana.Count() == 0 || dtSabado.Count() == 0 || dtDomingo.Count() == 0)
            {
                return "";
            }

            string txt1, txt2, txt3;

            txt1 = "";
            txt2 = "";
            txt3 = "";

            // The first interval is shown only when both ends are set, and times are formatted as
            // "HH:mm".
            if (dtSemana.Rows[0]["HORA1_INI"] != DBNull.Value && dtSemana.Rows[0]["HORA1_FIM"] != DBNull.Value)
            {
                DateTime hrIni, hrFim;
                string sHrIni, sHrFim;

                hrIni = Convert.ToDateTime(dtSemana.Rows[0]["HORA1_INI"]);
                hrFim = Convert.ToDateTime(dtSemana.Rows[0]["HORA1_FIM"]);

                sHrIni = ut.dateToString(hrIni, "HH:mm");
                sHrFim = ut.dateToString(hrFim, "HH:mm");

                // On weekdays 00:00 to 00:00 is shown as "24h", the same rule
                // DepartamentoEmExpediente applies.
                if (sHrIni.Equals("00:00") && sHrFim.Equals("00:00"))
                {
                    txt1 = Environment.NewLine + "- De Segunda à Sexta: 24h";
                }else
                {
                    txt1 = Environment.NewLine + "- De Segunda à Sexta: " + sHrIni + " às " + sHrFim;
                }

                // For example, 08:00 to 12:00 and 13:30 to 18:00 give "- De Segunda à Sexta: 08:00
                // às 12:00 / 13:30 às 18:00".
                if (dtSemana.Rows[0]["HORA2_INI"] != DBNull.Value && dtSemana.Rows[0]["HORA2_FIM"] != DBNull.Value)
                {
                    DateTime hrIni1, hrFim1;
                    string sHrIni1, sHrFim1;

                    hrIni1 = Convert.ToDateTime(dtSemana.Rows[0]["HORA2_INI"]);
                    hrFim1 = Convert.ToDateTime(dtSemana.Rows[0]["HORA2_FIM"]);

                    sHrIni1 = ut.dateToString(hrIni1, "HH:mm");
                    sHrFim1 = ut.dateToString(hrFim1, "HH:mm");

                    // A second interval of 00:00 to 00:00 is treated as absent.
                    if (!(sHrIni1.Equals("00:00") && sHrFim1.Equals("00:00")))
                    {
                        txt1 += " / " + sHrIni1 + " às " + sHrFim1;
                    }
                }



            }

            // On Saturdays 00:00 to 00:00 means no opening hours, so no line is added for it.
            if (dtSabado.Rows[0]["HORA1_INI"] != DBNull.Value && dtSabado.Rows[0]["HORA1_FIM"] != DBNull.Value)
            {
                DateTime hrIni, hrFim;
                string sHrIni, sHrFim;

                hrIni = Convert.ToDateTime(dtSabado.Rows[0]["HORA1_INI"]);
                hrFim = Convert.ToDateTime(dtSabado.Rows[0]["HORA1_FIM"]);

                sHrIni = ut.dateToString(hrIni, "HH:mm");
                sHrFim = ut.dateToString(hrFim, "HH:mm");

                // Saturday and Sunday lines start with two line breaks, which leaves a blank line
                // between sections.
                if (!(sHrIni.Equals("00:00") && sHrFim.Equals("00:00")))
                {
                    txt2 = Environment.NewLine + Environment.NewLine + "- Sábados: " + sHrIni + " às " + sHrFim;
                }



                if (dtSabado.Rows[0]["HORA2_INI"] != DBNull.Value && dtSabado.Rows[0]["HORA2_FIM"] != DBNull.Value)
                {



                    DateTime hrIni1, hrFim1;
                    string sHrIni1, sHrFim1;

                    hrIni1 = Convert.ToDateTime(dtSabado.Rows[0]["HORA2_INI"]);
                    hrFim1 = Convert.ToDateTime(dtSabado.Rows[0]["HORA2_FIM"]);

                    sHrIni1 = ut.dateToString(hrIni1, "HH:mm");
                    sHrFim1 = ut.dateToString(hrFim1, "HH:mm");

                    if (!(sHrIni1.Equals("00:00") && sHrFim1.Equals("00:00")))
                    {
                        txt2 += " / " + sHrIni1 + " às " + sHrFim1;
                    }
                }

            }

           

            // Sunday follows the same rules as Saturday.
            if (dtDomingo.Rows[0]["HORA1_INI"] != DBNull.Value && dtDomingo.Rows[0]["HORA1_FIM"] != DBNull.Value)
            {
                DateTime hrIni, hrFim;
                string sHrIni, sHrFim;

                hrIni = Convert.ToDateTime(dtDomingo.Rows[0]["HORA1_INI"]);
                hrFim = Convert.ToDateTime(dtDomingo.Rows[0]["HORA1_FIM"]);

                sHrIni = ut.dateToString(hrIni, "HH:mm");
                sHrFim = ut.dateToString(hrFim, "HH:mm");

                if (!(sHrIni.Equals("00:00") && sHrFim.Equals("00:00")))
                {
                    txt3 = Environment.NewLine + Environment.NewLine + "- Domingos: " + sHrIni + " às " + sHrFim;
                }



                if (dtDomingo.Rows[0]["HORA2_INI"] != DBNull.Value && dtDomingo.Rows[0]["HORA2_FIM"] != DBNull.Value)
                {



                    DateTime hrIni1, hrFim1;
                    string sHrIni1, sHrFim1;

                    hrIni1 = Convert.ToDateTime(dtDomingo.Rows[0]["HORA2_INI"]);
                    hrFim1 = Convert.ToDateTime(dtDomingo.Rows[0]["HORA2_FIM"]);

                    sHrIni1 = ut.dateToString(hrIni1, "HH:mm");
                    sHrFim1 = ut.dateToString(hrFim1, "HH:mm");

                    if (!(sHrIni1.Equals("00:00") && sHrFim1.Equals("00:00")))
                    {
                        txt3 += " / " + sHrIni1 + " às " + sHrFim1;
                    }
                }

            }

            string resultado;

            // The header ends with "\n", while the sections use Environment.NewLine.
            resultado = "Horário de Atendimento do Departamento:\n" + txt1 + txt2 + txt3;

            return resultado;
        }

        /// <summary>
        /// Tells whether a department is open right now, using the schedule for today's kind of day
        /// in local GER_HORARIO and the device clock. It returns false when no schedule row exists.
        /// </summary>
        public bool DepartamentoEmExpediente(int idDepartamento)
        {
            DataBase db;
            DBLocalOperacoes dbo;
            string cmdSql;

            db = new DataBase(this.configApp.DominioLogin, Modulo);
            dbo = new DBLocalOperacoes(db);

            string campoHora;

            // Monday to Friday share ID_HORARIO_SEMANA, and Saturday and Sunday each have their
            // own column.
            campoHora = "ID_HORARIO_SEMANA";
            if (DateTime.Now.DayOfWeek == DayOfWeek.Saturday)
            {
                campoHora = "ID_HORARIO_SABADO";
            }
            if (DateTime.Now.DayOfWeek == DayOfWeek.Sunday)
            {
                campoHora = "ID_HORARIO_DOMINGO";
            }



            // A missing schedule id becomes 0, which normally matches no row and so gives false.
            cmdSql = "select * from GER_HORARIO " +
                " where ID = (select coalesce(" + campoHora + ",0)" +
                "               from GER_DEPARTAMENTO" +
                "              where ID_DEPARTAMENTO = " + idDepartamento.ToString() + ")";

            ERPDataTable dt;
            dt = dbo.BuscaDados(cmdSql);
            db.close();

            // No row means closed.
            if (dt.Count() == 0)
            {
                return false;
            }

            DateTime hrIni1, hrFim1;
            DateTime hrIni2, hrFim2;

            // Any time that is not set stays at midnight. An interval with start equal to end
            // matches nothing, so a missing interval never opens the department.
            hrIni1 = new DateTime(1900, 1, 1, 0, 0, 0);
            hrFim1 = new DateTime(1900, 1, 1, 0, 0, 0);
            hrIni2 = new DateTime(1900, 1, 1, 0, 0, 0);
            hrFim2 = new DateTime(1900, 1, 1, 0, 0, 0);

            if (dt.Rows[0]["HORA1_INI"] != DBNull.Value)
            {
                hrIni1 = Convert.ToDateTime(dt.Rows[0]["HORA1_INI"]);
            }

            if (dt.Rows[0]["HORA1_FIM"] != DBNull.Value)
            {
                hrFim1 = Convert.ToDateTime(dt.Rows[0]["HORA1_FIM"]);
            }

            if (dt.Rows[0]["HORA2_INI"] != DBNull.Value)
            {
                hrIni2 = Convert.ToDateTime(dt.Rows[0]["HORA2_INI"]);
            }

            if (dt.Rows[0]["HORA2_FIM"] != DBNull.Value)
            {
                hrFim2 = Convert.ToDateTime(dt.Rows[0]["HORA2_FIM"]);
            }

            DateTime lcAgora;
            // Compared by time of day only, on the device clock, without server-time conversion.
            lcAgora = DateTime.Now;

            // De segunda a sexta, 00:00 às 00:00 é 24h (como em MontaTextoExpedienteDepartamento)
            if (campoHora == "ID_HORARIO_SEMANA" && dt.Rows[0]["HORA1_INI"] != DBNull.Value && dt.Rows[0]["HORA1_FIM"] != DBNull.Value
                && hrIni1.TimeOfDay == TimeSpan.Zero && hrFim1.TimeOfDay == TimeSpan.Zero)
            {
                return true;
            }

            // Intervals are half-open. With 08:00 to 12:00, 11:59 is open and 12:00 is closed. An
            // interval whose end is earlier than its start never matches here.
            if (TimeSpan.Compare(hrIni1.TimeOfDay, lcAgora.TimeOfDay) <= 0 && TimeSpan.Compare(lcAgora.TimeOfDay, hrFim1.TimeOfDay) < 0)
            {
                return true;
            }

            // The second interval is tested the same way, and either one being open is enough.
            if (TimeSpan.Compare(hrIni2.TimeOfDay, lcAgora.TimeOfDay) <= 0 && TimeSpan.Compare(lcAgora.TimeOfDay, hrFim2.TimeOfDay) < 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs an insert on the server and returns the new id it reports, or -1 on a transport,
        /// parse or server failure.
        /// </summary>
        public double ExecutaERetornaID(String Comando)
        {
            ut.AnalisaProcessoLogin();

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TExecutaSQLString r;
            String resultado;
            TRespostaOperacao res;


            r = new TExecutaSQLString();
            res = new TRespostaOperacao();

            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;

            r.ComandoSQL = Comando;

            resultado = HttpExecute("Comandos/ExecutaERetornaID.ashx", r, true);

            if (resultado == null)
            {
                // -1 is the only failure value, so valid ids must be different from it.
                return -1;
            }

            res = ut.FromJson<TRespostaOperacao>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                    return -1;
                }
                else
                {
                    return res.NovoId;
                }
            }

            return -1;
        }

        /// <summary>
        /// Runs one SQL command on the server and returns true on an error-free reply. Like
        /// BuscaDados, it does the login check and session validation only for LOCAL_PRINCIPAL.
        /// </summary>
        public bool ExecutaComandos(String Comando)
        {
            // With LOCAL_DMS the login check is skipped, matching the validation flag below.
            if (localServicos == TTipoLocalServicos.LOCAL_PRINCIPAL)
            {
                ut.AnalisaProcessoLogin();
            }

            CarregaGravaConfiguracoes(TTipoConfiguracao.CARREGAR);

            TExecutaComandos r;
            String resultado;
            TResposta res;


            r = new TExecutaComandos();
            res = new TResposta();


            r.GravarLog = Configuracoes.LogAtivo;
            r.IdUsuario = Configuracoes.IdUsuario;
            r.SessionId = Configuracoes.SessionId;
            // The single command is wrapped in an array.
            r.Comandos = new string[] { Comando };

            // The session-validation flag follows the service location.
            resultado = HttpExecute("Comandos/ExecutaComandos.ashx", r, localServicos == TTipoLocalServicos.LOCAL_PRINCIPAL);

            if (resultado == null)
            {
                return false;
            }

            res = ut.FromJson<TResposta>(resultado);
            lcMensagemErro = ut.getMensagemErro();

            if (lcMensagemErro == "")
            {
                if (res.Erro)
                {
                    lcMensagemErro = res.MensagemErro;
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uploads a stream to the S3 bucket from the login settings under the given key, with the
        /// stored S3 credentials and the SAEast1 region. It returns true only for HTTP 200, and any
        /// exception gives false.
        /// </summary>
        public async Task<bool> AmazonUpload(string caminhoRelativo, Stream stream)
        {
            bool resultado = false;

            try
            {
                // A new client is created on each call, with credentials taken from the settings
                // at that moment.
                Amazon.S3.AmazonS3Client s3Client = new Amazon.S3.AmazonS3Client(Configuracoes.S3User, Configuracoes.S3Password, Amazon.RegionEndpoint.SAEast1);

                var putRequest1 = new Amazon.S3.Model.PutObjectRequest
                {
                    BucketName = Configuracoes.S3BucketName,
                    Key = caminhoRelativo,
                    InputStream = stream
                };

                Amazon.S3.Model.PutObjectResponse response1 = await s3Client.PutObjectAsync(putRequest1);

                // Any status other than 200, even another 2xx, counts as failure.
                resultado = response1.HttpStatusCode == System.Net.HttpStatusCode.OK;
            }
            catch
            {
            }

            return resultado;

        }

        /// <summary>
        /// Deletes an object from the same bucket. Success means HTTP 204 No Content, which is what
        /// S3 returns for a delete.
        /// </summary>
        public async Task<bool> AmazonDelete(string caminhoRelativo)
        {
            bool resultado = false;

            try
            {
                Amazon.S3.AmazonS3Client s3Client = new Amazon.S3.AmazonS3Client(Configuracoes.S3User, Configuracoes.S3Password, Amazon.RegionEndpoint.SAEast1);

                var deleteRequest = new Amazon.S3.Model.DeleteObjectRequest
                {
                    BucketName = Configuracoes.S3BucketName,
                    Key = caminhoRelativo
                };

                Amazon.S3.Model.DeleteObjectResponse response1 = await s3Client.DeleteObjectAsync(deleteRequest);

                // Exceptions, including a missing bucket or bad credentials, end in the catch
                // below and give false.
                resultado = response1.HttpStatusCode == System.Net.HttpStatusCode.NoContent;
            }
            catch
            {
            }

            return resultado;
        }




        /// <summary>
        /// Registers an uploaded file in the server's GER_ARQUIVO table and returns the new id, or
        /// -1 on failure. It records the current S3 bucket, the user, the type, the key and the
        /// optional package.
        /// </summary>
        public double GeraCodigoArquivo(string tipo, string caminhoRelativo, double idPacote)
        {
            string cmdSql;

            // The modification time is the device's DateTime.Now, written as a SQL Server date by
            // ut.DataHoraPSQL, and the text values are escaped.
            cmdSql = "insert into GER_ARQUIVO (DTA_MODIFICACAO, ID_USUARIO, TIPO, BUCKET, CAMINHO_RELATIVO, ID_ARQUIVO_PACOTE, ID_EMPRESA_GRUPO) " +
                "values (" + ut.DataHoraPSQL(DateTime.Now, TTipoBanco.SQLSERVER)+ "," + Configuracoes.IdUsuario.ToString()+",'" + EscapaSQL(tipo) + "','" + EscapaSQL(Configuracoes.S3BucketName) +"'," +
                "'" + EscapaSQL(caminhoRelativo) + "',";

            // A non-positive package id is written as null. For example, idPacote 0 gives
            // "...,'<key>',null,<group>)".
            if (idPacote > 0)
            {
                cmdSql += idPacote.ToString()+",";
            }
            else
            {
                cmdSql+= "null,";
            }

            cmdSql += Configuracoes.IdEmpresaGrupo.ToString() + ")";


            // The id comes from ExecutaERetornaID, with its -1 on failure.
            return ExecutaERetornaID(cmdSql);
        }

        /// <summary>
        /// Tells whether the local client record has a CPF/CNPJ, reading only the local database.
        /// </summary>
        public bool PossuiCPFCadastrado()
        {
           
            DataBase db;
            DBLocalOperacoes dbo;
            string cmdSql;

            db = new DataBase(this.configApp.DominioLogin, Modulo);
            dbo = new DBLocalOperacoes(db);
            cmdSql = "select CPF_CNPJ from FAT_CLIENTE";





            // The result is true when the first CPF_CNPJ read is neither null nor empty.
            bool retorno = !Utils.StringEmpty(dbo.ExecutaSQLString(cmdSql));

            db.close();
            return retorno;
        }
        #endregion


        
    }
}

/*
 * Shows the agenda entries of one band chosen from the bands linked to the logged-in user. The
 * runtime constructor builds the app context and wires resume messages and pull-to-refresh. When a
 * user id is already stored, it loads the user's bands on a worker thread, picks the principal
 * band's row position and then fetches that band's bookings over HTTP. Both loads run off the UI
 * thread and touch controls only inside Device.BeginInvokeOnMainThread. The selected band is kept
 * as a row position in dtBandas, which the filter, add and fetch handlers all share.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace AgendaTorvilio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MainPage : Componentes.ExtendedContentPage
    {
		Componentes.Aplicacao app;
		bool primeiraVez = true;
		/// <summary>
		/// Written by the band-loading thread and read in its main-thread callback;
		/// BuscaAgendamentos uses its own local variable of the same name.
		/// </summary>
		bool operacaook;
        /// <summary>
        /// The user's bands, created only inside CarregaDados and read by the filter, add and fetch
        /// code.
        /// </summary>
        Componentes.ERPDataTable dtBandas;
        List<ItemAgendamento> listAgendamentos = new List<ItemAgendamento>();
        /// <summary>
        /// Row position of the selected band in dtBandas, -1 while none is chosen;
        /// BuscaAgendamentos returns early while it is negative.
        /// </summary>
        int idBandaIdx = -1;

        // Construtor para o Designer funcionar
        public MainPage()
        {
            InitializeComponent();

            // In design mode the list gets one sample entry so the preview has a row; at runtime
            // the list starts empty.
            if (DesignMode.IsDesignModeEnabled)
            {
                ItemAgendamento reg = new ItemAgendamento();
                reg.AGENDA = 1;
                reg.BANDA = 1;
                reg.CLIENTE = 1;
                reg.CONTRATO = 1512;
                reg.DATA = new DateTime(2018, 05, 31);
                reg.EXCLUIDO = "N";
                reg.LOCAL = "Montenegro Salão Paroquial";
                this.listAgendamentos.Add(reg);
                lista.ItemsSource = listAgendamentos;
            }
        }

		/// <summary>
		/// Runtime constructor; the bool is not read and only separates this overload from the
		/// designer one.
		/// </summary>
		public MainPage(bool x) : this()
		{
            // Carrega App
			app = new Componentes.Aplicacao(this, Componentes.TModuloApp.Geral);

            // Each "RESUME" message refetches the current band's entries without scrolling.
            MessagingCenter.Subscribe<Componentes.TPushNotificacao>(this, "RESUME", (sender) =>
            {
                BuscaAgendamentos(false);
            });

            // With no stored user nothing is loaded here, and OnAppearing then replaces the page
            // with the login screen.
            if (app.Configuracoes.IdUsuario > 0)
            {
                AtualizaTitulo();
                CarregaDados();
            }

            // BuscaAgendamentos clears IsRefreshing when it finishes, and also when no band is
            // selected.
            lista.RefreshCommand = new Command(() =>
                {
                    BuscaAgendamentos(false);
                });
		}


        void AtualizaTitulo()
        {
            lblNome.Text = "Olá, " + app.ut.PrimeiraPalavra(app.Configuracoes.Login);
			lblCodigo.Text = "Código: " + app.Configuracoes.IdUsuario.ToString();
        }

        void CarregaDados()
        {
            progress.IsVisible = true;

            // The query runs on a new thread so the UI stays responsive; controls change only in
            // the BeginInvokeOnMainThread block below.
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                dtBandas = new Componentes.ERPDataTable(app.Modulo);

                // Rows are ordered by band name, and the index found below is a position in that
                // order.
                string sql = "select A.ID_BANDA, A.PRINCIPAL, B.NOME, B.CLIBANDA " +
                    "  from GER_USUARIO_BANDA A, CAD_CLIENTE B " +
                    " where A.ID_BANDA = B.CLIENTE " +
                    "   and A.ID_USUARIO = " + app.Configuracoes.IdUsuario.ToString() +
                    " order by B.NOME ";

                operacaook = app.BuscaDados(new string[] { sql }, new Componentes.ERPDataTable[] { dtBandas });

                if (operacaook)
                {
                    // Counts positions until a row with PRINCIPAL "S" is found: rows A(N), B(S),
                    // C(N) give 1. If no row is principal the loop ends on the last row, so three
                    // rows give 2. With no rows it stays -1.
                    idBandaIdx = -1;
                    foreach (Componentes.ERPDataRow row in dtBandas.Rows)
                    {
                        idBandaIdx++;
                        if (row["PRINCIPAL"].ToString() == "S")
                        {
                            break;
                        }
                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // On failure the error is shown. With zero bands idBandaIdx stays -1 and
                    // nothing is fetched. Otherwise the band name is shown and the fetch scrolls
                    // to the top.
                    if (!operacaook)
                    {
                        progress.IsVisible = false;
                        app.ut.MensagemAviso(app.getMensagemErro());
                    }
                    else if (dtBandas.Count() == 0)
                        progress.IsVisible = false; // sem banda: o filtro avisa
                    else
                    {
                        AtualizaNomeBanda();
                        BuscaAgendamentos(true);
                    }
                });

            })).Start();

        }

        void AtualizaNomeBanda()
        {
            // Requires idBandaIdx to be a valid row position, which callers reach only after bands
            // have loaded.
            Componentes.ERPDataRow row = this.dtBandas.get(idBandaIdx);
            this.lblBanda.Text = row.AsString("NOME");
        }


        void Handle_filtroTapped(object sender, System.EventArgs e)
        {
            if (!app.ValidClick("filtro"))
                return;
            if (dtBandas.Count() == 0)
            {
                app.ut.MensagemAviso("Não foram encontrados dados para seleção.");
                return;
            }

            // Selection popup over dtBandas that lists NOME and uses ID_BANDA as the value.
            Componentes.SelRegistro modal = new Componentes.SelRegistro(app, dtBandas, "Filtro da Agenda", "ID_BANDA", "NOME", false);
            modal.listaSel.ItemSelected += (object source, SelectedItemChangedEventArgs args) =>
            {
                Componentes.TFiltro item = (Componentes.TFiltro)args.SelectedItem;
                // The selected value is a band id, so the row position is found by scanning for a
                // matching ID_BANDA; if none matches, idBandaIdx keeps its previous value.
                int x = -1;
                foreach (Componentes.ERPDataRow row in dtBandas.Rows)
                {
                    x++;
                    if (row.AsInteger("ID_BANDA") == (int)item.Valor)
                    {
                        this.idBandaIdx = x;
                        break;
                    }
                }

                AtualizaNomeBanda();
                // Closes the popup, then refetches and scrolls to the first entry of the newly
                // chosen band.
                Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(Navigation);
                BuscaAgendamentos(true);
            };

            Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, modal);
        }



        void Handle_addTapped(object sender, System.EventArgs e)
        {
            // With no bands there is no band to create a booking for.
            if (this.dtBandas.Count() == 0)
                return;

            if (!app.ValidClick("add"))
                return;

            Componentes.ERPDataRow row = dtBandas.get(idBandaIdx);

            // Passes 0 as the agenda id, where OnTapped passes an existing AGENDA, plus the
            // selected band's CLIBANDA and ID_BANDA; a reported change refetches the list.
            var tela = new actIncluiAgendamento(0, row["CLIBANDA"].ToString(), Convert.ToInt32(row["ID_BANDA"]));
			tela.OnAtualizaDados += HandleAgendamentoAtualizado;
			Navigation.PushAsync(tela);
        }


        /// <summary>
        /// Shared by the add screen and every list item's edit screen; it refetches without moving
        /// the scroll position.
        /// </summary>
        void HandleAgendamentoAtualizado(object sender, EventArgs e)
		{
            BuscaAgendamentos(false);
		}

        void BuscaAgendamentos(bool posicionaInicio)
        {
            if (app.Configuracoes.IdUsuario <= 0)
                return; // Usuario nao carregado ainda
            if (idBandaIdx < 0)
            {
                this.lista.IsRefreshing = false;
                return; // Bandas nao carregadas ainda, ou usuario sem banda
            }

            progress.IsVisible = true;
            string lcMensagemErro = "";
            // This local, not the field, is captured by both lambdas below.
            bool operacaook = false;

            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                // Starts as an empty response so retorno is never null, even when nothing is
                // deserialized.
                Componentes.TRespostaBuscaAgendamento retorno = new Componentes.TRespostaBuscaAgendamento();
                string retornoBuscaAgendamento;
                Componentes.TBuscaAgendamento dadosEnvio = new Componentes.TBuscaAgendamento();
                // The band row is read on the worker thread, using whatever idBandaIdx holds at
                // that moment.
                Componentes.ERPDataRow row = this.dtBandas.get(idBandaIdx);
                dadosEnvio.CodigoClienteBanda = Convert.ToInt32(row["ID_BANDA"]);
                dadosEnvio.CodigoUsuario = (int)app.Configuracoes.IdUsuario;
                // A null reply is treated as a transport failure, and the error text then comes
                // from app.getMensagemErro.
                retornoBuscaAgendamento = app.HttpExecute("comandos/buscaagendamentos.ashx", dadosEnvio);

                // Deserializa dados
                if (retornoBuscaAgendamento != null)
                {
                    retorno = app.ut.FromJson<Componentes.TRespostaBuscaAgendamento>(retornoBuscaAgendamento);

                    // An empty message from ut.getMensagemErro counts as a successful parse; only
                    // then is the API's own Erro flag checked.
                    lcMensagemErro = app.ut.getMensagemErro();
                    if (lcMensagemErro == "")
                    {
                        // Verifica se retornou com Erro da API
                        if (retorno.Erro)
                        {
                            lcMensagemErro = retorno.MensagemErro;
                        }
                        else
                        {
                            operacaook = true;
                        }
                    }
                }
                else
                    lcMensagemErro = app.getMensagemErro();

                // Processa retorno no MainThread
                Device.BeginInvokeOnMainThread(() =>
                {
                    progress.IsVisible = false;
                    this.lista.IsRefreshing = false;

                    // On any failure the message is shown and the current list is left unchanged.
                    if (operacaook == false)
                    {
                        app.ut.MensagemAviso(lcMensagemErro);
                        return;
                    }

                    // Rebuilt from scratch on each fetch. Each item gets app for its tap handler
                    // and is wired to refetch after an edit.
                    listAgendamentos.Clear();
                    if (retorno.Agendamentos != null)
                    {
                        foreach (Componentes.TAgendamento ag in retorno.Agendamentos)
                        {
                            ItemAgendamento item = new ItemAgendamento();

                            item.AGENDA = ag.Agenda;
                            item.BANDA = ag.Banda;
                            item.CLIENTE = ag.Cliente;
                            item.CONTRATO = ag.Contrato;
                            item.DATA = ag.Data;
                            item.EXCLUIDO = ag.Excluido;
                            item.LOCAL = ag.Local;

                            item.app = app;
                            item.OnAtualizaDados += HandleAgendamentoAtualizado;

                            listAgendamentos.Add(item);
                        }
                    }

                    // An empty result hides the list instead of showing an empty one.
                    if (listAgendamentos.Count > 0)
                    {
                        // Setting null first makes the ListView rebind, since the same List
                        // instance is reassigned and a List raises no change notifications.
                        this.lista.ItemsSource = null;
                        this.lista.ItemsSource = listAgendamentos;

                        this.lista.IsVisible = true;

                        // True only for the first load and for a band change; refreshes and
                        // post-edit reloads keep the current scroll position.
                        if (posicionaInicio)
                        {
                            this.lista.ScrollTo(listAgendamentos[0], ScrollToPosition.Start, true);
                        }
                    }
                    else
                        this.lista.IsVisible = false;

                });
            })).Start();

        }




        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reloads the stored configuration each time the page appears, so a login completed on
            // another screen is picked up here.
            app.CarregaGravaConfiguracoes(Componentes.TTipoConfiguracao.CARREGAR);
            // With no stored user, the whole application main page is replaced by the login
            // screen.
            if (app.Configuracoes.IdUsuario <= 0)
            {
                // Primeiro acesso, não passou pela tela de login
                Application.Current.MainPage = new actLogin(true);
                return;
            }

            // The platform margin is set once, on the first appearance with a logged-in user.
            if (primeiraVez)
            {
                primeiraVez = false;
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        break;
                    case Device.Android:
                        this.grdTop.Margin = new Thickness(0, 5, 0, 5);
                        break;
                }
            }
        }



        /// <summary>
        /// Row model bound by the list. The auto-properties do not raise PropertyChanged, so bound
        /// values are read when ItemsSource is assigned.
        /// </summary>
        public class ItemAgendamento : System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string name)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
                }
            }

            public int AGENDA { get; set; }
            public int BANDA { get; set; }
            public int CLIENTE { get; set; }
            public int CONTRATO { get; set; }
            public DateTime DATA { get; set; }
            public string EXCLUIDO { get; set; }
            public string LOCAL { get; set; }

            public event EventHandler OnAtualizaDados;

            public string DTA_STR
            {
                // For example, 31 May 2018 formats as "31/05/2018 - " followed by the day name in
                // the current culture.
                get { return this.DATA.ToString("dd/MM/yyyy - dddd"); }
                set { }
            }

            public string TEXT_COLOR
            {
                get
                {
                    // Entries with a contract number above zero are shown in blue, all others in
                    // black.
                    if (this.CONTRATO > 0)
                        return "#003399";
                    else
                        return "#000000";
                }
                set { }
            }


            ICommand tapCommand;
            public INavigation Navigation;
            public Componentes.Aplicacao app;
            public ItemAgendamento()
            {
                // Each item owns its command, so a tap on a row runs OnTapped on that row's own
                // item.
                tapCommand = new Command<object>(OnTapped);
            }
            public ICommand TapCommand
            {
                get { return tapCommand; }
            }

            public void OnTapped(object s)
            {
                // The click key includes the agenda id, so each row is validated separately.
                if (!app.ValidClick("age" + this.AGENDA.ToString()))
                    return;

                // Opens the existing booking through the application's main page navigation. The
                // handlers subscribed to this item's OnAtualizaDados at tap time are forwarded to
                // the screen, which is the page's refetch handler.
                var tela = new actIncluiAgendamento(this.AGENDA, "", 0);
				tela.OnAtualizaDados += (OnAtualizaDados);
				Application.Current.MainPage.Navigation.PushAsync(tela);
            }

        }



    }
}

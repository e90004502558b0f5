/*
 * Page that creates or edits one CAD_AGENDA schedule entry. A positive agenda id loads that row's
 * date and place on a background thread, and saving checks both fields, builds an insert or an
 * update, runs it on a background thread and, on success, raises OnAtualizaDados and pops the
 * page. Each background step hands its result back through the shared operacaook field and touches
 * controls only inside Device.BeginInvokeOnMainThread. Only the three-argument constructor creates
 * app, so it is the one to use at runtime.
 */
using System;
using Xamarin.Forms;

namespace AgendaTorvilio
{
    public partial class actIncluiAgendamento : Componentes.ExtendedContentPage
    {
        Componentes.Aplicacao app;
        /// <summary>
        /// Result of the last background database call; written on the worker thread and read in
        /// the main-thread callback queued right after it.
        /// </summary>
        bool operacaook;
        /// <summary>
        /// Id of the entry being edited; 0 selects the insert path when saving, any other value the
        /// update path.
        /// </summary>
        int agenda;
        /// <summary>
        /// Sent through ConverteValor as an int in the insert, together with idBanda; the update
        /// path uses neither.
        /// </summary>
        string cliBanda;
        int idBanda;

        public event EventHandler OnAtualizaDados;

        // Construtor para o Designer funcionar
        public actIncluiAgendamento()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds app first, then clears the date so the picker starts empty, and loads existing
        /// data only when agenda is positive.
        /// </summary>
        public actIncluiAgendamento(int agenda, string cliBanda, int idBanda) : this()
        {
            app = new Componentes.Aplicacao(this, Componentes.TModuloApp.Geral);
            this.agenda = agenda;
            this.cliBanda = cliBanda;
            this.idBanda = idBanda;

            txtData.NullableDate = null;

            if (agenda > 0)
            {
                CarregaDados();
            }
        }

        void CarregaDados()
        {
            progress.IsVisible = true;

            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                Componentes.ERPDataTable dt = new Componentes.ERPDataTable(app.Modulo);

                string sql = "select AGENDA, BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL " +
                    "  from CAD_AGENDA " +
                    " where AGENDA = " + agenda.ToString();

                operacaook = app.BuscaDados(new string[] { sql }, new Componentes.ERPDataTable[] { dt });

                // On failure the error text from app is shown and the fields keep whatever they
                // held.
                Device.BeginInvokeOnMainThread(() =>
                {
                    progress.IsVisible = false;

                    if (!operacaook)
                    {
                        app.ut.MensagemAviso(app.getMensagemErro());
                        return;
                    }

                    // No matching row leaves the form blank without a message; when rows exist
                    // only the first is read.
                    if (dt.Count() > 0)
                    {
                        Componentes.ERPDataRow row = dt.get(0);
                        txtData.NullableDate = Convert.ToDateTime(row["DATA"]);
                        txtLocal.Text = row.AsString("LOCAL");
                    }
                });

            })).Start();
        }

        void Handle_salvarClicked(object sender, EventArgs e)
        {
            if (!app.ValidClick("salvar"))
                return;

            // Both a date and a place are required before any SQL is built.
            if (txtData.NullableDate == null || Componentes.Utils.StringEmpty(txtLocal.Text))
            {
                app.ut.MensagemAviso("Informe a data e o local do agendamento.");
                return;
            }

            // Values are formatted for SQL Server; .Date drops the time, so a date picked with
            // 14:30 is saved at midnight of that day.
            Componentes.TTipoBanco bd = Componentes.TTipoBanco.SQLSERVER;
            string data = app.ut.ConverteValor(typeof(DateTime), txtData.NullableDate.Value.Date, bd);
            string local = app.ut.ConverteValor(typeof(string), txtLocal.Text, bd);
            string sql;

            // A new entry always gets CONTRATO 0 and EXCLUIDO "N"; editing changes only DATA and
            // LOCAL of the row with this id.
            if (agenda == 0)
            {
                sql = "insert into CAD_AGENDA (BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL) values (" +
                    app.ut.ConverteValor(typeof(int), idBanda, bd) + ", " +
                    app.ut.ConverteValor(typeof(int), cliBanda, bd) + ", 0, " +
                    data + ", " +
                    app.ut.ConverteValor(typeof(string), "N", bd) + ", " +
                    local + ")";
            }
            else
            {
                sql = "update CAD_AGENDA set DATA = " + data + ", LOCAL = " + local +
                    " where AGENDA = " + app.ut.ConverteValor(typeof(int), agenda, bd);
            }

            progress.IsVisible = true;

            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                // An insert counts as successful only when ExecutaERetornaID returns a positive
                // id; an update uses the boolean from ExecutaComandos.
                if (agenda == 0)
                    operacaook = app.ExecutaERetornaID(sql) > 0;
                else
                    operacaook = app.ExecutaComandos(sql);

                Device.BeginInvokeOnMainThread(() =>
                {
                    progress.IsVisible = false;

                    if (!operacaook)
                    {
                        app.ut.MensagemAviso(app.getMensagemErro());
                        return;
                    }

                    // Listeners hear about the change only after a successful save, and before the
                    // page is popped.
                    if (OnAtualizaDados != null)
                        OnAtualizaDados(this, EventArgs.Empty);

                    Navigation.PopAsync();
                });

            })).Start();
        }
    }
}

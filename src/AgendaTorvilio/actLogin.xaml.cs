/*
 * Login page: after the click check and a non-empty login and password, the login is trimmed, the
 * password goes through CriptografaSenha, and EfetuaLogin runs on a background thread. Its result
 * comes back through operacaook to a main-thread callback, which either shows app's error message
 * or replaces the whole navigation stack with a new MainPage.
 */
using System;
using Xamarin.Forms;

namespace AgendaTorvilio
{
    public partial class actLogin : Componentes.ExtendedContentPage
    {
        Componentes.Aplicacao app;
        bool operacaook;

        // Construtor para o Designer funcionar
        public actLogin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates app; a page built with the parameterless designer constructor has no app to
        /// handle the click.
        /// </summary>
        public actLogin(bool x) : this()
        {
            // Carrega App
            app = new Componentes.Aplicacao(this, Componentes.TModuloApp.Geral);
        }

        void Handle_entrarClicked(object sender, EventArgs e)
        {
            if (!app.ValidClick("entrar"))
                return;

            if (Componentes.Utils.StringEmpty(txtLogin.Text) || Componentes.Utils.StringEmpty(txtSenha.Text))
            {
                app.ut.MensagemAviso("Informe o login e a senha.");
                return;
            }

            string login = txtLogin.Text.Trim();
            string senha = app.ut.CriptografaSenha(txtSenha.Text);
            progress.IsVisible = true;

            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                operacaook = app.EfetuaLogin(login, senha);

                Device.BeginInvokeOnMainThread(() =>
                {
                    progress.IsVisible = false;

                    if (!operacaook)
                    {
                        app.ut.MensagemAviso(app.getMensagemErro());
                        return;
                    }

                    Application.Current.MainPage = new NavigationPage(new MainPage(true));
                });

            })).Start();
        }
    }
}

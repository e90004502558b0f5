/*
 * Starts the app on a navigation stack rooted at MainPage, and on every resume broadcasts "RESUME"
 * through MessagingCenter with a new TPushNotificacao as sender.
 */
using Xamarin.Forms;

namespace AgendaTorvilio
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new MainPage(true));
        }

        protected override void OnResume()
        {
            // MainPage atualiza a agenda ao receber "RESUME"
            MessagingCenter.Send(new Componentes.TPushNotificacao(), "RESUME");
        }
    }
}

/*
 * Exercises the Utils message helpers and several custom controls on the test host. Alerts,
 * toasts, vibrations and opened URIs are read back from the recording lists Hospedeiro.Alertas,
 * Toast.Mostrados, CrossVibrate.Vibracoes and Hospedeiro.UrisAbertas; pages are read from the
 * navigation stack. Work that the code under test hands to the main loop or another thread is run
 * with Laco or Hospedeiro.ExecutaAte before asserting. Botao finds buttons by caption, so tests
 * can click them without knowing their names.
 */
using System;
using System.Linq;
using Android.Widget;
using Componentes;
using Plugin.Vibrate;
using Xamarin.Forms;
using Xunit;

namespace AgendaTorvilio.Tests
{
    // Mensagens do Utils (alerta, tela de confirmação, toast, vibração, WhatsApp/telefone) e os controles do app.
    public class MensagensControlesTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own app.
        /// </summary>
        readonly Aplicacao app = Ambiente.NovoApp(TModuloApp.Geral);

        // Botão de texto dado na árvore do elemento
        static Button Botao(Element e, string texto)
        {
            // A Button ends the search: it is returned if its text matches, otherwise null without
            // looking further.
            if (e is Button b) return b.Text == texto ? b : null;
            // Only ContentView and ContentPage content and Layout<View> children are searched; any
            // other element counts as having no children.
            var filhos = e is ContentView cv ? new[] { cv.Content } : e is ContentPage cp ? new[] { cp.Content } : e is Layout<View> l ? l.Children.ToArray() : new View[0];
            // Depth-first search that returns the first match in child order.
            return filhos.Select(f => Botao(f, texto)).FirstOrDefault(f => f != null);
        }

        /// <summary>
        /// Lets queued main-loop work run before the next assertion.
        /// </summary>
        static void Laco() { Hospedeiro.ExecutaLaco(TimeSpan.FromMilliseconds(300), TimeSpan.FromSeconds(3)); }

        [Fact]
        public void AvisoToastVibracaoWhatsETelefone()
        {
            // The recorders are reached through their types and are cleared first so they hold
            // only this test's entries.
            Toast.Mostrados.Clear();
            CrossVibrate.Vibracoes.Clear();
            Application.Current.MainPage = new ExtendedContentPage();

            app.ut.MensagemAviso("Tudo certo");
            app.ut.MensagemToast("Salvo", false);
            app.ut.Vibrar(150);
            app.ut.ChamarWhats("(11) 98765-4321", "Olá banda");
            app.ut.Discar("(11) 3333-4444");
            // Input with no digits and an empty number both toast "Telefone não informado" instead
            // of opening a URI, so two such toasts appear and only two URIs are opened.
            app.ut.ChamarWhats(" ( ) - ", null);
            app.ut.Discar("");

            Assert.Equal(new[] { "Aviso", "Tudo certo", "OK" }, new[] { Hospedeiro.Alertas[0].Titulo, Hospedeiro.Alertas[0].Mensagem, Hospedeiro.Alertas[0].Cancelar });
            Assert.Equal(new[] { "Salvo", "Telefone não informado", "Telefone não informado" }, Toast.Mostrados);
            Assert.Equal(new[] { TimeSpan.FromMilliseconds(150) }, CrossVibrate.Vibracoes);
            // For WhatsApp only digits are kept, prefixed with +55, and the text is URL-encoded as
            // UTF-8 ("á" becomes %C3%A1, a space becomes %20); the dial URI keeps only digits.
            Assert.Equal(new[] { "https://api.whatsapp.com/send?phone=+5511987654321&text=Ol%C3%A1%20banda", "tel:1133334444" },
                Hospedeiro.UrisAbertas.Select(u => u.OriginalString));
        }

        [Fact]
        public void ConfirmacaoVoltaNoOkERemovePaginaDaPilha()
        {
            var nav = new NavigationPage(new ExtendedContentPage());
            Application.Current.MainPage = nav;
            nav.SendAppearing();

            // MensagemConfirmacao pushes an actTelaConfirmacao showing the text in lblMensagem.
            app.ut.MensagemConfirmacao("Agendamento gravado", false);
            var tela = Assert.IsType<actTelaConfirmacao>(nav.CurrentPage);
            Assert.Equal("Agendamento gravado", ((Label)tela.FindByName("lblMensagem")).Text);
            Laco(); // a thread da barra de status de OnAppearing
            Botao(tela, "OK").SendClicked();
            // OK pops the confirmation, leaving only the root page.
            Assert.Single(nav.Navigation.NavigationStack);

            app.ut.MensagemConfirmacao("Outra", false);
            nav.Navigation.PushAsync(new ExtendedContentPage());
            // The confirmation is removed by type name even though another page sits above it; the
            // root and the later page remain.
            app.ut.RemovePageFromStack("actTelaConfirmacao");
            Laco();
            Assert.DoesNotContain(nav.Navigation.NavigationStack, p => p is actTelaConfirmacao);
            Assert.Equal(2, nav.Navigation.NavigationStack.Count);
        }

        [Fact]
        public void DatePickerComDataVazia()
        {
            var dp = new ExtendedDatePicker { Format = "dd/MM/yyyy" };

            // A null date switches Format to "Selecione..."; a real date brings back the format
            // set earlier.
            dp.NullableDate = null;
            Assert.Equal("Selecione...", dp.Format);
            dp.NullableDate = new DateTime(2024, 3, 15);
            Assert.Equal(("dd/MM/yyyy", new DateTime(2024, 3, 15)), (dp.Format, dp.Date));

            // A long press clears the date just like setting null.
            dp.OnLongPressed();
            Assert.Equal(("Selecione...", (DateTime?)null), (dp.Format, dp.NullableDate));

            // Choosing a date between Focus and Unfocus copies Date into NullableDate and restores
            // the format.
            dp.Focus();
            dp.Date = new DateTime(2024, 4, 1);
            dp.Unfocus();
            Assert.Equal(new DateTime(2024, 4, 1), dp.NullableDate);
            Assert.Equal("dd/MM/yyyy", dp.Format);

            // Pelo binding, o valor chega sem passar pelo setter
            var origem = new ComData { Data = new DateTime(2024, 5, 2) };
            dp.SetBinding(ExtendedDatePicker.NullableDateProperty, new Binding("Data"));
            dp.BindingContext = origem;
            // Values from the binding source change Format exactly as the setter does.
            origem.Data = null;
            Assert.Equal("Selecione...", dp.Format);
            origem.Data = new DateTime(2024, 6, 3);
            Assert.Equal(("dd/MM/yyyy", new DateTime(2024, 6, 3)), (dp.Format, dp.Date));
        }

        /// <summary>
        /// Minimal source that raises PropertyChanged on every Data set, so the binding pushes each
        /// value into the picker.
        /// </summary>
        class ComData : System.ComponentModel.INotifyPropertyChanged
        {
            DateTime? data;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public DateTime? Data { get { return data; } set { data = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Data")); } }
        }

        [Fact]
        public void PerguntaNoGridOkECancelar()
        {
            var grid = new Grid();
            var pergunta = new actTelaPergunta("Excluir o agendamento?");
            int oks = 0;
            pergunta.btnOkClick += (s, e) => oks++;

            // Show adds the question to the grid, fully opaque.
            pergunta.Show(grid);
            Assert.Equal((1, 1.0), (grid.Children.Count, pergunta.Opacity));
            Assert.Equal("Excluir o agendamento?", ((Label)pergunta.FindByName("lblMensagem")).Text);
            Botao(pergunta, "OK").SendClicked();
            // OK raises btnOkClick, fades the view to opacity 0 and removes it from the grid
            // later, so the main loop runs until the grid is empty or 3 s pass.
            Assert.True(Hospedeiro.ExecutaAte(() => grid.Children.Count == 0, TimeSpan.FromSeconds(3)));
            Assert.Equal((1, 0.0), (oks, pergunta.Opacity));

            var outra = new actTelaPergunta("Sair?");
            outra.btnOkClick += (s, e) => oks++;
            outra.Show(grid);
            // Cancelar removes the view without raising btnOkClick, so oks stays at 1.
            Botao(outra, "Cancelar").SendClicked();
            Laco();
            Assert.Equal((0, 1), (grid.Children.Count, oks));
        }
    }
}

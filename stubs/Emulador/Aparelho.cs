// Stand-in do aparelho Android: faz só a parte do hospedeiro. Inicia o app como o Android
// (cria AgendaTorvilio.Droid.MainActivity e chama OnCreate), roda o laço principal e, depois
// de cada entrada, com o laço ocioso, mostra a tela como texto, numerando o que se toca ou edita.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace Emulador
{
    public class Aparelho
    {
        // Elementos numerados da última tela mostrada (o número é a posição + 1)
        readonly List<object> elementos = new List<object>();
        int toastsVistos, vibracoesVistas, urisVistas;

        public static Aparelho Inicia()
        {
            // Como o Android, cria a pasta de dados do app antes de iniciá-lo
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));
            CultureInfo.CurrentCulture = new CultureInfo("pt-BR"); // o idioma do aparelho
            var aparelho = new Aparelho();
            var activity = new AgendaTorvilio.Droid.MainActivity();
            activity.GetType().GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(activity, new object[] { null });
            aparelho.AguardaOcioso();
            return aparelho;
        }

        // O laço fica ocioso quando nada chega por um tempo e nenhum indicador de carga está girando
        void AguardaOcioso()
        {
            DateTime limite = DateTime.Now.AddSeconds(30);
            do
            {
                Hospedeiro.ExecutaLaco(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(30));
            }
            while (Carregando(TelaAtual()) && DateTime.Now < limite);
        }

        bool Carregando(Element e)
        {
            if (e is VisualElement v && !v.IsVisible)
                return false;
            if (e is ActivityIndicator ai)
                return ai.IsRunning;
            return Filhos(e).Any(Carregando);
        }

        static Page TelaAtual()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
                return popups[popups.Count - 1];
            Page pagina = Application.Current?.MainPage;
            while (pagina is NavigationPage nav)
                pagina = nav.CurrentPage;
            return pagina;
        }

        public string Tela()
        {
            elementos.Clear();
            var sb = new StringBuilder();
            Page pagina = TelaAtual();
            if (pagina == null)
                return "(sem tela)\n";

            sb.Append("== ").Append(pagina.GetType().Name);
            if (!string.IsNullOrEmpty(pagina.Title))
                sb.Append(" - ").Append(pagina.Title);
            sb.Append(" ==\n");
            Escreve(sb, pagina, 0);

            foreach (var alerta in Hospedeiro.Alertas)
                sb.Append("!! ").Append(alerta.Titulo).Append(": ").Append(alerta.Mensagem).Append(" [ok]\n");

            var toasts = Android.Widget.Toast.Mostrados;
            for (; toastsVistos < toasts.Count; toastsVistos++)
                sb.Append("~ toast: ").Append(toasts[toastsVistos]).Append('\n');
            var vibracoes = Plugin.Vibrate.CrossVibrate.Vibracoes;
            for (; vibracoesVistas < vibracoes.Count; vibracoesVistas++)
                sb.Append("~ vibra ").Append(vibracoes[vibracoesVistas].TotalMilliseconds).Append(" ms\n");
            for (; urisVistas < Hospedeiro.UrisAbertas.Count; urisVistas++)
                sb.Append("~ abre ").Append(Hospedeiro.UrisAbertas[urisVistas]).Append('\n');
            return sb.ToString();
        }

        string Numera(object elemento)
        {
            elementos.Add(elemento);
            return "[" + elementos.Count + "] ";
        }

        void Escreve(StringBuilder sb, Element e, int nivel)
        {
            if (e is VisualElement v && !v.IsVisible)
                return;

            string recuo = new string(' ', nivel * 2);
            int proximo = nivel;

            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                sb.Append(recuo).Append(Numera(view)).Append("(toque)\n");
                proximo++;
            }

            switch (e)
            {
                case Label l when !string.IsNullOrEmpty(l.Text):
                    sb.Append(recuo).Append(l.Text).Append('\n');
                    break;
                case Entry en:
                    string texto = en.IsPassword && !string.IsNullOrEmpty(en.Text) ? new string('*', en.Text.Length) : en.Text;
                    sb.Append(recuo).Append(Numera(en)).Append(en.Placeholder).Append(": ").Append(texto).Append('\n');
                    break;
                case Button b:
                    sb.Append(recuo).Append(Numera(b)).Append("(").Append(b.Text).Append(")\n");
                    break;
                case DatePicker dp:
                    sb.Append(recuo).Append(Numera(dp)).Append("data: ").Append(dp.Date.ToString(dp.Format, CultureInfo.CurrentCulture)).Append('\n');
                    break;
                case Image img when img.Source != null:
                    sb.Append(recuo).Append("<").Append(img.Source).Append(">\n");
                    break;
                case ActivityIndicator ai when ai.IsRunning:
                    sb.Append(recuo).Append("(carregando...)\n");
                    break;
                case ListView lv:
                    foreach (Cell celula in lv.TemplatedItems)
                    {
                        if (celula is TextCell tc)
                            sb.Append(recuo).Append(Numera(new KeyValuePair<ListView, object>(lv, tc.BindingContext))).Append(tc.Text).Append('\n');
                        else if (celula is ViewCell vc)
                        {
                            if (!TemToque(vc.View))
                                sb.Append(recuo).Append(Numera(new KeyValuePair<ListView, object>(lv, vc.BindingContext))).Append("(item)\n");
                            Escreve(sb, vc.View, proximo);
                        }
                    }
                    return;
            }

            foreach (Element filho in Filhos(e))
                Escreve(sb, filho, proximo);
        }

        static bool TemToque(Element e)
        {
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                return true;
            return Filhos(e).Any(TemToque);
        }

        static IEnumerable<Element> Filhos(Element e)
        {
            switch (e)
            {
                case ContentPage cp:
                    return cp.Content == null ? new Element[0] : new Element[] { cp.Content };
                case ContentView cv:
                    return cv.Content == null ? new Element[0] : new Element[] { cv.Content };
                case Layout<View> l:
                    return l.Children;
                case ListView lv:
                    return lv.TemplatedItems.OfType<ViewCell>().Select(c => (Element)c.View);
            }
            return new Element[0];
        }

        public string Executa(string comando)
        {
            if (elementos.Count == 0)
                Tela();

            string[] partes = (comando ?? "").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (partes.Length == 0)
                return Tela();

            switch (partes[0])
            {
                case "toca":
                    Toca(Elemento(partes));
                    break;
                case "digita":
                    var entry = (Entry)Elemento(partes);
                    entry.Focus();
                    // Sets the whole text in one assignment, so TextChanged fires once with the
                    // full string, unlike typing on an Android keyboard, which changes the text a
                    // character at a time. No Completed event is raised as the keyboard's return
                    // key would.
                    entry.Text = partes.Length > 2 ? partes[2] : "";
                    entry.Unfocus();
                    break;
                case "data":
                    var picker = (DatePicker)Elemento(partes);
                    picker.Focus();
                    picker.Date = DateTime.ParseExact(partes[2], "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    picker.Unfocus();
                    break;
                case "atualiza":
                    var lista = Descendentes(TelaAtual()).OfType<ListView>().FirstOrDefault(l => l.IsVisible && l.IsPullToRefreshEnabled);
                    if (lista != null)
                        lista.BeginRefresh();
                    break;
                case "volta":
                    Volta();
                    break;
                case "retoma":
                    Application.Current.SendResume();
                    break;
                case "ok":
                    if (Hospedeiro.Alertas.Count > 0)
                        Hospedeiro.DispensaAlerta();
                    break;
                default:
                    return "comando desconhecido: " + partes[0] + "\n";
            }

            AguardaOcioso();
            return Tela();
        }

        object Elemento(string[] partes)
        {
            int n = int.Parse(partes[1]);
            if (n < 1 || n > elementos.Count)
                throw new ArgumentException("não há elemento " + n + " na tela");
            return elementos[n - 1];
        }

        static void Toca(object elemento)
        {
            switch (elemento)
            {
                case Button b:
                    b.SendClicked();
                    break;
                case View v:
                    foreach (var toque in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        toque.SendTapped(v);
                    break;
                case KeyValuePair<ListView, object> item:
                    // Selecting the item raises only ListView.ItemSelected, while a real tap on an
                    // Android list row also raises ItemTapped. Selecting an item that is already
                    // selected raises nothing here.
                    item.Key.SelectedItem = item.Value;
                    break;
            }
        }

        /// <summary>
        /// With no popup and a single page on the stack this does nothing, whereas the Android back
        /// button would close the activity. The page's OnBackButtonPressed is not consulted, and
        /// the pop is not awaited.
        /// </summary>
        static void Volta()
        {
            Page raiz = Application.Current.MainPage;
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(raiz.Navigation);
            else if (raiz.Navigation.NavigationStack.Count > 1)
                raiz.Navigation.PopAsync();
        }

        static IEnumerable<Element> Descendentes(Element e)
        {
            if (e == null)
                yield break;
            yield return e;
            foreach (var filho in Filhos(e))
                foreach (var d in Descendentes(filho))
                    yield return d;
        }

        public string EsperaTexto(string trecho, int segundos = 10)
        {
            Hospedeiro.ExecutaAte(() => Tela().Contains(trecho), TimeSpan.FromSeconds(segundos));
            return Tela();
        }
    }
}

using System;
using System.ComponentModel;
using System.Threading;
using AgendaTorvilio.DTO;
using Xamarin.Forms;

namespace Componentes
{
    /// <summary>
    /// Content page that carries its own appear and disappear events, a status bar color and flags
    /// that other screens read.
    /// </summary>
    [DesignTimeVisible(true)]
    public class ExtendedContentPage : ContentPage
    {
        /// <summary>
        /// These events fire only when some caller invokes the matching Raise method; the lifecycle
        /// override in this class raises none of them.
        /// </summary>
        public event EventHandler OnDisappeared;
        public event EventHandler OnWillDisappear;
        public event EventHandler OnAppeared;
        public event EventHandler OnWillAppear;

        public ExtendedContentPage()
        {
            // Black is the default, so a page that wants the white style must set StatusBarColor
            // before it appears.
            StatusBarColor = StatusBarColorStack.Black;
        }

        /// <summary>
        /// Handlers receive this page as sender and EventArgs.Empty.
        /// </summary>
        public void RaiseAppeared()
        {
            if (OnAppeared != null)
            {
                OnAppeared(this, EventArgs.Empty);
            }
        }

        public void RaiseWillAppear()
        {
            if (OnWillAppear != null)
            {
                OnWillAppear(this, EventArgs.Empty);
            }
        }

        public void RaiseDisappeared()
        {
            if (OnDisappeared != null)
            {
                OnDisappeared(this, EventArgs.Empty);
            }
        }

        public void RaiseWillDisappear()
        {
            if (OnWillDisappear != null)
            {
                OnWillDisappear(this, EventArgs.Empty);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The color is applied 100 ms after appearing, from a worker thread. The change itself
            // is posted back to the main thread because status bar calls are UI calls.
            new Thread(() =>
            {
                Thread.Sleep(100);

                Device.BeginInvokeOnMainThread(() =>
                {
                    // If the page started closing during the delay, its color is left alone.
                    if (IsFinishing)
                        return;

                    // Any value other than Black falls to the white style.
                    if (StatusBarColor == StatusBarColorStack.Black)
                        Utils.AlteraCorStatusBlack();
                    else
                        Utils.AlteraCorStatusWhite();
                });
            }
                ).Start();
        }

        public StatusBarColorStack StatusBarColor { get; set; }

        public static readonly BindableProperty AutoAdjustProperty =
            BindableProperty.Create(
            "AutoAdjust",
            typeof(bool),
            typeof(ExtendedContentPage),
            default(bool), propertyChanged: null);
        public bool AutoAdjust
        {
            get
            {
                return (bool)GetValue(AutoAdjustProperty);
            }
            set
            {
                SetValue(AutoAdjustProperty, value);
            }
        }

        /// <summary>
        /// Identifica se o evento OnAppearing deve ser disparado apenas quando o conteudo da pagina for totalmente carregado
        /// </summary>
        /// <remarks>
        /// Iniciar com false quando a tela que for iniciar tiver que consumir a API
        /// No caso dela consumir a api, o appearingImediato vai fazer com que o efeito de loarding do appearing seja carregado apenas no instante que a api terminar a execução
        /// </remarks>
        public static readonly BindableProperty AppearingImediatoProperty =
            BindableProperty.Create(
            "AppearingImediato",
            typeof(bool),
            typeof(ExtendedContentPage),
            true, propertyChanged: null);
        public bool AppearingImediato
        {
            get
            {
                return (bool)GetValue(AppearingImediatoProperty);
            }
            set
            {
                SetValue(AppearingImediatoProperty, value);
            }
        }

        /// <summary>
        /// Identifica quando a propriedade está sendo fechada
        /// </summary>
        public static readonly BindableProperty IsFinishingProperty =
            BindableProperty.Create(
            "IsFinishing",
            typeof(bool),
            typeof(ExtendedContentPage),
            default(bool), propertyChanged: null);
        public bool IsFinishing
        {
            get
            {
                return (bool)GetValue(IsFinishingProperty);
            }
            set
            {
                SetValue(IsFinishingProperty, value);
            }
        }

        /// <summary>
        /// Habilita a opção de voltar arrastando a tela.
        /// Definir se a tela que será liberado o voltar habilitado
        /// </summary>
        public static readonly BindableProperty SwipeBackProperty =
            BindableProperty.Create(
            "SwipeBackProperty",
            typeof(bool),
            typeof(ExtendedContentPage),
            default(bool), propertyChanged: null);
        /// <summary>
        /// The property is registered under the name "SwipeBackProperty", so bindings or lookups by
        /// name must use that string.
        /// </summary>
        public bool SwipeBack
        {
            get
            {
                return (bool)GetValue(SwipeBackProperty);
            }
            set
            {
                SetValue(SwipeBackProperty, value);
            }
        }
    }
}

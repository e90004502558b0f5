/*
 * Shows a message as a fading overlay on a grid the caller supplies. Show adds the view to that
 * grid and fades it in over 250 ms. Either button fades it out and removes it, and OK then raises
 * btnOkClick. Show must run before either button handler, because it sets the grid that removal
 * uses.
 */
using Newtonsoft.Json;
using Plugin.InputKit.Shared.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Componentes
{
    public partial class actTelaPergunta : ContentView
    {

        public event EventHandler btnOkClick;
        Grid gridMain;
        public actTelaPergunta()
        {
            InitializeComponent();
            if (!DesignMode.IsDesignModeEnabled)
            {

                // Starts transparent at runtime so that Show's fade-in is seen, while the designer
                // still shows it opaque.
                this.Opacity = 0;
            }

        }

        public void Show(Grid _gridMain)
        {
            this.gridMain = _gridMain;
            gridMain.Children.Add(this);
            this.FadeTo(1, 250);
        }

        public actTelaPergunta(string Mensagem) : this()
        {
            lblMensagem.Text = Mensagem;
        }

        private async Task RemoveView()
        {
            await this.FadeTo(0, 250);
            gridMain.Children.Remove(this);
        }
        public async void btnCancelar_clicked(object sender, EventArgs e)
        {
            await RemoveView();
        }
        public async void btnOk_clicked(object sender, EventArgs e)
        {
            await RemoveView();
            // Fires only after the fade-out and removal have finished.
            btnOkClick(this, EventArgs.Empty);
        }
    }
}

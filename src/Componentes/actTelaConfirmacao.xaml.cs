/*
 * Page showing a message, whose OK handler pops it off the navigation stack without awaiting.
 */
using System;

namespace Componentes
{
    public partial class actTelaConfirmacao : ExtendedContentPage
    {
        public actTelaConfirmacao()
        {
            InitializeComponent();
        }

        public actTelaConfirmacao(string mensagem) : this()
        {
            lblMensagem.Text = mensagem;
        }

        void btnOk_clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}

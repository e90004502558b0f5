/*
 * Content view whose constructor only loads its XAML-defined layout.
 */
using Xamarin.Forms;

namespace Componentes
{
    public partial class Progress : ContentView
    {
        public Progress()
        {
            InitializeComponent();
        }
    }
}

/*
 * Popup listing a table's rows for choice. The second constructor chains to this() for
 * InitializeComponent, then binds listaSel to one TFiltro per row.
 */
using System.Collections.Generic;

namespace Componentes
{
    public partial class SelRegistro : Rg.Plugins.Popup.Pages.PopupPage
    {
        // Construtor para o Designer funcionar
        public SelRegistro()
        {
            InitializeComponent();
        }

        public SelRegistro(Aplicacao app, ERPDataTable dt, string titulo, string colunaValor, string colunaDescricao, bool mostraTodos) : this()
        {
            List<TFiltro> itens = new List<TFiltro>();

            lblTitulo.Text = titulo;

            foreach (ERPDataRow row in dt.Rows)
            {
                // The description goes through AsString, so DBNull shows as empty text; the value
                // is passed raw, DBNull included.
                itens.Add(new TFiltro(row.AsString(colunaDescricao), row[colunaValor]));
            }

            listaSel.ItemsSource = itens;
        }
    }
}

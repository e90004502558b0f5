/*
 * Pairs a display text with any value; ToString returns only Descricao, so lists that show the
 * object show that text and not Valor.
 */
namespace Componentes
{
    public class TFiltro
    {
        public string Descricao { get; set; }
        public object Valor;

        public TFiltro(string descricao, object valor)
        {
            Descricao = descricao;
            Valor = valor;
        }

        public override string ToString()
        {
            return Descricao;
        }
    }
}

/*
 * Carries a select result as one string, with an error flag and message and SessaoValida.
 */
namespace Componentes
{
    public class TRespostaSQLString
    {
        public bool               Erro;
        public string             MensagemErro;
        public string             ResultadoSelect;
        public bool               SessaoValida;
    }
}

/*
 * Operation reply: error flag and message, NovoId, and session validity.
 */
namespace Componentes
{
    public class TRespostaOperacao
    {
        public  bool Erro;
        public  string  MensagemErro;
        public  double NovoId;
        public  bool    SessaoValida;
    }
}

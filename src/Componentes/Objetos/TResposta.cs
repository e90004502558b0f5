/*
 * Reply with an error flag and message, session validity, a numeric id and a text result.
 */
namespace Componentes
{
    public class TResposta
    {
        public bool Erro;
        public string MensagemErro;        
        public bool SessaoValida;        
        public double   IdResposta;
        public string   OperacaoOkString;
    }
}

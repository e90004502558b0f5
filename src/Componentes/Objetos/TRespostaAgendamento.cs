/*
 * Result with an error flag and message, a SessaoValida flag, and two ids held as doubles.
 */
namespace Componentes
{
    public class TRespostaAgendamento
    {
        public  bool    Erro            ;
        public  double    IdAgendamento ;
        public  double    IdAtendimento ;
        public  string  MensagemErro    ;
        public  bool    SessaoValida ;
    }
}

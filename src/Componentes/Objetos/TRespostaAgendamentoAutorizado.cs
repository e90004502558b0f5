/*
 * Result with Autorizado, an error flag and message, and SessaoValida; each is false or null by
 * default.
 */
namespace Componentes
{
    public class TRespostaAgendamentoAutorizado
    {
        public  bool Autorizado  ;  
        public  bool Erro        ;  
        public  string  MensagemErro ;  
        public  bool    SessaoValida; 
    }
}

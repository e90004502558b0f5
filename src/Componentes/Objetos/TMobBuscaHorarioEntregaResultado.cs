/*
 * Result with an error flag and message, and a Horarios string array that is null until assigned.
 */
namespace Componentes
{
    public class TMobBuscaHorarioEntregaResultado
    {
        public bool     Erro           ;  
        public string   MensagemErro   ;  
        public          string[]  Horarios      ;  
    }
}

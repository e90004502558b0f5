/*
 * Holds a TAgendamento array, a ClienteBanda string and an error flag and message; the array stays
 * null until set.
 */
namespace Componentes
{
    public class TRespostaBuscaAgendamento
    {
        public TAgendamento[] Agendamentos;
        public string ClienteBanda;
        public  bool  Erro;                            
        public  string   MensagemErro;
    }
}

/*
 * Plain data object for a scheduling entry, with public fields and no behaviour.
 */
namespace Componentes
{
    public class TAgendamento
    {
        public int Agenda;
        public int Banda;
        public int Cliente;
        public int Contrato;
        public System.DateTime Data;
        public string Excluido;
        public string Local;
    }
}

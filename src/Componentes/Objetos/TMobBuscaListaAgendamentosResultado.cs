/*
 * Result with an error flag and message, a TDadosAgendamento array left null until set, and
 * capacity figures.
 */
namespace Componentes
{
    public class TMobBuscaListaAgendamentosResultado
    {
        public bool Erro;                                    
        public string MensagemErro;                          
        public TDadosAgendamento[] Agendamentos;             


        /// <summary>
        /// Each hour figure is an independent double, and nothing here derives one from another.
        /// </summary>
        public int     QuantidadeProdutivos;
        public double  MediaHorasTotal;
        public double  MediaHorasAgendadas;
        public double  HorasAgendadas;     
        public double  CapacidadeHoras;    
    }
}

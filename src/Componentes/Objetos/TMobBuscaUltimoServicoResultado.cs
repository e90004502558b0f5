/*
 * Result pairing an error flag and message with text summaries and integer counts.
 */
namespace Componentes
{
    public class TMobBuscaUltimoServicoResultado
    {
        public bool Erro;
        public string MensagemErro;
        public string UltimoServico;
        public string ServicoAgendado;
        /// <summary>
        /// Counts are ints that default to 0, so an unset count reads the same as a real zero.
        /// </summary>
        public int QuantidadeVeiculos;
        public int QuantidadeAgendamentos;
        public int QuantidadeOs;
        public int QuantidadeOsAndamento;
        public int QuantidadeContas;
        public string ListaClientes;
    }
}

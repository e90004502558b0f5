/*
 * Query options: a client id, an optional Chassi string, history, warranty and request flags, two
 * list strings and a user id.
 */
namespace Componentes
{
    public class TMobBuscaVeiculos
    {
        public double IdCliente;
        public bool BuscaHistorico;
        public string Chassi;
        public bool MostraHistoricoGarantia;
        public string CategoriasOsExibir;
        public string ListaSituacoesOs;
        public double IdUsuario;
        public bool MostrarSolicitacoes;
    
    }
}

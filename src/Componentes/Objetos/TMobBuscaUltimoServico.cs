/*
 * Query options: a client id, flags for warranty history and count-only mode, a category string,
 * Empresa and the user.
 */
namespace Componentes
{
    public class TMobBuscaUltimoServico
    {
        public double IdCliente;
        public bool MostraHistoricoGarantia;
        public string CategoriasOsExibir;
        public bool ApenasQuantidade;
        public int Empresa;
        public double   IdUsuario;
    }
}

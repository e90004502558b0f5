/*
 * Vehicle request over several client ids, plus the IgnorarSocios flag and the user id.
 */
namespace Componentes
{
    public class TMobBuscaListaVeiculos
    {
        public double[] ListaIdCliente;
        public bool IgnorarSocios;
        public double   IdUsuario;

    }
}

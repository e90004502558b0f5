/*
 * Holds three double ids and an Excluir flag, with no behaviour.
 */
namespace Componentes
{
    public class TMobConectaPJ
    {
        public double IdUsuario;
        public double IdCliente;
        public double IdClientePJ;
        public bool Excluir;
    }
}

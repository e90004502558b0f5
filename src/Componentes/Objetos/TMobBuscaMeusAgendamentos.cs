/*
 * Holds IdCliente and IdUsuario as doubles and Empresa as an int, with no behaviour.
 */
namespace Componentes
{
    public class TMobBuscaMeusAgendamentos
    {
        public double IdCliente;
        public int	Empresa;
        public double IdUsuario;
    }
}

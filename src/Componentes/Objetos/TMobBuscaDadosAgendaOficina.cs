/*
 * Groups a double user id with three int keys: Empresa, Revenda and Contato.
 */
namespace Componentes
{
    public class TMobBuscaDadosAgendaOficina
    {
        public double    IdUsuario;
        public int       Empresa;
        public int       Revenda;
        public int       Contato;
    }
}

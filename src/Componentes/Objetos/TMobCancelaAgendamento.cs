/*
 * Groups Empresa, Revenda and Contato with a double user id as one request.
 */
namespace Componentes
{
    public class TMobCancelaAgendamento
    {
        public int    Empresa;          
        public int    Revenda;          
        public int    Contato;
        public double IdUsuario;
    }
}

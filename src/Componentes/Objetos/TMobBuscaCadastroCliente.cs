/*
 * Holds a double user identifier and a Cpf string, with no behaviour.
 */
namespace Componentes
{
    public class TMobBuscaCadastroCliente
    {
        public double    IdUsuario;            
        public string    Cpf;                  
    }
}

/*
 * Ties a chassis to an owner client and a user client, with Principal and Excluir as two separate
 * boolean flags.
 */
namespace Componentes
{
    public class TMobIncluiFichaUsuario
    {
        public double IdUsuario;                          
        public string Chassi;                             
        public int    ClienteProprietario;                
        public int    ClienteUsuario;                     
        public bool   Principal;                          
        public bool   Excluir;                            
    }
}

/*
 * Filter for a listing, combining date bounds, several int keys and two list fields. DataInicio
 * and DataFim are strings rather than DateTime. ListaEmpresas and ListaDepartamentos are single
 * strings, so any list format is settled between producer and consumer.
 */
namespace Componentes
{
    public class TMobBuscaListaAgendamentos
    {
        public double IdUsuario;             
        public string ListaEmpresas;
        public string DataInicio;            
        public string DataFim;               
        public int  Empresa;            
        public int  Revenda;            
        public int  Contato;            
        public int  Usuario;     
        public string  ListaDepartamentos ;  
    }
}

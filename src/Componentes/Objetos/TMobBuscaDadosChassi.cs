/*
 * Request data for a chassis lookup: user, session and log flag, plus group company, chassis,
 * client and plate.
 */
namespace Componentes
{
    public class TMobBuscaDadosChassi
    {
        public  double      IdUsuario;          
        public  string      SessionId;          
        public  bool        GravarLog  ;        
        public  int	        IdEmpresaGrupo; 	
        public	string      Chassi      ;				
        public	double      IdCliente   ;						
        public	string      Placa       ;					
    }
}

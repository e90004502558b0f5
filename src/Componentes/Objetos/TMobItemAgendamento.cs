/*
 * One entry with company keys, DateTime start and end, client name, code and e-mail, Chassi,
 * Placa, OS number and a Status string.
 */
using System;

namespace Componentes
{
    public class TMobItemAgendamento
    {
        public int      Empresa;			
        public int	    Revenda;     
        public int	    Vendedor;    
        public DateTime DtaInicio;   
        public DateTime DtaFim;	  
        public string   NomeCliente; 
        public int      CodigoCliente;  
        public string   EnderecoEmail;  
        public string   Chassi;      
        public int	    Contato;     
        public int	    NumeroOS;    
        public string   Placa;       
        public string   Status;      
        /// <summary>
        /// Plain int code that reads 0 when unset.
        /// </summary>
        public int      MotivoCancelamentoAgenda;		
    }
}

/*
 * Vehicle data to add; DataPrimeiraVenda is not nullable, so leaving it unset sends
 * DateTime.MinValue rather than null.
 */
using System;

namespace Componentes
{
    public class TMobIncluiChassi
    {
        public int	Empresa;		
        public int	Revenda;     
        public string   Placa;       
        public string   Modelo;      
        public DateTime   DataPrimeiraVenda;	
        public int	KmAtual;		
        public double   Cliente;     
        public int	AnoModelo;	
        public double IdUsuario;
    }
}

/*
 * Identifies a vehicle by chassis, Empresa, Revenda and DMS client id, and carries the plate plus
 * the owner's name and phone.
 */
namespace Componentes
{
    public class TMobExcluiVeiculo
    {
        public string	Chassi;
        public int	Empresa;		
        public int	Revenda;     
        public double   IdClienteDMS;
        public string   Placa;       
        public string   NomeProprietario;
        public string   TelefoneProprietario;
        public double IdUsuario;
    }
}

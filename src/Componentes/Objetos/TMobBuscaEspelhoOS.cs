/*
 * Request keyed by Empresa, Revenda and NroOS, with a MostrarGarantia flag and an int
 * TipoSituacaoOs code.
 */
namespace Componentes
{
    public class TMobBuscaEspelhoOS
    {
        public double   IdUsuario;           
        public int	    Empresa;         
        public int	    Revenda;		
        public int	    NroOS;			
        public bool	    MostrarGarantia;
        public int	    TipoSituacaoOs;
    }
}

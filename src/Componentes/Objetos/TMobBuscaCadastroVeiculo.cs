namespace Componentes
{
    //Dados de entrada para a busca de cadastro de veiculo
    public class TMobBuscaCadastroVeiculo
    {
        public double   IdUsuario;
        public int      Empresa;
        public string	Veiculo;	
        public bool	    ComFoto;
        public string	CampoPesquisa;

      
    }
}

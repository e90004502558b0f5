namespace Componentes
{
    //Dados de entrada para a busca de custeio de veiculo
    public class TMobBuscaCusteioVeiculo
    {
        public double   IdUsuario;
        public int      Empresa;
        public string	Veiculo;	

      
    }
}

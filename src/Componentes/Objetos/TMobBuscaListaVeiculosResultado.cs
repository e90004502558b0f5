/*
 * Vehicle list result: Erro and MensagemErro describe a failure, Itens holds the vehicles, and
 * SessaoValida the session state.
 */
namespace Componentes
{
    public class TMobBuscaListaVeiculosResultado
    {
        public bool                     Erro;          
        public string                   MensagemErro;  
        public TMobDadosVeiculoCliente[]  Itens;         
        public bool                     SessaoValida;  
    }
}

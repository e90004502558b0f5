/*
 * Plain data object for a delivery-scheduling request. DataHora is nullable, so it can be left
 * unset, and the Operacao flags are independent booleans.
 */
namespace Componentes
{
    public class TMobIncluiAgendaEntrega
    {
        public int Empresa;
        public int Revenda;
        public int Proposta;
        public int UsuarioAgenda;
        public int UsuarioAcao;
        public System.DateTime? DataHora;
        public string Observacao;
        public bool OperacaoInclusao;
        public bool OperacaoObservacao;
        public bool OperacaoEntrega;
        public bool OperacaoExcluir;
        public string OperacaoConfirmacao;
        public int EmpresaEntrega;
        public int RevendaEntrega;
        public double IdUsuario;
    }
}

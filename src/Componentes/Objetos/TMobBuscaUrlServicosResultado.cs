/*
 * Result with an error flag and message, an IntegracaoExterna flag, a UrlServicosDMS string,
 * default Empresa and Revenda codes, and an update flag.
 */
namespace Componentes
{
    public class TMobBuscaUrlServicosResultado
    {
        public bool Erro;
        public string MensagemErro;
        public bool IntegracaoExterna;
        public string UrlServicosDMS;
        public int EmpresaPadraoDMS;
        public int RevendaPadraoDMS;
        public bool AtualizaCadastroDMS;
    }
}

/*
 * Shared request fields: a log flag, a double user id and a session id.
 */
namespace Componentes
{
    public class TRequisicao
    {
        
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
    }
}

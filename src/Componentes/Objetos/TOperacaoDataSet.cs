/*
 * Describes one SQL operation: the command text, extra commands, parameters, primary-key settings,
 * a log flag, the user and the session.
 */
namespace Componentes
{
    public class TOperacaoDataSet
    {
        public bool ChaveEditavel;
        public string ChavePrimaria;
        public string ComandoSQL;
        public string[] ExecutaComandos;
        public bool GravarLog;
        public double IdUsuario;
        public string Operacao;
        public TParametroSQL[] Parametros;
        public string SessionId;
    }
}

/*
 * Names an Operacao over a double array of file ids, with the user, the session and a log flag.
 */
namespace Componentes
{
    public class TOperacaoImagem
    {
        public double   IdUsuario;
        public string   SessionId;
        public bool     GravarLog;
        public string   Operacao;
        public double[] ListaArquivos;
    }
}

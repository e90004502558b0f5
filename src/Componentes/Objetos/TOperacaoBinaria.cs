/*
 * An SQL command plus a binary value held as a string, with user and session data.
 */
namespace Componentes
{
    public class TOperacaoBinaria
    {
        public string   ComandoSQL;
        public bool     GravarLog;
        public double   IdUsuario;
        public string   SessionId;
        public string   ValorBinario;
    }
}

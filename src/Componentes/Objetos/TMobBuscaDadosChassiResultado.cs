/*
 * Result with error, session and not-found flags, a message, and a Dados item.
 */
namespace Componentes
{
    public class TMobBuscaDadosChassiResultado
    {
        public bool Erro;
        public bool SessaoValida;
        public string MensagemErro;
        public bool NaoLocalizado;
        /// <summary>
        /// Created up front, so Dados is non-null even when Erro or NaoLocalizado is set, unless it
        /// is reassigned.
        /// </summary>
        public TMobBuscaDadosChassiResultadoItem Dados = new TMobBuscaDadosChassiResultadoItem();
    }
}

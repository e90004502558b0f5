/*
 * Carries a group id, an int program version and two login flags.
 */
namespace Componentes
{
    public class TMobBuscaUrlServicos
    {
        public int IdEmpresaGrupo;                     
        public int VersaoPrograma;                     
        public bool LoginApp;
        public bool LoginClient;
    }
}

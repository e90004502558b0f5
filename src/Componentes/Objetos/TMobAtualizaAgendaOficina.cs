/*
 * Plain data holder of eight public fields, five integers and three strings, with no logic or
 * validation.
 */
namespace Componentes
{
    public class TMobAtualizaAgendaOficina
    {
        public int Empresa;
        public int Revenda;
        public int Contato;
        public int NroOS;
        public string StatusRecebimento;
        public int UsuarioAcao;
        public string StatusConclusao;
        public string ChassiAgendamento;
    }
}

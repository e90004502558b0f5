/*
 * Result with a TColuna array, a Dados string, an error flag and message, and a SessaoValida flag.
 */
namespace Componentes
{
    public class TRespostaAtualizaAgendamento
    {
        public   TColuna[] Colunas;
        public string Dados;       
        public  bool Erro;                                       
        public  string  MensagemErro;                            
        public  bool SessaoValida;
    }
}

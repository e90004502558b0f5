/*
 * A package URL plus two path-and-content string pairs, one for text and one for the executable.
 */
namespace Componentes
{
    public class TRequisicaoAtualizacao
    {
        public string UrlPacote;   
        public string ConteudoTexto;  
        public string CaminhoTexto; 
        public string CaminhoExe;
        public string ConteudoExe;      
    }
}

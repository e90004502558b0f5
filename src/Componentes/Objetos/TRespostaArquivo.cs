/*
 * File result with a relative path, NovoId as a double, an error flag and message, and
 * SessaoValida.
 */
namespace Componentes
{
    public class TRespostaArquivo
    {
        public    string          CaminhoRelativo;
        public    bool            Erro;
        public    string          MensagemErro;
        public    double          NovoId;
        public    bool            SessaoValida;
    }
}

/*
 * Names an Operacao for the file ids in ListaIdArquivo of record IdFicha, with the client, the
 * Publico flag and session data.
 */
namespace Componentes
{
    public class TOperacaoFichaFoto
    {
        public  double    IdUsuario              ;
        public  string    SessionId              ;
        public  bool GravarLog; 
        public  double  IdFicha;
        public  double[] ListaIdArquivo;
        public  string  Operacao; 
        public  double  IdCliente; 
        public  bool    Publico; 
    }
}

/*
 * A TCEP array and an error message, with no separate error flag.
 */
namespace Componentes
{
    public class TRespostaCEP
    {
        public TCEP[] ListaCEP;
        public  string   MensagemErro;
    }
}

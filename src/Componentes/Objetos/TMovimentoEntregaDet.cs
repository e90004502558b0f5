/*
 * A title, an image URL and an int image index.
 */
namespace Componentes
{
    public class TMovimentoEntregaDet
    {
        public string Titulo;
        public string ImagemUrl;
        public int    ImagemIdx;
    }
}

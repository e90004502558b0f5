/*
 * Three strings: a description, an icon and an image URL.
 */
namespace Componentes
{
    public class TMobItemEntrega
    {
        public string Descricao;
        public string Icon;
        public string UrlImagem;
    }
}

/*
 * Pairs a double user id with a single PlacaChassi search string.
 */
namespace Componentes
{
    public class TMobBuscaFicha
    {
        public double IdUsuario;      
        public string PlacaChassi;  
    }
}

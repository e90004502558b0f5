/*
 * Pairs an int Quantidade with one ValorParcela double; nothing here computes a total.
 */
namespace Componentes
{
    public class TParcela
    {
        public int      Quantidade;
        public double   ValorParcela;
    }
}

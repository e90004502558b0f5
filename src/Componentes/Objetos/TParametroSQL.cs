/*
 * Plain holder pairing a parameter name with its value as text.
 */
namespace Componentes
{
    public class TParametroSQL
    {
        public string NomeParametro;
        public string ValorStr;
    }
}

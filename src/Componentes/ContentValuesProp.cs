/*
 * Collects column names and values as two parallel lists, where index i pairs them.
 */
using System.Collections.Generic;

namespace Componentes
{
    public class ContentValuesProp
    {
        public List<object> valores = new List<object>();
        public List<string> colunas = new List<string>();
        public void put(string col, object valor)
        {
            colunas.Add(col);
            valores.Add(valor);
        }
    }
}

/*
 * Column name and type name, the type resolved by ERPDataTable.Activate.
 */
namespace Componentes
{
    public class TColuna
    {
        public string Nome;
        public string Tipo;
    }
}

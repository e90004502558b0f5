/*
 * Holds an array of TColuna, the shape ERPDataTable.Activate takes.
 */
namespace Componentes
{
    public class TGrupoCampos
    {
        public TColuna[] Colunas;
    }
}

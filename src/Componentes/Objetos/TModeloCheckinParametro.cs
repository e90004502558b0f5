/*
 * One check-in option: its id, type, untyped value, sort order and category.
 */
namespace Componentes
{
    public class TModeloCheckinParametro
    {
        public  int IdOpcao;
        public  string  Tipo;
        public  object  Valor;
        public  int     Ordem;
        public  int     IdCategoria;
    }
}

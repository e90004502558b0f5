/*
 * Plain holder pairing an SQL command text with a table name.
 */
namespace Componentes
{
    public class TComandoSQL
    {
        public string Comando;
        public string NomeTabela;
    }
}

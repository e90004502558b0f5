/*
 * Group company id and device token to check.
 */
namespace Componentes
{
    public class TValidaDispositivo
    {
        public int IdEmpresaGrupo;
        public string TokenID;
    }
}

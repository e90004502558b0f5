/*
 * Four strings for a push: type, domain, package name and JSON payload.
 */
namespace Componentes
{
    public class TData
    {
        public string tipoPush;
        public string dominio;
        public string packageName;
        public string json;
    }
}

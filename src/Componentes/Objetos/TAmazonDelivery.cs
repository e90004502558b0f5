/*
 * Empty class: declares no members, so instances carry no data.
 */
namespace Componentes
{
    public class TAmazonDelivery
    {
    }
}

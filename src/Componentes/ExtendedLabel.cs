/*
 * A Label subclass that adds nothing; it behaves as Label does.
 */
using Xamarin.Forms;

namespace Componentes
{
    public class ExtendedLabel : Label
    {
    }
}

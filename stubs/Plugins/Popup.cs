// Stand-in do Rg.Plugins.Popup: PopupPage e a pilha de popups mostrada acima da página.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage { }
}

namespace Rg.Plugins.Popup.Services
{
	public sealed class PopupNavigation
	{
		public static PopupNavigation Instance { get; } = new PopupNavigation();

		readonly List<PopupPage> pilha = new List<PopupPage>();
		Application dona;

		// A pilha é a do app corrente (um app novo começa sem popups).
		internal List<PopupPage> Pilha
		{
			get
			{
				if (dona != Application.Current)
				{
					pilha.Clear();
					dona = Application.Current;
				}
				return pilha;
			}
		}

		public IReadOnlyList<PopupPage> PopupStack { get { return Pilha.ToArray(); } }
	}
}

namespace Rg.Plugins.Popup.Extensions
{
	public static class NavigationExtension
	{
		/// <summary>
		/// Shows nothing on screen and ignores animate: the page is only added to the list and sent
		/// Appearing.
		/// </summary>
		public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
		{
			PopupNavigation.Instance.Pilha.Add(page);
			page.SendAppearing();
			return Task.CompletedTask;
		}

		public static Task PopPopupAsync(this INavigation sender, bool animate = true)
		{
			List<PopupPage> pilha = PopupNavigation.Instance.Pilha;
			// An empty stack is a silent no-op here, where Rg.Plugins.Popup throws.
			if (pilha.Count > 0)
			{
				PopupPage topo = pilha[pilha.Count - 1];
				pilha.RemoveAt(pilha.Count - 1);
				topo.SendDisappearing();
			}
			return Task.CompletedTask;
		}
	}
}

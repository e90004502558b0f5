// Stand-in do Xamarin.Forms: páginas, navegação, Application, alertas e MessagingCenter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public class Page : VisualElement
	{
		INavigation navegacao;
		internal bool Visivel;

		/// <summary>
		/// Title is a plain auto-property here, so changing it raises no PropertyChanged; in
		/// Xamarin.Forms it is backed by a bindable property.
		/// </summary>
		public string Title { get; set; }

		public event EventHandler Appearing;
		public event EventHandler Disappearing;

		public INavigation Navigation { get { return navegacao ?? (navegacao = new Navegacao(this)); } }

		protected virtual void OnAppearing() { }
		protected virtual void OnDisappearing() { }

		// A página passa a ser a visível (a de uma NavigationPage é a do topo).
		public virtual void SendAppearing()
		{
			if (Visivel)
				return;
			Visivel = true;
			// Width is fixed at 360 when the page appears; in Xamarin.Forms, SendAppearing does
			// not set the width, which comes from layout on the device.
			Width = 360;
			OnAppearing();
			Appearing?.Invoke(this, EventArgs.Empty);
		}

		public virtual void SendDisappearing()
		{
			if (!Visivel)
				return;
			Visivel = false;
			OnDisappearing();
			Disappearing?.Invoke(this, EventArgs.Empty);
		}

		public Task DisplayAlert(string title, string message, string cancel)
		{
			return Hospedeiro.MostraAlerta(title, message, null, cancel);
		}

		public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
		{
			return Hospedeiro.MostraAlerta(title, message, accept, cancel);
		}
	}

	[ContentProperty("Content")]
	public class ContentPage : Page
	{
		View conteudo;
		public View Content
		{
			get { return conteudo; }
			set { if (conteudo != null) conteudo.Parent = null; conteudo = value; if (value != null) value.Parent = this; }
		}
	}

	public interface INavigation
	{
		IReadOnlyList<Page> NavigationStack { get; }
		Task PushAsync(Page page);
		Task PushAsync(Page page, bool animated);
		Task<Page> PopAsync();
		Task<Page> PopAsync(bool animated);
		void RemovePage(Page page);
	}

	// A navegação de uma página é a da NavigationPage que a contém.
	sealed class Navegacao : INavigation
	{
		readonly Page pagina;
		internal Navegacao(Page pagina) { this.pagina = pagina; }

		NavigationPage Nav
		{
			get
			{
				for (Element e = pagina; e != null; e = e.Parent)
					if (e is NavigationPage n)
						return n;
				throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
			}
		}

		public IReadOnlyList<Page> NavigationStack
		{
			get
			{
				for (Element e = pagina; e != null; e = e.Parent)
					if (e is NavigationPage n)
						return n.Pilha.ToList();
				return new List<Page>();
			}
		}

		public Task PushAsync(Page page) { return PushAsync(page, true); }
		/// <summary>
		/// The animated flag is ignored and the returned task is already complete once the page is
		/// on the stack, whereas Xamarin.Forms completes it after the platform finishes the push.
		/// </summary>
		public Task PushAsync(Page page, bool animated) { Nav.Empilha(page); return Task.CompletedTask; }
		public Task<Page> PopAsync() { return PopAsync(true); }
		public Task<Page> PopAsync(bool animated) { return Task.FromResult(Nav.Desempilha()); }
		public void RemovePage(Page page) { Nav.Remove(page); }
	}

	public class NavigationPage : Page
	{
		internal readonly List<Page> Pilha = new List<Page>();

		public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Create("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

		public NavigationPage(Page root) { Empilha(root); }

		public Page CurrentPage { get { return Pilha.LastOrDefault(); } }

		internal void Empilha(Page page)
		{
			Page anterior = CurrentPage;
			Pilha.Add(page);
			page.Parent = this;
			if (Visivel)
			{
				anterior?.SendDisappearing();
				page.SendAppearing();
			}
		}

		internal Page Desempilha()
		{
			if (Pilha.Count <= 1)
				return null;
			Page topo = CurrentPage;
			Pilha.Remove(topo);
			if (Visivel)
			{
				topo.SendDisappearing();
				CurrentPage.SendAppearing();
			}
			topo.Parent = null;
			return topo;
		}

		internal void Remove(Page page)
		{
			if (page == CurrentPage)
			{
				Desempilha();
				return;
			}
			if (Pilha.Remove(page))
				page.Parent = null;
		}

		public override void SendAppearing()
		{
			base.SendAppearing();
			if (Visivel)
				CurrentPage?.SendAppearing();
		}

		public override void SendDisappearing()
		{
			CurrentPage?.SendDisappearing();
			base.SendDisappearing();
		}
	}

	public class Application : Element
	{
		static Application atual;
		Page principal;
		ResourceDictionary recursos;
		internal bool Carregada;

		public static Application Current { get { return atual; } set { atual = value; } }

		public Application() { atual = this; }

		/// <summary>
		/// Properties is only an in-memory dictionary here, neither loaded from nor saved to
		/// storage, unlike Xamarin.Forms, which persists it between runs of the app.
		/// </summary>
		public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

		public ResourceDictionary Resources { get { return recursos ?? (recursos = new ResourceDictionary()); } set { recursos = value; } }

		public Page MainPage
		{
			get { return principal; }
			set
			{
				Page anterior = principal;
				principal = value;
				if (value != null)
					value.Parent = this;
				if (Carregada)
				{
					anterior?.SendDisappearing();
					value?.SendAppearing();
				}
			}
		}

		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnSleep() { }

		public void SendStart() { OnStart(); }
		public void SendResume() { OnResume(); }
		public void SendSleep() { OnSleep(); }

		// Chamado por FormsAppCompatActivity.LoadApplication.
		internal void Carrega()
		{
			Carregada = true;
			SendStart();
			principal?.SendAppearing();
		}
	}

	public static class MessagingCenter
	{
		sealed class Inscricao
		{
			public object Assinante;
			public string Mensagem;
			public Type Remetente;
			public Action<object> Acao;
		}

		static readonly List<Inscricao> inscricoes = new List<Inscricao>();

		public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
		{
			// The subscriber is held by a strong reference in this list, and there is no
			// Unsubscribe, whereas Xamarin.Forms keeps subscribers through weak references.
			lock (inscricoes)
				inscricoes.Add(new Inscricao { Assinante = subscriber, Mensagem = message, Remetente = typeof(TSender), Acao = o => callback((TSender)o) });
		}

		public static void Send<TSender>(TSender sender, string message) where TSender : class
		{
			List<Inscricao> alvo;
			lock (inscricoes)
				alvo = inscricoes.Where(i => i.Mensagem == message && i.Remetente == typeof(TSender)).ToList();
			foreach (Inscricao i in alvo)
				i.Acao(sender);
		}

		internal static void Limpa() { lock (inscricoes) inscricoes.Clear(); }
	}
}

// Stand-in do Xamarin.Forms: Device, o laço principal (Hospedeiro, gancho só do stand-in para o aparelho e os testes),
// os alertas abertos, Forms.Init e FormsAppCompatActivity.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public static class Device
	{
		public const string Android = "Android";
		public const string iOS = "iOS";

		public static string RuntimePlatform { get { return Android; } }

		public static void BeginInvokeOnMainThread(Action action) { Hospedeiro.Enfileira(action); }

		public static void OpenUri(Uri uri) { lock (Hospedeiro.UrisAbertas) Hospedeiro.UrisAbertas.Add(uri); }
	}

	public sealed class Alerta
	{
		public string Titulo { get; internal set; }
		public string Mensagem { get; internal set; }
		public string Aceitar { get; internal set; }
		public string Cancelar { get; internal set; }
		internal TaskCompletionSource<bool> Resposta;
	}

	public static class Hospedeiro
	{
		static readonly ConcurrentQueue<Action> fila = new ConcurrentQueue<Action>();
		static readonly AutoResetEvent sinal = new AutoResetEvent(false);

		// Diálogos abertos por DisplayAlert, do mais antigo ao mais novo (o de cima é o último).
		public static List<Alerta> Alertas { get; } = new List<Alerta>();
		public static List<Uri> UrisAbertas { get; } = new List<Uri>();

		internal static void Enfileira(Action acao)
		{
			fila.Enqueue(acao);
			sinal.Set();
		}

		internal static Task<bool> MostraAlerta(string titulo, string mensagem, string aceitar, string cancelar)
		{
			var a = new Alerta { Titulo = titulo, Mensagem = mensagem, Aceitar = aceitar, Cancelar = cancelar, Resposta = new TaskCompletionSource<bool>() };
			lock (Alertas) Alertas.Add(a);
			return a.Resposta.Task;
		}

		// Fecha o diálogo de cima com o botão aceitar (ou cancelar).
		public static void DispensaAlerta(bool aceitar = true)
		{
			Alerta a;
			lock (Alertas)
			{
				a = Alertas[Alertas.Count - 1];
				Alertas.RemoveAt(Alertas.Count - 1);
			}
			a.Resposta.SetResult(aceitar && a.Aceitar != null);
		}

		// Roda as ações enfileiradas nesta thread até ficar "ocioso" sem nada para rodar (ou passar o limite).
		public static void ExecutaLaco(TimeSpan ocioso, TimeSpan limite)
		{
			Roda(null, ocioso, limite);
		}

		// Roda o laço até a condição valer (conferida entre ações e a cada ~20 ms); devolve a condição.
		public static bool ExecutaAte(Func<bool> condicao, TimeSpan limite)
		{
			return Roda(condicao, limite, limite);
		}

		static bool Roda(Func<bool> condicao, TimeSpan ocioso, TimeSpan limite)
		{
			SynchronizationContext anterior = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(new ContextoPrincipal());
			try
			{
				Stopwatch total = Stopwatch.StartNew(), parado = Stopwatch.StartNew();
				while (true)
				{
					if (condicao != null && condicao())
						return true;
					if (total.Elapsed >= limite || parado.Elapsed >= ocioso)
						return condicao == null;
					Action acao;
					if (fila.TryDequeue(out acao))
					{
						acao();
						parado.Restart();
					}
					else
						sinal.WaitOne(20);
				}
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(anterior);
			}
		}

		// Os "await" feitos no laço voltam para ele, como na thread principal do Android.
		sealed class ContextoPrincipal : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) { Enfileira(() => d(state)); }
			public override SynchronizationContext CreateCopy() { return this; }
		}

		// Para testes: estado limpo.
		public static void Reinicia()
		{
			Action a;
			while (fila.TryDequeue(out a)) { }
			lock (Alertas) Alertas.Clear();
			lock (UrisAbertas) UrisAbertas.Clear();
			MessagingCenter.Limpa();
			Application.Current = null;
		}
	}

	public static class Forms
	{
		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
			if (global::Android.App.Application.Context == null)
				global::Android.App.Application.Context = activity;
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		protected void LoadApplication(Application application)
		{
			application.Carrega();
		}
	}
}

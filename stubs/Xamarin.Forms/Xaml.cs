// Stand-in do Xamarin.Forms: carga do XAML embutido (Extensions.LoadFromXaml) e conversão de valores.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
	public class XamlParseException : Exception
	{
		public XamlParseException(string message) : base(message) { }
	}

	public static class Extensions
	{
		// Monta sobre 'view' a árvore do .xaml embutido cujo x:Class é callingType.
		public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
		{
			// Only part of XAML is read here. x:String is the only x: element allowed. Of the
			// markup extensions, only {Binding} and {StaticResource} are read. Anything else, such
			// as {DynamicResource} or {x:Static}, throws XamlParseException, whereas Xamarin.Forms
			// supports them.
			new CarregadorXaml(view).CarregaRaiz(CarregadorXaml.Documento(callingType));
			return view;
		}
	}
}

namespace Xamarin.Forms
{
	using Xamarin.Forms.Xaml;

	sealed class CarregadorXaml
	{
		const string NsForms = "http://xamarin.com/schemas/2014/forms";
		const string NsX = "http://schemas.microsoft.com/winfx/2009/xaml";
		const BindingFlags Instancia = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly ConcurrentDictionary<Type, string> textos = new ConcurrentDictionary<Type, string>();
		static readonly ConcurrentDictionary<XName, Type> tipos = new ConcurrentDictionary<XName, Type>();

		readonly object raiz;
		readonly Dictionary<string, object> nomes = new Dictionary<string, object>();

		internal CarregadorXaml(object raiz) { this.raiz = raiz; }

		internal static XElement Documento(Type tipo)
		{
			return XDocument.Parse(textos.GetOrAdd(tipo, AchaXaml)).Root;
		}

		static string AchaXaml(Type tipo)
		{
			Assembly asm = tipo.Assembly;
			string porNome = null;
			foreach (string recurso in asm.GetManifestResourceNames().Where(r => r.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
			{
				string texto;
				using (var leitor = new StreamReader(asm.GetManifestResourceStream(recurso)))
					texto = leitor.ReadToEnd();
				if ((string)XDocument.Parse(texto).Root.Attribute(XName.Get("Class", NsX)) == tipo.FullName)
					return texto;
				if (porNome == null && recurso.EndsWith("." + tipo.Name + ".xaml", StringComparison.OrdinalIgnoreCase))
					porNome = texto;
			}
			return porNome ?? throw new XamlParseException("Não há XAML embutido para " + tipo.FullName);
		}

		internal void CarregaRaiz(XElement no)
		{
			Preenche(raiz, no);
			if (raiz is Element e)
				e.NomesXaml = nomes;
		}

		// Um item de DataTemplate: árvore nova, com seu próprio escopo de nomes.
		object CriaModelo(XElement no)
		{
			object o = Cria(no);
			if (o is Element e)
				e.NomesXaml = nomes;
			return o;
		}

		object Cria(XElement no)
		{
			if (no.Name.NamespaceName == NsX)
			{
				if (no.Name.LocalName == "String")
					return no.Value;
				throw new XamlParseException("x:" + no.Name.LocalName + " não suportado");
			}
			Type tipo = Tipo(no.Name);
			if (tipo == typeof(DataTemplate))
			{
				XElement corpo = no.Elements().Single();
				return new DataTemplate(() => new CarregadorXaml(raiz).CriaModelo(corpo));
			}
			object o = Activator.CreateInstance(tipo, true);
			Preenche(o, no);
			return o;
		}

		void Preenche(object alvo, XElement no)
		{
			foreach (XAttribute a in no.Attributes())
				Atributo(alvo, a);
			foreach (XNode filho in no.Nodes())
			{
				if (filho is XElement e)
				{
					if (e.Name.LocalName.Contains('.'))
						ElementoPropriedade(alvo, e);
					else
						AdicionaConteudo(alvo, Cria(e), e);
				}
				else if (filho is XText t && t.Value.Trim() != "")
					AdicionaConteudo(alvo, t.Value.Trim(), null);
			}
		}

		void Atributo(object alvo, XAttribute a)
		{
			if (a.IsNamespaceDeclaration)
				return;
			string nome = a.Name.LocalName;
			if (a.Name.NamespaceName == NsX)
			{
				if (nome == "Name")
				{
					nomes[a.Value] = alvo;
					if (alvo is Element el && el.StyleId == null)
						el.StyleId = a.Value;
				}
				return;
			}
			if (nome.Contains('.'))
			{
				// Propriedade anexada: Grid.Row, NavigationPage.HasNavigationBar...
				XNamespace ns = a.Name.Namespace == XNamespace.None ? a.Parent.GetDefaultNamespace() : a.Name.Namespace;
				Type dono = Tipo(ns + nome.Substring(0, nome.IndexOf('.')));
				string prop = nome.Substring(nome.IndexOf('.') + 1);
				BindableProperty bp = BindableProperty.Procura(dono, prop) ?? throw new XamlParseException(nome + " não existe");
				object v = Valor(a.Value, out Binding b);
				if (b != null)
					((BindableObject)alvo).SetBinding(bp, b);
				else
					((BindableObject)alvo).SetValue(bp, Conversor.Converte(v, bp.ReturnType));
				return;
			}
			if (a.Name.Namespace != XNamespace.None)
				return; // mc:Ignorable, d:... (só para o designer)

			Type tipo = alvo.GetType();
			EventInfo evento = Membro(tipo, t => t.GetEvent(nome, Instancia));
			if (evento != null)
			{
				MethodInfo metodo = Membro(raiz.GetType(), t => t.GetMethod(a.Value, Instancia))
					?? throw new XamlParseException("Método " + a.Value + " não existe em " + raiz.GetType().FullName);
				evento.GetAddMethod(true).Invoke(alvo, new object[] { Delegate.CreateDelegate(evento.EventHandlerType, raiz, metodo) });
				return;
			}

			object valor = Valor(a.Value, out Binding vinculo);
			if (vinculo != null)
			{
				BindableProperty bp = BindableProperty.Procura(tipo, nome) ?? throw new XamlParseException(nome + " de " + tipo.Name + " não aceita {Binding}");
				((BindableObject)alvo).SetBinding(bp, vinculo);
				return;
			}
			PropertyInfo p = Propriedade(tipo, nome);
			if (p != null && p.GetSetMethod(true) != null)
				p.SetValue(alvo, Conversor.Converte(valor, p.PropertyType));
			else
			{
				BindableProperty bp = BindableProperty.Procura(tipo, nome) ?? throw new XamlParseException("Propriedade " + nome + " não existe em " + tipo.FullName);
				((BindableObject)alvo).SetValue(bp, valor);
			}
		}

		// Valor de atributo: texto ou extensão de marcação {Binding X} / {Binding Path=X} / {StaticResource K}.
		object Valor(string texto, out Binding vinculo)
		{
			vinculo = null;
			if (!texto.StartsWith("{") || !texto.EndsWith("}"))
				return texto;
			string corpo = texto.Substring(1, texto.Length - 2).Trim();
			int esp = corpo.IndexOf(' ');
			string ext = esp < 0 ? corpo : corpo.Substring(0, esp);
			string args = esp < 0 ? "" : corpo.Substring(esp + 1).Trim();
			switch (ext)
			{
				case "Binding":
					vinculo = new Binding();
					// Only Path is read from the binding. Mode, Converter, StringFormat, Source
					// and any other arguments are dropped without an error, whereas Xamarin.Forms
					// applies them.
					foreach (string parte in args.Split(',').Select(x => x.Trim()).Where(x => x != ""))
					{
						int ig = parte.IndexOf('=');
						if (ig < 0)
							vinculo.Path = parte;
						else if (parte.Substring(0, ig).Trim() == "Path")
							vinculo.Path = parte.Substring(ig + 1).Trim();
					}
					return null;
				case "StaticResource":
					return Recurso(args);
			}
			throw new XamlParseException("Extensão de marcação não suportada: " + texto);
		}

		object Recurso(string chave)
		{
			object v;
			// Only two places are searched for a key: the Resources of an Application root and
			// those of Application.Current. Xamarin.Forms also looks in the Resources of the
			// element being loaded and of its parents, so a key defined at page level is not found
			// here.
			ResourceDictionary[] dicionarios = { (raiz as Application)?.Resources, Application.Current?.Resources };
			foreach (ResourceDictionary d in dicionarios)
				if (d != null && d.TryGetValue(chave, out v))
					return v;
			throw new XamlParseException("StaticResource não encontrado: " + chave);
		}

		void ElementoPropriedade(object alvo, XElement e)
		{
			string nome = e.Name.LocalName.Substring(e.Name.LocalName.IndexOf('.') + 1);
			PropertyInfo p = Propriedade(alvo.GetType(), nome) ?? throw new XamlParseException("Propriedade " + e.Name.LocalName + " não existe em " + alvo.GetType().FullName);
			object atual = p.GetValue(alvo);
			List<XElement> filhos = e.Elements().ToList();
			if (atual is ResourceDictionary rd && !(filhos.Count == 1 && Tipo(filhos[0].Name) == typeof(ResourceDictionary)))
			{
				foreach (XElement f in filhos)
					AdicionaConteudo(rd, Cria(f), f);
				return;
			}
			List<object> valores = filhos.Select(Cria).ToList();
			if (valores.Count == 1 && p.PropertyType.IsInstanceOfType(valores[0]) && p.GetSetMethod(true) != null)
				p.SetValue(alvo, valores[0]);
			else if (atual is IList lista)
				foreach (object v in valores)
					lista.Add(v);
			else
				throw new XamlParseException("Não sei atribuir " + e.Name.LocalName);
		}

		void AdicionaConteudo(object alvo, object valor, XElement no)
		{
			if (alvo is ResourceDictionary rd)
			{
				rd[(string)no?.Attribute(XName.Get("Key", NsX)) ?? throw new XamlParseException("Recurso sem x:Key")] = valor;
				return;
			}
			ContentPropertyAttribute cp = alvo.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)
				?? throw new XamlParseException(alvo.GetType().FullName + " não aceita conteúdo");
			PropertyInfo p = Propriedade(alvo.GetType(), cp.Name);
			if (p.GetValue(alvo) is IList lista && !p.PropertyType.IsInstanceOfType(valor))
				lista.Add(valor);
			else
				p.SetValue(alvo, Conversor.Converte(valor, p.PropertyType));
		}

		// Primeiro membro declarado subindo pela herança (uma propriedade "new" esconde a da base).
		static T Membro<T>(Type tipo, Func<Type, T> acha) where T : class
		{
			for (Type t = tipo; t != null; t = t.BaseType)
			{
				T m = acha(t);
				if (m != null)
					return m;
			}
			return null;
		}

		static PropertyInfo Propriedade(Type tipo, string nome)
		{
			return Membro(tipo, t => t.GetProperty(nome, Instancia));
		}

		// Namespace padrão = Xamarin.Forms; clr-namespace:Ns[;assembly=...] = Ns em qualquer assembly carregado ou referenciado.
		Type Tipo(XName nome)
		{
			return tipos.GetOrAdd(nome, n =>
			{
				string ns = n.NamespaceName;
				if (ns == NsForms)
					return typeof(Element).Assembly.GetType("Xamarin.Forms." + n.LocalName) ?? throw new XamlParseException("Tipo desconhecido: " + n.LocalName);
				if (!ns.StartsWith("clr-namespace:"))
					throw new XamlParseException("Namespace XAML desconhecido: " + ns);
				string completo = ns.Substring("clr-namespace:".Length).Split(';')[0].Trim() + "." + n.LocalName;
				IEnumerable<Assembly> asms = AppDomain.CurrentDomain.GetAssemblies()
					.Concat(raiz.GetType().Assembly.GetReferencedAssemblies().Select(r => { try { return Assembly.Load(r); } catch { return null; } }).Where(x => x != null));
				foreach (Assembly asm in asms)
				{
					Type t = asm.GetType(completo);
					if (t != null)
						return t;
				}
				throw new XamlParseException("Tipo desconhecido: " + completo);
			});
		}
	}

	// Conversão de valores do XAML e dos {Binding} para o tipo da propriedade.
	static class Conversor
	{
		internal static object Converte(object v, Type destino)
		{
			if (destino == typeof(object))
				return v;
			Type subjacente = Nullable.GetUnderlyingType(destino);
			if (v == null)
				return destino.IsValueType && subjacente == null ? Activator.CreateInstance(destino) : null;
			if (destino.IsInstanceOfType(v))
				return v;
			if (subjacente != null)
				return Converte(v, subjacente);
			if (v is string s)
			{
				if (destino == typeof(Color)) return Color.Parse(s);
				if (destino == typeof(Thickness)) return Thickness.Parse(s);
				if (destino == typeof(GridLength)) return GridLength.Parse(s);
				if (destino == typeof(ImageSource)) return ImageSource.FromFile(s);
				if (destino.IsEnum) return Enum.Parse(destino, s, true);
				if (typeof(IConvertible).IsAssignableFrom(destino)) return Convert.ChangeType(s, destino, CultureInfo.InvariantCulture);
				// Membro estático de mesmo nome: LayoutOptions.Center, FillAndExpand...
				object estatico = destino.GetProperty(s, BindingFlags.Public | BindingFlags.Static)?.GetValue(null)
					?? destino.GetField(s, BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
				if (destino.IsInstanceOfType(estatico))
					return estatico;
			}
			if (destino == typeof(string))
				return v.ToString();
			if (destino.IsEnum)
				return Enum.ToObject(destino, v);
			if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(destino))
				return Convert.ChangeType(v, destino, CultureInfo.InvariantCulture);
			throw new InvalidCastException("Não converte " + v.GetType().Name + " '" + v + "' em " + destino.Name);
		}
	}
}

// Stand-in do Xamarin.Forms: propriedades vinculáveis (BindableProperty/BindableObject), Binding e a árvore de Element.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
	public sealed class BindableProperty
	{
		public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

		public string PropertyName { get; private set; }
		public Type ReturnType { get; private set; }
		public Type DeclaringType { get; private set; }
		public object DefaultValue { get; private set; }
		internal BindingPropertyChangedDelegate Alterada;

		public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
			BindingPropertyChangedDelegate propertyChanged = null)
		{
			if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
				defaultValue = Activator.CreateInstance(returnType);
			return new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue, Alterada = propertyChanged };
		}

		// Acha a propriedade vinculável "<nome>Property" do tipo (ou de suas bases).
		internal static BindableProperty Procura(Type tipo, string nome)
		{
			for (Type t = tipo; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(nome + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
				if (f != null && f.FieldType == typeof(BindableProperty))
					return (BindableProperty)f.GetValue(null);
			}
			return null;
		}
	}

	public abstract class BindingBase { }

	public class Binding : BindingBase
	{
		public string Path { get; set; }
		public Binding() { }
		public Binding(string path) { Path = path; }

		// Valor do caminho (propriedades separadas por ponto; "." é o próprio contexto).
		internal static bool Resolve(object origem, string caminho, out object valor)
		{
			valor = origem;
			if (string.IsNullOrEmpty(caminho) || caminho == ".")
				return true;
			// Each dotted segment is looked up only as a public instance property, so an indexer
			// path such as Items[0], which Xamarin.Forms bindings accept, finds no property and
			// makes this return false.
			foreach (string parte in caminho.Split('.'))
			{
				if (valor == null)
					return false;
				PropertyInfo p = valor.GetType().GetProperty(parte, BindingFlags.Public | BindingFlags.Instance);
				if (p == null)
					return false;
				valor = p.GetValue(valor);
			}
			return true;
		}
	}

	public abstract class BindableObject : INotifyPropertyChanged
	{
		readonly Dictionary<BindableProperty, object> valores = new Dictionary<BindableProperty, object>();
		readonly Dictionary<BindableProperty, Binding> vinculos = new Dictionary<BindableProperty, Binding>();
		object contexto;
		bool contextoProprio;
		INotifyPropertyChanged origemObservada;

		public event PropertyChangedEventHandler PropertyChanged;

		public object BindingContext
		{
			get { return contexto; }
			set { contextoProprio = true; TrocaContexto(value); }
		}

		// Contexto herdado do pai (só se o elemento não tiver um próprio).
		internal void HerdaContexto(object valor)
		{
			if (!contextoProprio)
				TrocaContexto(valor);
		}

		void TrocaContexto(object valor)
		{
			if (ReferenceEquals(contexto, valor))
				return;
			contexto = valor;
			AplicaVinculos();
			OnBindingContextChanged();
			OnPropertyChanged("BindingContext");
		}

		protected virtual void OnBindingContextChanged() { }

		public object GetValue(BindableProperty property)
		{
			object v;
			return valores.TryGetValue(property, out v) ? v : property.DefaultValue;
		}

		public void SetValue(BindableProperty property, object value)
		{
			value = Conversor.Converte(value, property.ReturnType);
			object antigo = GetValue(property);
			valores[property] = value;
			if (Equals(antigo, value))
				return;
			property.Alterada?.Invoke(this, antigo, value);
			OnPropertyChanged(property.PropertyName);
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public void SetBinding(BindableProperty targetProperty, BindingBase binding)
		{
			// Any BindingBase that is not a Binding throws InvalidCastException at this cast, and
			// these bindings have no Mode: values only flow from the context into the property,
			// never back to the source as a two-way Xamarin.Forms binding would.
			vinculos[targetProperty] = (Binding)binding;
			AplicaVinculos();
		}

		void AplicaVinculos()
		{
			if (origemObservada != null)
				origemObservada.PropertyChanged -= OrigemAlterada;
			origemObservada = null;
			if (vinculos.Count == 0)
				return;
			origemObservada = contexto as INotifyPropertyChanged;
			if (origemObservada != null)
				origemObservada.PropertyChanged += OrigemAlterada;
			foreach (KeyValuePair<BindableProperty, Binding> v in new List<KeyValuePair<BindableProperty, Binding>>(vinculos))
				AplicaVinculo(v.Key, v.Value);
		}

		void AplicaVinculo(BindableProperty p, Binding b)
		{
			object valor;
			SetValue(p, Binding.Resolve(contexto, b.Path, out valor) ? valor : p.DefaultValue);
		}

		void OrigemAlterada(object sender, PropertyChangedEventArgs e)
		{
			foreach (KeyValuePair<BindableProperty, Binding> v in new List<KeyValuePair<BindableProperty, Binding>>(vinculos))
			{
				string caminho = v.Value.Path ?? "";
				if (string.IsNullOrEmpty(e.PropertyName) || caminho == e.PropertyName || caminho.StartsWith(e.PropertyName + "."))
					AplicaVinculo(v.Key, v.Value);
			}
		}
	}

	public abstract class Element : BindableObject
	{
		Element pai;
		internal Dictionary<string, object> NomesXaml;
		internal readonly List<Element> FilhosLogicos = new List<Element>();

		public string StyleId { get; set; }

		public Element Parent
		{
			get { return pai; }
			set
			{
				if (pai == value)
					return;
				pai?.FilhosLogicos.Remove(this);
				pai = value;
				pai?.FilhosLogicos.Add(this);
				HerdaContexto(pai?.BindingContext);
				OnParentSet();
			}
		}

		protected virtual void OnParentSet() { }

		protected override void OnBindingContextChanged()
		{
			foreach (Element f in FilhosLogicos.ToArray())
				f.HerdaContexto(BindingContext);
			base.OnBindingContextChanged();
		}

		// Nome registrado por x:Name no escopo de nomes do XAML deste elemento ou de um ancestral.
		public object FindByName(string name)
		{
			object o;
			for (Element e = this; e != null; e = e.pai)
				if (e.NomesXaml != null && e.NomesXaml.TryGetValue(name, out o))
					return o;
			return null;
		}

		public T FindByName<T>(string name)
		{
			return (T)FindByName(name);
		}
	}

	// Coleção de filhos que mantém o Parent de cada um.
	public class ListaFilhos<T> : Collection<T>
	{
		readonly Element dono;
		internal ListaFilhos(Element dono) { this.dono = dono; }

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			if (item is Element e) e.Parent = dono;
		}

		protected override void SetItem(int index, T item)
		{
			if (this[index] is Element v) v.Parent = null;
			base.SetItem(index, item);
			if (item is Element e) e.Parent = dono;
		}

		protected override void RemoveItem(int index)
		{
			if (this[index] is Element e) e.Parent = null;
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			foreach (T item in this)
				if (item is Element e) e.Parent = null;
			base.ClearItems();
		}
	}
}

// Stand-in do Xamarin.Forms: ListView, células e DataTemplate (o modelo vira uma célula por item).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public class DataTemplate
	{
		readonly Func<object> fabrica;
		public DataTemplate(Func<object> loadTemplate) { fabrica = loadTemplate; }
		public object CreateContent() { return fabrica(); }
	}

	public abstract class Cell : Element { }

	[ContentProperty("View")]
	public class ViewCell : Cell
	{
		View vista;
		public View View
		{
			get { return vista; }
			set { if (vista != null) vista.Parent = null; vista = value; if (value != null) value.Parent = this; }
		}
	}

	public class TextCell : Cell
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(TextCell));
		public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
	}

	public class SelectedItemChangedEventArgs : EventArgs
	{
		public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
		public object SelectedItem { get; }
		public int SelectedItemIndex { get; }
	}

	public class ListView : View
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ListView),
			propertyChanged: (b, antigo, novo) => ((ListView)b).TrocaFonte((IEnumerable)antigo, (IEnumerable)novo));
		public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create("IsRefreshing", typeof(bool), typeof(ListView));

		readonly List<Cell> celulas = new List<Cell>();
		DataTemplate modelo;
		object selecionado;

		public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
		public DataTemplate ItemTemplate { get { return modelo; } set { modelo = value; Realiza(); } }
		public bool IsRefreshing { get { return (bool)GetValue(IsRefreshingProperty); } set { SetValue(IsRefreshingProperty, value); } }
		public bool IsPullToRefreshEnabled { get; set; }
		public ICommand RefreshCommand { get; set; }
		public bool HasUnevenRows { get; set; }
		public SeparatorVisibility SeparatorVisibility { get; set; }
		public ListViewSelectionMode SelectionMode { get; set; } = ListViewSelectionMode.Single;

		// As células realizadas, na ordem dos itens.
		public IReadOnlyList<Cell> TemplatedItems { get { return celulas; } }

		public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
		public event EventHandler Refreshing;

		public object SelectedItem
		{
			get { return selecionado; }
			set
			{
				if (Equals(selecionado, value))
					return;
				selecionado = value;
				int indice = -1, i = 0;
				if (ItemsSource != null)
					foreach (object o in ItemsSource)
					{
						if (Equals(o, value)) { indice = i; break; }
						i++;
					}
				ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value, indice));
			}
		}

		// Puxar para atualizar.
		public void BeginRefresh()
		{
			IsRefreshing = true;
			Refreshing?.Invoke(this, EventArgs.Empty);
			if (RefreshCommand != null && RefreshCommand.CanExecute(null))
				RefreshCommand.Execute(null);
		}

		// Sem tela não há o que rolar.
		public void ScrollTo(object item, ScrollToPosition position, bool animated) { }

		void TrocaFonte(IEnumerable antiga, IEnumerable nova)
		{
			if (antiga is INotifyCollectionChanged a) a.CollectionChanged -= FonteAlterada;
			if (nova is INotifyCollectionChanged n) n.CollectionChanged += FonteAlterada;
			selecionado = null;
			Realiza();
		}

		/// <summary>
		/// In this stub any collection change discards every cell and builds new ones, whereas
		/// Xamarin.Forms updates only the affected items.
		/// </summary>
		void FonteAlterada(object sender, NotifyCollectionChangedEventArgs e) { Realiza(); }

		void Realiza()
		{
			foreach (Cell c in celulas)
				c.Parent = null;
			celulas.Clear();
			if (ItemsSource == null)
				return;
			foreach (object item in ItemsSource)
			{
				Cell c = modelo != null ? (Cell)modelo.CreateContent() : new TextCell { Text = item?.ToString() };
				c.BindingContext = item;
				c.Parent = this;
				celulas.Add(c);
			}
		}
	}
}

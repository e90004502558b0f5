// Stand-in do Xamarin.Forms: elementos visuais (VisualElement, View, layouts e controles) sem tela.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public class ResourceDictionary : Dictionary<string, object> { }

	public class VisualElement : Element
	{
		static BindableProperty P(string nome, Type tipo, object padrao = null) { return BindableProperty.Create(nome, tipo, typeof(VisualElement), padrao); }

		public static readonly BindableProperty IsVisibleProperty = P("IsVisible", typeof(bool), true);
		public static readonly BindableProperty IsEnabledProperty = P("IsEnabled", typeof(bool), true);
		public static readonly BindableProperty OpacityProperty = P("Opacity", typeof(double), 1.0);
		public static readonly BindableProperty BackgroundColorProperty = P("BackgroundColor", typeof(Color), Color.Default);
		public static readonly BindableProperty HeightRequestProperty = P("HeightRequest", typeof(double), -1.0);
		public static readonly BindableProperty WidthRequestProperty = P("WidthRequest", typeof(double), -1.0);
		public static readonly BindableProperty IsFocusedProperty = P("IsFocused", typeof(bool));

		public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
		public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
		public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
		public Color BackgroundColor { get { return (Color)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
		public double HeightRequest { get { return (double)GetValue(HeightRequestProperty); } set { SetValue(HeightRequestProperty, value); } }
		public double WidthRequest { get { return (double)GetValue(WidthRequestProperty); } set { SetValue(WidthRequestProperty, value); } }
		public bool IsFocused { get { return (bool)GetValue(IsFocusedProperty); } }

		// Largura depois do layout: -1 até a página ser mostrada na tela do aparelho (360 de largura).
		public double Width { get; internal set; } = -1;

		/// <summary>
		/// Focus always sets IsFocused and returns true, without asking any platform and without
		/// raising a Focused event. In Xamarin.Forms, the platform decides whether the view takes
		/// focus.
		/// </summary>
		public bool Focus() { SetValue(IsFocusedProperty, true); return true; }
		public void Unfocus() { SetValue(IsFocusedProperty, false); }

		// Sem animação: a opacidade vai direto ao valor final.
		public Task<bool> FadeTo(double opacity, uint length = 250)
		{
			Opacity = opacity;
			// The result is always true. In Xamarin.Forms, this bool reports that the animation
			// was cancelled, so code that tests it sees every fade here as cancelled.
			return Task.FromResult(true);
		}
	}

	public class View : VisualElement
	{
		public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View));
		public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
		public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

		public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
		public LayoutOptions HorizontalOptions { get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); } set { SetValue(HorizontalOptionsProperty, value); } }
		public LayoutOptions VerticalOptions { get { return (LayoutOptions)GetValue(VerticalOptionsProperty); } set { SetValue(VerticalOptionsProperty, value); } }

		public IList<IGestureRecognizer> GestureRecognizers { get; }

		public View() { GestureRecognizers = new ListaFilhos<IGestureRecognizer>(this); }
	}

	public interface IGestureRecognizer { }

	public class GestureRecognizer : Element, IGestureRecognizer { }

	public sealed class TapGestureRecognizer : GestureRecognizer
	{
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer));

		public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
		public object CommandParameter { get; set; }
		public int NumberOfTapsRequired { get; set; } = 1;

		public event EventHandler Tapped;

		// Toque no elemento que tem este reconhecedor.
		public void SendTapped(View sender)
		{
			ICommand cmd = Command;
			if (cmd != null && cmd.CanExecute(CommandParameter))
				cmd.Execute(CommandParameter);
			// Handlers get EventArgs.Empty here, whereas Xamarin.Forms passes TappedEventArgs
			// carrying CommandParameter.
			Tapped?.Invoke(sender, EventArgs.Empty);
		}
	}

	[ContentProperty("Children")]
	public abstract class Layout : View
	{
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Layout));
		public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
	}

	public abstract class Layout<T> : Layout where T : View
	{
		public IList<T> Children { get; }
		protected Layout() { Children = new ListaFilhos<T>(this); }
	}

	public class StackLayout : Layout<View>
	{
		/// <summary>
		/// Orientation and Spacing are plain properties here, while Xamarin.Forms backs them with
		/// bindable properties. As a result, the XAML loader in this stub rejects {Binding} on
		/// them.
		/// </summary>
		public StackOrientation Orientation { get; set; }
		public double Spacing { get; set; } = 6;
	}

	public sealed class RowDefinition { public GridLength Height { get; set; } = GridLength.Star; }
	public sealed class ColumnDefinition { public GridLength Width { get; set; } = GridLength.Star; }

	public class Grid : Layout<View>
	{
		public static readonly BindableProperty RowProperty = BindableProperty.Create("Row", typeof(int), typeof(Grid));
		public static readonly BindableProperty ColumnProperty = BindableProperty.Create("Column", typeof(int), typeof(Grid));
		public static readonly BindableProperty RowSpanProperty = BindableProperty.Create("RowSpan", typeof(int), typeof(Grid), 1);
		public static readonly BindableProperty ColumnSpanProperty = BindableProperty.Create("ColumnSpan", typeof(int), typeof(Grid), 1);

		public List<RowDefinition> RowDefinitions { get; set; } = new List<RowDefinition>();
		public List<ColumnDefinition> ColumnDefinitions { get; set; } = new List<ColumnDefinition>();
		public double RowSpacing { get; set; } = 6;
		public double ColumnSpacing { get; set; } = 6;
	}

	[ContentProperty("Content")]
	public class ContentView : Layout
	{
		View conteudo;
		public View Content
		{
			get { return conteudo; }
			set
			{
				if (conteudo != null) conteudo.Parent = null;
				conteudo = value;
				if (value != null) value.Parent = this;
				OnPropertyChanged("Content");
			}
		}
	}

	public class Frame : ContentView
	{
		public bool HasShadow { get; set; } = true;
	}

	public class Label : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Label));
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Label), Color.Default);

		public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
		public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
		public string FontFamily { get; set; }
		public double FontSize { get; set; } = 14;
		public int MaxLines { get; set; } = -1;
		public LineBreakMode LineBreakMode { get; set; } = LineBreakMode.WordWrap;
	}

	public class Entry : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Entry));
		public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
		public string Placeholder { get; set; }
		public bool IsPassword { get; set; }
	}

	public class Button : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Button));
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Button));

		public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
		public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
		public object CommandParameter { get; set; }

		public event EventHandler Clicked;

		public void SendClicked()
		{
			if (!IsEnabled)
				return;
			ICommand cmd = Command;
			if (cmd != null && cmd.CanExecute(CommandParameter))
				cmd.Execute(CommandParameter);
			Clicked?.Invoke(this, EventArgs.Empty);
		}
	}

	public class Image : View
	{
		public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(Image));
		public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
	}

	public class ActivityIndicator : View
	{
		public static readonly BindableProperty IsRunningProperty = BindableProperty.Create("IsRunning", typeof(bool), typeof(ActivityIndicator));
		public bool IsRunning { get { return (bool)GetValue(IsRunningProperty); } set { SetValue(IsRunningProperty, value); } }
		public Color Color { get; set; } = Color.Default;
	}

	public class Switch : View
	{
		public static readonly BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", typeof(bool), typeof(Switch));
		public bool IsToggled { get { return (bool)GetValue(IsToggledProperty); } set { SetValue(IsToggledProperty, value); } }
	}

	public class DatePicker : View
	{
		public static readonly BindableProperty DateProperty = BindableProperty.Create("Date", typeof(DateTime), typeof(DatePicker), DateTime.Today);
		public static readonly BindableProperty FormatProperty = BindableProperty.Create("Format", typeof(string), typeof(DatePicker), "d");

		/// <summary>
		/// The setter drops the time of day. Unlike Xamarin.Forms, it does not clamp to MinimumDate
		/// and MaximumDate. A direct SetValue on DateProperty keeps the time, since no coercion
		/// runs.
		/// </summary>
		public DateTime Date { get { return (DateTime)GetValue(DateProperty); } set { SetValue(DateProperty, value.Date); } }
		public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
	}
}

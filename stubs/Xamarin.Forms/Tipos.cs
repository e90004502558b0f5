// Stand-in do Xamarin.Forms: tipos de valor (Color, Thickness, LayoutOptions, GridLength, ImageSource), enums, Command e atributos.
using System;
using System.Globalization;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public struct Color
	{
		public double R { get; }
		public double G { get; }
		public double B { get; }
		public double A { get; }

		public Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; }

		public static Color Default { get { return new Color(-1, -1, -1, -1); } }

		static Color FromRgba(int r, int g, int b, int a) { return new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0); }

		// "#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB".
		public static Color FromHex(string hex)
		{
			// An empty string reaches uint.Parse below and throws FormatException, where
			// Xamarin.Forms FromHex returns Color.Default for input that short; for example "#F80"
			// becomes "FF8800", then "FFFF8800", an opaque color.
			string h = hex.Trim().TrimStart('#');
			if (h.Length <= 4)
			{
				string d = "";
				foreach (char c in h) d += new string(c, 2);
				h = d;
			}
			if (h.Length == 6)
				h = "FF" + h;
			uint v = uint.Parse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, (int)(v >> 24));
		}

		// Nome de cor (Black, DarkGray...) ou hexadecimal, como o XAML escreve.
		internal static Color Parse(string s)
		{
			s = s.Trim();
			if (s.StartsWith("#"))
				return FromHex(s);
			if (s == "Default")
				return Default;
			System.Drawing.Color c = System.Drawing.Color.FromName(s);
			if (!c.IsKnownColor)
				throw new FormatException("Cor desconhecida: " + s);
			return FromRgba(c.R, c.G, c.B, c.A);
		}

		/// <summary>
		/// The text uses the current culture and lists only A, R, G and B, while Xamarin.Forms
		/// formats with the invariant culture and also adds hue, saturation and luminosity.
		/// </summary>
		public override string ToString() { return "[Color A=" + A + ", R=" + R + ", G=" + G + ", B=" + B + "]"; }
		public override bool Equals(object obj) { return obj is Color c && c.R == R && c.G == G && c.B == B && c.A == A; }
		public override int GetHashCode() { return HashCode.Combine(R, G, B, A); }
		public static bool operator ==(Color a, Color b) { return a.Equals(b); }
		public static bool operator !=(Color a, Color b) { return !a.Equals(b); }
	}

	public struct Thickness
	{
		public double Left { get; set; }
		public double Top { get; set; }
		public double Right { get; set; }
		public double Bottom { get; set; }

		public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
		public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
		public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

		internal static Thickness Parse(string s)
		{
			string[] p = s.Split(',');
			double[] v = Array.ConvertAll(p, x => double.Parse(x.Trim(), CultureInfo.InvariantCulture));
			switch (v.Length)
			{
				case 1: return new Thickness(v[0]);
				case 2: return new Thickness(v[0], v[1]);
				case 4: return new Thickness(v[0], v[1], v[2], v[3]);
			}
			throw new FormatException("Thickness inválida: " + s);
		}
	}

	public enum LayoutAlignment { Start, Center, End, Fill }

	public struct LayoutOptions
	{
		public LayoutAlignment Alignment { get; set; }
		public bool Expands { get; set; }
		public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }

		public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
		public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
		public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
		public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
		public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
		public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
	}

	public enum GridUnitType { Absolute, Star, Auto }

	public struct GridLength
	{
		public double Value { get; }
		public GridUnitType GridUnitType { get; }
		public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
		public GridLength(double value) : this(value, GridUnitType.Absolute) { }

		public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
		public static GridLength Star { get { return new GridLength(1, GridUnitType.Star); } }

		internal static GridLength Parse(string s)
		{
			s = s.Trim();
			if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase))
				return Auto;
			if (s.EndsWith("*"))
				return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
			return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
		}
	}

	public class ImageSource
	{
		public static ImageSource FromFile(string file) { return new FileImageSource { File = file }; }
	}

	public class FileImageSource : ImageSource
	{
		public string File { get; set; }
		public override string ToString() { return File; }
	}

	public enum StackOrientation { Vertical, Horizontal }
	public enum ScrollToPosition { MakeVisible, Start, Center, End }
	public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
	public enum SeparatorVisibility { Default, None }
	public enum ListViewSelectionMode { None, Single }
	public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class XamlCompilationAttribute : Attribute
	{
		public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
		public XamlCompilationOptions XamlCompilationOptions { get; set; }
	}

	// Nome da propriedade que recebe os filhos de um elemento no XAML.
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ContentPropertyAttribute : Attribute
	{
		public string Name { get; }
		public ContentPropertyAttribute(string name) { Name = name; }
	}

	public static class DesignMode
	{
		public static bool IsDesignModeEnabled { get { return false; } }
	}

	public class Effect { }

	public class RoutingEffect : Effect
	{
		public string EffectId { get; }
		protected RoutingEffect(string effectId) { EffectId = effectId; }
	}

	public class Command : ICommand
	{
		readonly Action<object> acao;

		/// <summary>
		/// Handlers for CanExecuteChanged are dropped and CanExecute always gives true, whereas the
		/// Xamarin.Forms Command also accepts a canExecute function and raises this event from
		/// ChangeCanExecute.
		/// </summary>
		public event EventHandler CanExecuteChanged { add { } remove { } }

		public Command(Action<object> execute) { acao = execute; }
		public Command(Action execute) : this(o => execute()) { }

		public bool CanExecute(object parameter) { return true; }
		public void Execute(object parameter) { acao(parameter); }
	}

	public sealed class Command<T> : Command
	{
		public Command(Action<T> execute) : base(o => execute((T)o)) { }
	}
}

// Stand-in do Plugin.InputKit: CheckBox e RadioButtonGroupView como Aplicacao (CarregaConfiguracoes/GravaConfiguracoes) os usa.
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
	public class CheckBox : View
	{
		public enum CheckType { Box, Circle }

		public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool), typeof(CheckBox));
		public bool IsChecked { get { return (bool)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
		public string Text { get; set; }
		public object CommandParameter { get; set; }
		public CheckType Type { get; set; }
		public string FontFamily { get; set; }
		public double TextFontSize { get; set; }
	}

	/// <summary>
	/// SelectedIndex is only stored here, while InputKit ties it to the checked child button.
	/// </summary>
	public class RadioButtonGroupView : StackLayout
	{
		public int SelectedIndex { get; set; } = -1;
	}
}

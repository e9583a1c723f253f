/*
 * Exposes a single Text dependency property, null until set, for the control's markup to bind.
 */
namespace CyviVex.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for BulletedText.xaml
	/// </summary>
	public partial class BulletedText : UserControl
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
			"Text",
			typeof(string),
			typeof(BulletedText));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public BulletedText()
		{
			InitializeComponent();
		}
	}
}

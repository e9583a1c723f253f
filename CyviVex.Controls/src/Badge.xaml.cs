/*
 * Exposes a count, a fill brush and a flag to hide the text as dependency properties for the
 * markup to bind; the class holds no logic beyond loading its component.
 */
namespace CyviVex.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// Interaction logic for Badge.xaml
	/// </summary>
	public partial class Badge : UserControl
	{
		/// <summary>
		/// With no default metadata, Count starts at 0 and Fill at null until set.
		/// </summary>
		public static readonly DependencyProperty CountProperty =
			DependencyProperty.Register(
				"Count",
				typeof(int),
				typeof(Badge));

		public static readonly DependencyProperty FillProperty =
			DependencyProperty.Register(
				"Fill",
				typeof(Brush),
				typeof(Badge));

		public static readonly DependencyProperty HideTextProperty =
			DependencyProperty.Register(
				"HideText",
				typeof(bool),
				typeof(Badge),
				new UIPropertyMetadata(false));

		public int Count
		{
			get { return (int)GetValue(CountProperty); }
			set { SetValue(CountProperty, value); }
		}

		public Brush Fill
		{
			get { return (Brush)GetValue(FillProperty); }
			set { SetValue(FillProperty, value); }
		}

		public bool HideText
		{
			get { return (bool)GetValue(HideTextProperty); }
			set { SetValue(HideTextProperty, value); }
		}

		public Badge()
		{
			InitializeComponent();
		}
	}
}

/*
 * Wraps the named Popup and ToggleButton elements: ButtonContent, ButtonStyle, DropDownContent and
 * MarkerArrow are dependency properties for the markup to bind, while OpenPopup and ClosePopup let
 * code set the popup's IsOpen directly.
 */
namespace CyviVex.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;

	/// <summary>
	/// Interaction logic for DropDownButton.xaml. Children written inside it in markup go in the
	/// popup.
	/// </summary>
	[System.Windows.Markup.ContentProperty("DropDownContent")]
	public partial class DropDownButton : UserControl
	{
		public static readonly DependencyProperty ButtonContentProperty =
			DependencyProperty.Register(
				"ButtonContent",
				typeof(object),
				typeof(DropDownButton),
				new UIPropertyMetadata());
		
		public static readonly DependencyProperty ButtonStyleProperty =
			DependencyProperty.Register(
				"ButtonStyle",
				typeof(Style),
				typeof(DropDownButton),
				new UIPropertyMetadata());

		// Using a DependencyProperty as the backing store for DropDownContent.
		public static readonly DependencyProperty DropDownContentProperty =
			DependencyProperty.Register(
				"DropDownContent",
				typeof(object),
				typeof(DropDownButton),
				new UIPropertyMetadata());

		// Using a DependencyProperty as the backing store for MarkerArrow.
		public static readonly DependencyProperty MarkerArrowProperty =
			DependencyProperty.Register("MarkerArrow", typeof(bool), typeof(DropDownButton), new UIPropertyMetadata(true));

		/// <summary>
		/// Typed as object, so any content or element can go in the button; DropDownContent works
		/// the same way for the popup.
		/// </summary>
		public object ButtonContent
		{
			get { return GetValue(ButtonContentProperty); }
			set { SetValue(ButtonContentProperty, value); }
		}

		public Style ButtonStyle
		{
			get { return (Style)GetValue(ButtonStyleProperty); }
			set { SetValue(ButtonStyleProperty, value); }
		}

		public object DropDownContent
		{
			get { return GetValue(DropDownContentProperty); }
			set { SetValue(DropDownContentProperty, value); }
		}

		/// <summary>
		/// Defaults to true through its metadata, while the other three properties here start null.
		/// </summary>
		public bool MarkerArrow
		{
			get { return (bool)GetValue(MarkerArrowProperty); }
			set { SetValue(MarkerArrowProperty, value); }
		}

		public DropDownButton()
		{
			InitializeComponent();
		}

		public void ClosePopup()
		{
			this.Popup.IsOpen = false;
		}

		public void OpenPopup()
		{
			this.Popup.IsOpen = true;
		}

		/// <summary>
		/// Gives the toggle keyboard focus on every click, whether the popup is opening or closing.
		/// </summary>
		private void ToggleButton_Click(object sender, RoutedEventArgs e)
		{
			// Hack to fix issue with popup losing focus when button remains clickable.
			Keyboard.Focus(this.ToggleButton);
		}
	}
}

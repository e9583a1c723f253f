/*
 * Code-behind for the calendar-connection prompts; the suggestion view exposes a bindable Location
 * holding the ConnectCalendarFrom value that applies to it.
 */
using Breeze2.ViewModels.Conference;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI.Enums;
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Conference
{
	public partial class ConnectCalendarView : UserControl
	{
		public ConnectCalendarView()
		{
			InitializeComponent();
		}
	}

	public partial class ConnectCalendarSuggestionView : UserControl
	{
		public ConnectCalendarSuggestionView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Registered without metadata, so Location holds the enum's zero value until a binding
		/// sets it.
		/// </summary>
		public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(nameof(Location), typeof(ConnectCalendarFrom), typeof(ConnectCalendarSuggestionView));
		public ConnectCalendarFrom Location
		{
			get { return (ConnectCalendarFrom)GetValue(LocationProperty); }
			set { SetValue(LocationProperty, value); }
		}
	}

	public partial class ConnectCalendarTipPopup : UserControl
	{
		public ConnectCalendarTipPopup()
		{
			InitializeComponent();
		}
	}
}

/*
 * Code-behind for the meeting list, details and participant views; the detail view resets its
 * scroll position and collapses its description whenever its data context changes, and filters its
 * audience collection through a shared helper.
 */
using Breeze2.ViewModels.Conference;
using CyviVex.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Breeze2.Views.Conference
{
	public partial class ConferenceV2ParticipantView : UserControl
	{
		public ConferenceV2ParticipantView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Registered without metadata, so it defaults to false until a binding or setter changes
		/// it.
		/// </summary>
		public static readonly DependencyProperty ShowResponseIconsProperty =
			DependencyProperty.Register(nameof(ShowResponseIcons),
				typeof(bool), typeof(ConferenceV2ParticipantView));

		public bool ShowResponseIcons
		{
			get { return (bool)GetValue(ShowResponseIconsProperty); }
			set { SetValue(ShowResponseIconsProperty, value); }
		}
	}

	public partial class ConferenceV2DetailView : UserControl
	{
		public ConferenceV2DetailView()
		{
			InitializeComponent();
			// Subscribed after InitializeComponent so ScrollViewer exists; each new data context
			// starts scrolled to the top.
			DataContextChanged += (a, b) =>
			{
				ScrollViewer.ScrollToTop();
			};
		}

		private void Root_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Collapses the description on every data context change so a newly assigned item
			// never inherits the previous one's expanded state.
			Description.Expanded = false;
		}

		public static DependencyProperty ShareIntoMeetingEnabledProperty =
			DependencyProperty.Register(nameof(ShareIntoMeetingEnabled), typeof(bool), typeof(ConferenceV2DetailView));

		public bool ShareIntoMeetingEnabled
		{
			get { return (bool)GetValue(ShareIntoMeetingEnabledProperty); }
			set { SetValue(ShareIntoMeetingEnabledProperty, value); }
		}

		private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
		{
			ConferenceHelpers.FilterAudience(sender, e);
		}
	}

	public partial class ConferenceV2View : UserControl
	{
		public ConferenceV2View()
		{
			InitializeComponent();
		}
	}

	public partial class ConferenceV2ListView : UserControl
	{
		public ConferenceV2ListView()
		{
			InitializeComponent();
		}
	}
}

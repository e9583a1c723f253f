/*
 * Action bar of the participant panel. Its add button raises an add-participant request, its
 * options button toggles PopupOpen, and a ConferenceOptionsButton event sets PopupOpen from the
 * event's open flag. PopupOpen is also forced to false whenever the bar becomes hidden.
 */
using Breeze2.ViewModels.Call;
using Breeze2.Views.Search;
using CyviVex.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Breeze2.Views.Call
{
	/// <summary>
	/// Interaction logic for ConferencePanelActionView.xaml
	/// </summary>
	public partial class ConferencePanelActionView : UserControl
	{
		public ConferencePanelActionView()
		{
			InitializeComponent();
			AddHandler(CallWindow.CallUIRoutedEvent, new CallUIEventHandler(ConferencePanelActionView_CallUIEvent));
		}

		public static readonly DependencyProperty PopupOpenProperty =
			DependencyProperty.Register(
				"PopupOpen", typeof(Boolean), typeof(ConferencePanelActionView),
				new FrameworkPropertyMetadata(false));

		public Boolean PopupOpen
		{
			get { return (Boolean)GetValue(PopupOpenProperty); }
			set { SetValue(PopupOpenProperty, value); }
		}

		/// <summary>
		/// Custom popup placement that puts the popup's right edge on the target's right edge and
		/// its bottom on the target's top. For example, a target 300 wide and a popup of 200 by 150
		/// give a location of (100, -150).
		/// </summary>
		private CustomPopupPlacement[] Popup_Placement(Size popupSize, Size targetSize, Point offset)
		{
			Point popupLocation = new Point(targetSize.Width - popupSize.Width, -popupSize.Height);
			CustomPopupPlacement placement1 = new CustomPopupPlacement(popupLocation, PopupPrimaryAxis.Vertical);

			return new CustomPopupPlacement[] { placement1 };
		}

		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseEvent(new CallUIEventArgs(CallUIEvents.AddParticipantButton, true));
			e.Handled = true;
		}

		private void OptionsButton_Click(object sender, RoutedEventArgs e)
		{
			PopupOpen = !PopupOpen;
			e.Handled = true;
		}

		public ICommand EscapeCommand
		{
			get { return new BasicCommand(_ => { if (string.IsNullOrEmpty(ParticipantSearchbar.Text)) { } }); }
		}

		private void ConferencePanelActionView_CallUIEvent(DependencyObject d, CallUIEventArgs e)
		{
			switch (e.Event)
			{
			case CallUIEvents.ConferenceOptionsButton:
				// The open flag comes from the event, so an event raised with false closes the
				// popup. Handling it keeps it from reaching further ancestors.
				PopupOpen = e.Open;
				e.Handled = true;
				break;
			}
		}

		private void ConferencePanelActionViewRoot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// This reads the control's own IsVisible rather than the event args; only hiding
			// changes PopupOpen, and showing leaves it as it was.
			if (!IsVisible)
			{
				PopupOpen = false;
			}
		}
	}
}

/*
 * Incoming-call notification window that serves either the first or the second incoming call,
 * chosen by the window type carried in its data context. It listens to the call controller only
 * for the matching view-model property. It hands that view model's incoming-call data to the
 * notification grid, and the self-view preview shows the local stream.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Breeze2.Controller;
using Breeze2.ViewModels.Call;
using CyviVex.Controls;
using CyviVex.Video;

namespace Breeze2.Views.Call
{
	/// <summary>
	/// Interaction logic for CallNotificationView.xaml
	/// </summary>
	public partial class CallNotificationView : BaseCallWindow
	{
        /// <summary>
        /// Property name used to filter controller change events. It reads WindowType, so it always
        /// follows the current type.
        /// </summary>
        private string VMName => WindowType == AppWindowType.CallNotification
            ? nameof(CallController.FirstIncomingCallViewModel)
            : nameof(CallController.SecondIncomingCallViewModel);

		private WindowDataContextEncapsulator _lastDC;
		private WindowDataContextEncapsulator LastDC
		{
			get { return _lastDC; }
			set
			{
				if (value == _lastDC)
				{
					return;
				}
				if (_lastDC != null)
				{
					// The old handler is removed before WindowType changes, so VMName still gives
					// the name the handler was added with.
					PropertyChangedEventManager.RemoveHandler(_lastDC.CallController, DCPropertyChanged, VMName);
				}
				_lastDC = value;
				// WindowType is set before AddHandler, so the new subscription filters on the view
				// model this window now serves.
				WindowType = _lastDC?.Type ?? AppWindowType.Unknown;
				if (_lastDC != null)
				{
					PropertyChangedEventManager.AddHandler(_lastDC.CallController, DCPropertyChanged, VMName);
				}
				// An empty property name forces an immediate refresh of the grid's data context.
				// When the new context is null, this clears the grid's data context.
				DCPropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
			}
		}

		private void DCPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var viewModel = WindowType == AppWindowType.CallNotification ? LastDC?.CallController.FirstIncomingCallViewModel : LastDC?.CallController.SecondIncomingCallViewModel;
			CallNotificationGrid.DataContext = viewModel?.IncomingCallViewModel;
		}

		AppWindowType WindowType = AppWindowType.Unknown;

		public CallNotificationView()
		{
			InitializeComponent();
			Loaded += (a, b) =>
			{
				SelfViewPreview.FrameSource = FrameSource.FromStream(Stream.SelfView);
			};
		}

		private void Breeze2ViewsCallView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			LastDC = e.NewValue as WindowDataContextEncapsulator;
		}
	}
}

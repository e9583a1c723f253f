/*
 * Filters the participants in FilterCollectionViewSource by FilterString. Each change of the
 * string builds a new Filter handler that captures the new value, attaches it and detaches the
 * previous one. All of this happens inside one deferred refresh, so the view is refiltered once
 * per change.
 */
using Breeze2.ViewModels.Call;
using CyviVex.Remoting;
using System.Windows;
using System.Windows.Data;

namespace Breeze2.Views.Call
{
	/// <summary>
	/// Interaction logic for FilteredParticipantsControl.xaml
	/// </summary>
	public partial class FilteredParticipantsControl
	{
		
		public static readonly DependencyProperty FilterStringProperty = DependencyProperty.Register("FilterString", typeof(string), typeof(FilteredParticipantsControl), new FrameworkPropertyMetadata(FilterStringChanged));

		public string FilterString
		{
			get { return (string) GetValue(FilterStringProperty); }
			set { SetValue(FilterStringProperty, value); }
		}

		private static void FilterStringChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			var ctrl = sender as FilteredParticipantsControl;

			if (ctrl == null)
				return;

			var viewSource = ctrl.FilterCollectionViewSource;

			using (viewSource.DeferRefresh())
			{
				// Items that are not ParticipantViewModel are always rejected, and a null or empty
				// string accepts every participant. Otherwise MatchesSearchString decides.
				FilterEventHandler handler = (_ , e) =>
				{
					var participantVM = e.Item as ParticipantViewModel;
					if (participantVM == null)
					{
						e.Accepted = false;
						return;
					}

					var filterString = args.NewValue as string;
					if (filterString == null || string.IsNullOrEmpty(filterString))
					{
						e.Accepted = true;
						return;
					}

					e.Accepted = participantVM.MatchesSearchString(filterString);
				};

				// Swapping handlers keeps only the newest attached, so filters for older strings
				// never stack.
				viewSource.Filter += handler;
				viewSource.Filter -= ctrl._lastHandler;
				ctrl._lastHandler = handler;
			}
		}

		/// <summary>
		/// Holds the handler attached by the last change so the next change can detach it.
		/// </summary>
		private FilterEventHandler _lastHandler;

		public FilteredParticipantsControl()
		{
			InitializeComponent();
		}
	}
}

/*
 * Drives the popup for forwarding one message, identified by a source conversation id and an
 * index, to another conversation. The popup is opened through Accept, which copies the message
 * reference in. Once the popup is visible, it loads up to 25 recent conversations as the default
 * choices. Each change of the search string clears the selection belonging to the other source, so
 * typing switches the pick from the recent list to the search results and back.
 * ForwardMessageCommand turns the pick into a ForwardMessageAction, creating a duologue first when
 * a contact without one is chosen. Hiding resets all state and drops the subscription held on the
 * source conversation.
 */
namespace Breeze2.ViewModels.Chat {
	using System;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Breeze2.Controller;
	using Controller.Actions;
	using Controller.ECAPI;
	using CyviVex.ECAPI;
	using Search;
	using Serilog;
	using CyviVex.Common;
	using ChatList;
	using ConversationSearchItem = Breeze2.ViewModels.Search.ConversationSearchItem;
	using SearchItem = Breeze2.ViewModels.Search.SearchItem;
	using ContactSearchItem = Breeze2.ViewModels.Search.ContactSearchItem;

	public class ForwardMessageViewModel : ViewModel, IDisposable, ISelectable, IModalObjectAccept
	{
		private readonly IActionReceiver _actionReceiver;
		private readonly IEcapiChatInterface _ecapiChatInterface;
		private bool _disposed;

		public Breeze2Popup Popup => Breeze2Popup.ForwardMessage;

		private int zIndex;
		public int ZIndex {
			get => zIndex;
			set {
				if (zIndex == value) return;
				zIndex = value;
				Changed();
			}
		}

		public async Task<bool> Accept(ChangePopupAction action)
		{
			// A hide request, or a show request without a ForwardMessageAction, hides the popup.
			// The result is true for the hide and false for the unusable show.
			if (!action.Visible || !(action.Parameter is ForwardMessageAction fma)) {
				Visible = false;
				return !action.Visible;
			}
			await Update(fma);
			Visible = true;
			BreezeWindowController.ForegroundMainWindow();
			return true;
		}

		public ForwardMessageViewModel(IEcapiClient client, IActionReceiver actionReceiver)
		{
			PopupController.Register(this, AppWindowType.Main);
			_ecapiChatInterface = new EcapiChatInterface(client);
			_actionReceiver = actionReceiver;

			// Search results come from contacts of the IMableContacts search type. The top result
			// is selected automatically, and the typed text is kept after a selection.
			SearchViewModel = new SearchViewModel(new ForwardMessageDispatcher(), new EcapiContactInterface(client), ECAPISearchType.IMableContacts, 50, false)
			{
				AllowEmpty = false,
				AutomaticallySelectTopResult = true,
				ClearSearchStringWhenSelected = false,
				SearchReason = SearchReason.ForwardMessage
			};

			SearchResultsViewModel = new SearchResultsViewModel(SearchViewModel, actionReceiver) {
				CallSelectedCommandImmediately = true,
			};

			// Mirrors the search box text and the result selection into this view model, which
			// lets the setters below clear the opposite selection and re-query the forward
			// command.
			Subscribe(SearchViewModel, "SearchString", () => {
				SearchString = SearchViewModel.SearchString;
			});
			Subscribe(SearchResultsViewModel, "SelectedItem", () => {
				SearchSelectedItem = SearchResultsViewModel.SelectedItem;
			});
		}

		/// <summary>
		/// Shared empty collection used before the first load and restored on hide, so Items is
		/// never null.
		/// </summary>
		private static readonly IndexedCollection<ChatItemViewModel, string> EmptyItems = new IndexedCollection<ChatItemViewModel, string>(a => a.Id);
		private IndexedCollection<ChatItemViewModel, string> items = EmptyItems;

		public IndexedCollection<ChatItemViewModel, string> Items {
			get => items;
			private set {
				if (Equals(Items, value)) return;
				items = value;
				Changed();
			}
		}

		/// <summary>
		/// Each read builds a new command, and the setters raise a change for this property so
		/// bindings fetch a fresh instance whose can-execute test sees the current state. The test
		/// needs a source conversation, an index of zero or more, and a selection from either
		/// source.
		/// </summary>
		public ICommand ForwardMessageCommand => new AsyncCommand(async _ => {
			var action = new ForwardMessageAction {
				SrcConvId = SourceConvId,
				Index = Index,
				View = ControllerView.Recents
			};
			// A non-empty search string means the destination comes from the search results; any
			// other result type stops without posting.
			if (!SearchStringEmpty) {
				if (SearchSelectedItem is ConversationSearchItem convSI) {
					action.DstConvId = convSI.Id;
					action.View = CSIToView(convSI);
				} else if (SearchSelectedItem is ContactSearchItem contactSI) {
					// A contact with no existing duologue gets one created on demand, and the new
					// id becomes the destination.
					var duologueId = contactSI.DuologueId ?? await _ecapiChatInterface.NewDuologue(contactSI.UserUid, null, null, false);
					action.DstConvId = duologueId;
				} else {
					return;
				}
			} else if (RecentConversationSelectedItem != null) {
				action.DstConvId = RecentConversationSelectedItem.Id;
				action.View = RecentConversationSelectedItem.Archived ? ControllerView.ArchivedChats : ControllerView.Recents;
			} else {
				return;
			}
			await _actionReceiver.Post(action);
		}, _ => SourceConvId != null && Index >= 0 && (SearchSelectedItem != null || RecentConversationSelectedItem != null));

		public async Task Hide()
		{
			await _actionReceiver.Post(new ChangePopupAction
			{
				Popup = Popup,
				Visible = false
			});
		}

		
		public SearchViewModel SearchViewModel { get; }
		public SearchResultsViewModel SearchResultsViewModel { get; }
		
		private SearchItem searchSelectedItem;
		public SearchItem SearchSelectedItem {
			get => searchSelectedItem;
			private set {
				if (Equals(searchSelectedItem, value)) return;
				searchSelectedItem = value;
				Changed(nameof(ForwardMessageCommand));
				Changed();
			}
		}

		private ChatItemViewModel recentConversationSelectedItem;
		public ChatItemViewModel RecentConversationSelectedItem {
			get => recentConversationSelectedItem;
			private set {
				if (Equals(recentConversationSelectedItem, value)) return;
				// The previous item is read before the field changes so its Selected flag can be
				// cleared, leaving only the new item highlighted.
				var old = RecentConversationSelectedItem;
				recentConversationSelectedItem = value;
				Changed(nameof(ForwardMessageCommand));
				OnRecentConversationSelectedItemChanged(old, RecentConversationSelectedItem);
				Changed();
			}
		}

		public void OnRecentConversationSelectedItemChanged(object oldObj, object newObj)
		{
			if (oldObj is ChatItemViewModel old) {
				old.Selected = false;
			}
			if (newObj is ChatItemViewModel cs) {
				cs.Selected = true;
			}
		}

		private string searchString;
		public string SearchString {
			get => searchString;
			private set {
				if (string.Equals(searchString, value, StringComparison.Ordinal)) return;
				searchString = value;
				// Runs on every text change, not only when emptiness flips. Typing clears the
				// recent selection, and clearing the text drops the search selection.
				OnSearchStringEmptyChanged();
				Changed(nameof(SearchStringEmpty));
				Changed();
			}
		}
		public bool SearchStringEmpty => string.IsNullOrEmpty(SearchString);

		public void OnSearchStringEmptyChanged()
		{
			if (!SearchStringEmpty) {
				// Unselect any selected recent items.
				RecentConversationSelectedItem = null;
			} else {
				// Unselect any selected search items.
				SearchSelectedItem = null;
			}
		}

		public AsyncCommand CloseCommand => new AsyncCommand(async _ => await Hide());

		private string sourceConvId;
		private string SourceConvId {
			get => sourceConvId;
			set {
				if (string.Equals(sourceConvId, value, StringComparison.Ordinal)) return;
				sourceConvId = value;
				Changed(nameof(ForwardMessageCommand));
				OnSourceConvIdChanged();
				Changed();
			}
		}

		/// <summary>
		/// Subscribes to the source conversation while one is set. Replacing Guard disposes the
		/// previous subscription through OnGuardChanged.
		/// </summary>
		public async void OnSourceConvIdChanged()
		{
			if (SourceConvId != null) {
				Guard = await _actionReceiver.Post(new SuperscribeAction { Id = SourceConvId });
			} else {
				Guard = null;
			}
		}

		private ISubscriptionGuard guard;
		private ISubscriptionGuard Guard {
			get => guard;
			set {
				if (Equals(guard, value)) return;
				var old = Guard;
				guard = value;
				OnGuardChanged(old, Guard);
				Changed();
			}
		}

		public void OnGuardChanged(object oldObj, object newObj)
		{
			if (oldObj is IDisposable oldDisposable) {
				oldDisposable.Dispose();
			}
		}


		/// <summary>
		/// -1 marks no message; the forward command stays disabled until an index of zero or more
		/// arrives.
		/// </summary>
		private long index = -1;
		private long Index {
			get => index;
			set {
				if (index == value) return;
				index = value;
				Changed(nameof(ForwardMessageCommand));
				Changed();
			}
		}

		/// <summary>
		/// A null or unarchived item maps to Recents; only an archived one maps to ArchivedChats.
		/// </summary>
		public static ControllerView CSIToView(ConversationSearchItem csi) => csi != null && csi.Archived ? ControllerView.ArchivedChats : ControllerView.Recents;

		private async Task FillEmptySearchResults()
		{
			var recents = await _ecapiChatInterface.CannedConversationSearch<CyviVex.ECAPI.ConversationSearchItem>(ImCannedSearchType.All, 0, 25);
			// A new collection is built and assigned to Items in one step, so the view sees a
			// single replacement.
			var items = new IndexedCollection<ChatItemViewModel, string>(a => a.Id);
			foreach (var conv in recents.Results) {
				var csi = new ConversationSearchItem(conv);
				var item = new ChatItemViewModel(csi);
				// Clicking an item makes it the recent selection, which in turn marks it Selected.
				item.SelectedCommand = new BasicCommand(_ => RecentConversationSelectedItem = item);
				items.Add(item);
			}

			Items = items;
		}

		public async Task Update(ForwardMessageAction action)
		{
			Index = action.Index;
			SourceConvId = action.SrcConvId;
		}


		private bool visible;
		public bool Visible {
			get => visible;
			set {
				if (visible == value) return;
				visible = value;
				OnVisibleChanged();
				Changed();
			}
		}

		public async void OnVisibleChanged()
		{
			// Showing loads the recent list; hiding clears everything so the next Accept starts
			// from scratch.
			if (Visible) {
				await FillEmptySearchResults();
			} else {
				// Reset any state.
				SourceConvId = null;
				RecentConversationSelectedItem = null;
				SearchSelectedItem = null;
				SearchViewModel.SearchString = "";
				Index = -1;
				Items = EmptyItems;
			}
		}
		
		/// <summary>
		/// Passes a selection made in the view to the item's own command; anything but a
		/// ChatItemViewModel is ignored.
		/// </summary>
		public ICommand SelectedCommand => new BasicCommand(param => {
			if (!(param is ChatItemViewModel csi))
				return;
			csi.SelectedCommand.Execute(null);
		});
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{
			// Repeated calls do nothing after the first.
			if (_disposed) return;

			_disposed = true;

			// Setting Guard to null disposes the held subscription.
			if (disposing) {
				// Dispose of any IDisposable fields here.
				Guard = null;
			}
		}

		/// <summary>
		/// Moves the recent-list highlight one step for keyboard navigation and returns the new
		/// position, or null when nothing moves. InitialIndex is taken as the item's position in
		/// Items.
		/// </summary>
		public int? ChangeSelection(bool down)
		{
			if (Items.Count == 0) 
				return null;

			if (RecentConversationSelectedItem == null && !down) 
				return null;
			
			var currentIndex = RecentConversationSelectedItem?.InitialIndex ?? -1;
			// Clamped at both ends. With no selection, down goes from -1 to 0; with 3 items and
			// the last selected, down stays at 2; up from 0 stays at 0.
			var newIndex = down ? Math.Min(currentIndex + 1, Items.Count - 1) : Math.Max(0, currentIndex - 1);
			RecentConversationSelectedItem = Items[newIndex];

			return newIndex;
		}
	}
}

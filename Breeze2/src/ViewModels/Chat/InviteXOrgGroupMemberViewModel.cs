/*
 * Backs a popup that invites a person from outside the organization into a one-to-one
 * conversation. Accept fills the popup from one of two sources. A conversation search item
 * supplies an existing conversation id and whether an invite was already sent, while a dial-hint
 * item supplies an email and a number but no conversation. An existing conversation is subscribed
 * to, and InviteCommand treats a missing subscription as the sign that a duologue must first be
 * created from the number. Hiding clears all state and disposes the subscription.
 */
namespace Breeze2.ViewModels.Chat {
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Breeze2.Controller;
	using Breeze2.Controller.Actions;
	using Controller.ECAPI;
	using CyviVex.ECAPI;
	using Search;
	using CyviVex.Common;
	using Serilog;
	using ConversationSearchItem = Breeze2.ViewModels.Search.ConversationSearchItem;

	public class InviteXOrgGroupMemberViewModel : ViewModel, IModalObjectAccept {
		private readonly IEcapiChatInterface _ecapiChatInterface;
		private readonly IActionReceiver _actionReceiver;

		public Breeze2Popup Popup => Breeze2Popup.InviteXOrgGroupMember;

		private int zIndex;
		public int ZIndex {
			get => zIndex;
			set {
				if (zIndex == value) return;
				zIndex = value;
				Changed();
			}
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

		/// <summary>
		/// Only hiding does work here. It clears the id, number, email, invited flag and
		/// subscription so the next Accept starts clean; showing relies on Accept having set them.
		/// </summary>
		public void OnVisibleChanged()
		{
			if (!Visible) {
				ConversationId = null;
				Guard = null;
				EmailAddress = null;
				Number = null;
				AlreadyInvited = false;
			}
		}

		public async Task<bool> Accept(ChangePopupAction action)
		{
			// Parameters of any other type leave the current state untouched, and Accept always
			// reports the request as handled.
			if (action.Parameter is ConversationSearchItem csi) {
				AlreadyInvited = csi.InviteSent;
				EmailAddress = csi.Title;
				ConversationId = csi.Id;
			} else if (action.Parameter is DialhintDuologueSearchItem ddsi) {
				AlreadyInvited = false;
				EmailAddress = ddsi.Email;
				Number = ddsi.Number;
			}
			// State is set before Visible so the subscription below can use ConversationId. On a
			// hide request for a shown popup, OnVisibleChanged clears that state again.
			Visible = action.Visible;
			// Only an existing conversation is subscribed; the dial-hint case leaves Guard null
			// for InviteCommand.
			if (Visible && ConversationId != null) {
				Guard = await _actionReceiver.Post(new SuperscribeAction { Id = ConversationId });
			}

			return true;
		}

		public InviteXOrgGroupMemberViewModel(IEcapiClient client, IActionReceiver actionReceiver)
		{
			PopupController.Register(this, AppWindowType.Main);
			_ecapiChatInterface = new EcapiChatInterface(client);
			_actionReceiver = actionReceiver;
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
			// Replacing the guard disposes the previous subscription; the new one is kept as is.
			if (oldObj is ISubscriptionGuard oldDisposable) {
				oldDisposable.Dispose();
			}
		}

		private async Task Hide()
		{
			await _actionReceiver.Post(new ChangePopupAction
			{
				Popup = Popup,
				Visible = false
			});
		}

		/// <summary>
		/// With no subscription, a duologue is created from Number alone and subscribed before
		/// inviting. A null or empty id logs a warning and closes the popup without sending an
		/// invite.
		/// </summary>
		public ICommand InviteCommand => new AsyncCommand(async _ => {
			if (Guard == null) {
				ConversationId = await _ecapiChatInterface.NewDuologue(null, Number, null, true);
				if (string.IsNullOrEmpty(ConversationId)) {
					Log.Warning("Failed to created duologue for inviting");
					await Hide();
					return;
				}

				Guard = await _actionReceiver.Post(new SuperscribeAction { Id = ConversationId });
			}

			// Sends the invite for the conversation, then closes the popup.
			await _ecapiChatInterface.ImDuologueInvite(ConversationId, true);
			await Hide();
		});

		public ICommand CancelCommand => new AsyncCommand(async _ => {
			await Hide();
		});

		private string conversationId;
		private string ConversationId {
			get => conversationId;
			set {
				if (string.Equals(conversationId, value, System.StringComparison.Ordinal)) return;
				conversationId = value;
				Changed();
			}
		}

		private ECAPINumber number;
		private ECAPINumber Number {
			get => number;
			set {
				if (Equals(number, value)) return;
				number = value;
				Changed();
			}
		}

		private bool alreadyInvited;

		public bool AlreadyInvited {
			get => alreadyInvited;
			private set {
				if (alreadyInvited == value) return;
				alreadyInvited = value;
				Changed();
			}
		}

		private string emailAddress;

		public string EmailAddress {
			get => emailAddress;
			private set {
				if (string.Equals(emailAddress, value, System.StringComparison.Ordinal)) return;
				emailAddress = value;
				OnEmailAddressChanged();
				Changed();
			}
		}

		public void OnEmailAddressChanged()
		{
			// Both description texts get the email, so either can be shown without another update.
			SetL10nValues("group_addExternal_doesNotExist_description", EmailAddress);
			SetL10nValues("group_addExternal_doesNotExistInvited_description", EmailAddress);
		}
	}
}

/*
 * Turns each incoming State snapshot into one view model per call and decides which call is on
 * screen, which ringing calls fill the first and second notification slots, and which call is the
 * consultation half call. ConsumeStateImpl is the main path. It copies the mute and content-share
 * flags, and when the call counter advances it creates or reuses view models keyed by call id,
 * picks the active call, selects its chat and disposes view models whose calls have gone.
 * Assigning ActiveCallViewModel runs the handoff in OnActiveCallViewModelChanged, which closes the
 * old call's windows and passes the controller's shared flags to the new call. Chat and
 * contact-info subscriptions are held as guards that are replaced on each selection and released
 * on Dispose, and async results that arrive after disposal are released at once.
 */
namespace Breeze2.Controller
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Timers;
	using Breeze2.Controller.Actions;
	using Breeze2.Controller.ECAPI;
	using Breeze2.Utils;
	using Breeze2.ViewModels.Account;
	using Breeze2.ViewModels.Call;
	using Breeze2.ViewModels.Chat;
	using Breeze2.ViewModels.Search;
	using CyviVex.ECAPI;
	using CyviVex.ECAPI.Enums;
	using Serilog;
	using ContactSearchItem = Breeze2.ViewModels.Search.ContactSearchItem;

	public class CallController : ControllerBase<State>, IDisposable, IConversationSubcontroller,
		IStateConsumer<ImStateSection>
	{
		/// <summary>
		/// One view model per call id in the latest state. GetCallViewModel adds entries, and
		/// ConsumeStateImpl disposes and removes them once their id leaves the state.
		/// </summary>
		private readonly Dictionary<string, CallViewModel> _callViewModels = new Dictionary<string, CallViewModel>();
		/// <summary>
		/// Ringing calls by id. The values are the same instances held in _callViewModels, so
		/// clearing this map disposes nothing.
		/// </summary>
		private readonly Dictionary<string, CallViewModel> _incomingCallViewModels = new Dictionary<string, CallViewModel>();
		private readonly IEcapiChatInterface _ecapiChatInterface;
		private readonly IEcapiCallInterface _ecapiCallInterface;
		/// <summary>
		/// Ids of calls whose window was closed, and of their consultation children.
		/// DoOpenCloseActiveCall keeps these closed, and ids are pruned once they leave the state.
		/// </summary>
		private readonly List<string> _callIdsWithoutWindows = new List<string>();
		/// <summary>
		/// View model of the first consultation call in the latest state, or null. It is attached
		/// as the child of whichever call becomes active.
		/// </summary>
		private CallViewModel _halfCallViewModel;
		private ISubscriptionGuard _superscriptionGuard;
		private bool _disposed;
		private ISubscriptionGuard _contactInfoGuard;
		/// <summary>
		/// Exception from an OcrAction that arrived while calls existed. UpdateOcrTimer throws it
		/// once no calls remain.
		/// </summary>
		private Exception _delayedException;
		private Timer _ocrTimer;

		public CallController(
			IEcapiClient client,
			Actions.IActionReceiver defaultRoute,
			AVSettingsViewModel avSettingsVM
			) :
			base(client, defaultRoute)
		{
			_ecapiChatInterface = new EcapiChatInterface(client);
			_ecapiCallInterface = new EcapiCallInterface(client);
			CallWindowController = new CallWindowController(this);
			SpecificAttachmentErrorViewModel = new SpecificAttachmentErrorViewModel(this, AppWindowType.Call);
			AttachmentErrorViewModel = new AttachmentErrorViewModel(client, this, AppWindowType.Call);
			
			ScreenShareViewModel = new ScreenShareViewModel(_ecapiCallInterface, this, this);
			AVSettingsViewModel = avSettingsVM;
			// The search runs in-call for consultation targets. Empty text is allowed, but the top
			// result is auto-selected only when text is present.
			OmniViewModel = new OmniViewModel(new EcapiContactInterface(client), this, SearchReason.ConsultationCall, ECAPISearchType.DirectoryCallable, size: 50, inCall: true);
			OmniViewModel.SearchViewModel.AllowEmpty = true;
			OmniViewModel.SearchViewModel.AutomaticallySelectTopResult = true;
			OmniViewModel.SearchViewModel.AutomaticallySelectTopResultWhenSearchStringEmpty = false;
			SmartLayouts = new SmartLayouts(client, this);

			DialController = new DialController(client, this);
			
			// Re-evaluates the warning every time AudioError changes, so the warnings follow both
			// the error and the call conditions in ShouldShowSpeakingWhilstMutedWarning.
			Subscribe(AVSettingsViewModel, "AudioError", () =>
			{
				if (ShouldShowSpeakingWhilstMutedWarning)
				{
					CallWindowController.SpeakingWhilstMuted.ShowWarnings();
				}
				else
				{
					CallWindowController.SpeakingWhilstMuted.HideWarnings();
				}
			});
			// Static event, so Dispose detaches this handler to stop the controller from being
			// kept alive.
			Breeze2.Utils.Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
		}

		/// <summary>
		/// Every condition must hold. For example, speaking while muted during an active call in
		/// phone audio mode shows no warning.
		/// </summary>
		bool ShouldShowSpeakingWhilstMutedWarning => AVSettingsViewModel.AudioError == ECAPIAudioError.SpeakingWhileMuted &&
												 TalkingWhilstMutedWarningV1Enabled &&
												 ActiveCallViewModel != null &&
												 !ActiveCallViewModel.IsReconnecting &&
												 !ActiveCallViewModel.PhoneAudioMode &&
												 !ActiveCallViewModel.InSpotlightAudience;

		void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
		{
			TalkingWhilstMutedWarningV1Enabled = capabilities.Get(ECAPIEndpointCapability.EnableTalkingWhilstMutedWarningV1);
		}

		bool _talkingWhilstMutedWarningV1Enabled;
		public bool TalkingWhilstMutedWarningV1Enabled
		{
			get
			{
				return _talkingWhilstMutedWarningV1Enabled;
			}
			private set
			{
				if (_talkingWhilstMutedWarningV1Enabled == value)
				{
					return;
				}

				_talkingWhilstMutedWarningV1Enabled = value;
				// The computed property depends on this flag, so its listeners are notified as
				// well.
				Changed("ShouldShowSpeakingWhilstMutedWarning");
				Changed("TalkingWhilstMutedWarningV1Enabled");
			}
		}

		public DialController DialController {
			get { return _DialController; }
			private set {
				if (object.Equals (_DialController, value)) {
					return;
				}
				_DialController = value;
				Changed ("DialController");
			}
		}
		DialController _DialController;

		public ScreenShareViewModel ScreenShareViewModel {
			get { return _ScreenShareViewModel; }
			set {
				if (object.Equals (_ScreenShareViewModel, value)) {
					return;
				}
				_ScreenShareViewModel = value;
				Changed ("ScreenShareViewModel");
			}
		}
		ScreenShareViewModel _ScreenShareViewModel;

		public AVSettingsViewModel AVSettingsViewModel { get; }

		public CallWindowController CallWindowController {
			get { return _CallWindowController; }
			private set {
				if (object.Equals (_CallWindowController, value)) {
					return;
				}
				_CallWindowController = value;
				Changed ("CallWindowController");
			}
		}
		CallWindowController _CallWindowController;

		public SpecificAttachmentErrorViewModel SpecificAttachmentErrorViewModel { get; }

		public AttachmentErrorViewModel AttachmentErrorViewModel { get; }

		public DuologueDetailViewModel ContactInfo {
			get { return _ContactInfo; }
			set {
				if (Object.Equals(_ContactInfo, value)) {
					return;
				}
				_ContactInfo = value;
				Changed ("ContactInfo");
			}
		}
		DuologueDetailViewModel _ContactInfo;

		/// <summary>
		/// A search item without a duologue first gets one created for its user uid, then loading
		/// proceeds by id as usual.
		/// </summary>
		public async Task GetContactInfo(ContactSearchItem csi)
		{
			string duologueId = csi.DuologueId;
			if (string.IsNullOrEmpty(duologueId))
			{
				duologueId = await _ecapiChatInterface.NewDuologue(csi.UserUid, null, null, true);
			}
			await GetContactInfo(duologueId);
		}

		//entirely based on duologue id.
		public async Task GetContactInfo(string duologueId)
		{
			// An empty id clears any shown contact and releases its subscription.
			if (string.IsNullOrEmpty(duologueId))
			{
				ForgetContactInfo();
				return;
			}

			// Asking again for the contact already shown keeps the existing subscription and
			// detail.
			if (duologueId == ContactInfo?.Id)
			{
				return;
			}

			// The new subscription is taken before the old one is released. If Dispose ran during
			// the await, the new guard is dropped at once so nothing outlives the controller.
			var guard = await Post(new SuperscribeAction { Id = duologueId });
			ForgetContactInfo();
			_contactInfoGuard = guard;
			if (_disposed)
			{
				ForgetContactInfo();
				return;
			}
			ContactInfo = await Post(new CreateDuologueDetailAction { DuologueId = duologueId });
		}

		/// <summary>
		/// Releases the contact subscription, if any, and clears ContactInfo. With no guard held,
		/// it only clears.
		/// </summary>
		public void ForgetContactInfo() {
			_contactInfoGuard?.Dispose();
			_contactInfoGuard = null;
			ContactInfo = null;
		}

		public bool AudioMute {
			get { return _AudioMute; }
			set {
				if (_AudioMute == value) {
					return;
				}
				_AudioMute = value;
				Changed ("AudioMute");
			}
		}
		bool _AudioMute;

		public bool VideoMute {
			get { return _VideoMute; }
			set {
				if (_VideoMute == value) {
					return;
				}
				_VideoMute = value;
				Changed ("VideoMute");
			}
		}
		bool _VideoMute;

		public bool SharingContent {
			get { return _SharingContent; }
			set {
				if (_SharingContent == value) {
					return;
				}
				_SharingContent = value;
				Changed ("SharingContent");
			}
		}
		bool _SharingContent;

		public bool ReceivingContent {
			get { return _ReceivingContent; }
			set {
				if (_ReceivingContent == value) {
					return;
				}
				_ReceivingContent = value;
				Changed ("ReceivingContent");
			}
		}
		bool _ReceivingContent;

		public OmniViewModel OmniViewModel { get; }

		public CallViewModel ActiveCallViewModel {
			get { return _ActiveCallViewModel; }
			private set {
				var controller = this;
				if (Object.Equals (_ActiveCallViewModel, value)) {
					return;
				}
				// The old value is captured before assignment so the handoff can tear down the
				// call being left.
				var oldVm = controller.ActiveCallViewModel;
				_ActiveCallViewModel = value;
				// The warning depends on the active call, so it is re-notified on every change,
				// including to null.
				Changed ("ShouldShowSpeakingWhilstMutedWarning");
				var newVm = controller.ActiveCallViewModel;

				// The handoff runs before ActiveCallViewModel listeners are notified, so they see
				// the flags already copied onto the new call.
				controller.OnActiveCallViewModelChanged (oldVm, newVm);
				Changed ("ActiveCallViewModel");
			}
		}
		CallViewModel _ActiveCallViewModel;

		/// <summary>
		/// Runs on every active-call change. Smart layouts are switched off, the call being left
		/// loses its windows, DTMF text, share flags, child call and chat subscription, and the new
		/// call receives the controller's mute and share flags plus the current half call. When the
		/// call ends with nothing replacing it, the main window comes forward, unless
		/// HangupAndAnswer marked that call as hung up to answer another.
		/// </summary>
		public void OnActiveCallViewModelChanged(object oldObj, object newObj)
		{
			Log.Debug("Smart layouts disabled as active call changed");
			SmartLayouts.On = false;

			var oldVm = oldObj as CallViewModel;
			if (oldVm != null) { //we are leaving a call
				CallWindowController.CloseAllCallsWindows (oldVm.CallId);
				oldVm.DTMFEvents = string.Empty;
				oldVm.SharingContent = false;
				oldVm.ReceivingContent = false;
				oldVm.ConsultManagementViewModel.ChildCallViewModel = null;
				Unsubscribe();
				if (newObj == null && !oldVm.WasHungUpToAnswerOtherCall) {
					BreezeWindowController.ForegroundMainWindow();
					Post (new AppWindowAction { Window = AppWindowType.AVSettings, Show = false });
				}
			}

			var vm = newObj as CallViewModel;
			if (vm != null) {
				vm.SharingContent = SharingContent;
				vm.ReceivingContent = ReceivingContent;
				vm.AudioMute = AudioMute;
				vm.VideoMute = VideoMute;
				vm.ConsultManagementViewModel.ChildCallViewModel = _halfCallViewModel;
			} else {
				ScreenShareViewModel.SharingContent = false;
				ScreenShareViewModel.ForceRemoveCurrentlyShared();
			}

			ScreenShareViewModel.CVM = ActiveCallViewModel;
		}

		public CallViewModel FirstIncomingCallViewModel {
			get { return _FirstIncomingCallViewModel; }
			private set {
				var controller = this;
				if (Object.Equals (_FirstIncomingCallViewModel, value)) {
					return;
				}
				_FirstIncomingCallViewModel = value;
				controller.OnFirstIncomingCallViewModelChanged ();
				Changed ("FirstIncomingCallViewModel");
			}
		}
		CallViewModel _FirstIncomingCallViewModel;

		/// <summary>
		/// The notification window shows the first ringing call and closes when the slot empties.
		/// </summary>
		public void OnFirstIncomingCallViewModelChanged() {
			if (FirstIncomingCallViewModel != null) {
				CallWindowController.OpenWindow (AppWindowType.CallNotification, FirstIncomingCallViewModel);
			} else {
				CallWindowController.CloseWindow (AppWindowType.CallNotification);
			}
		}
			
		public CallViewModel SecondIncomingCallViewModel {
			get { return _SecondIncomingCallViewModel; }
			private set {
				var controller = this;
				if (Object.Equals (_SecondIncomingCallViewModel, value)) {
					return;
				}
				_SecondIncomingCallViewModel = value;
				controller.OnSecondIncomingCallViewModelChanged ();
				Changed ("SecondIncomingCallViewModel");
			}
		}
		CallViewModel _SecondIncomingCallViewModel;

		/// <summary>
		/// Same pattern as the first slot, using its own window type.
		/// </summary>
		public void OnSecondIncomingCallViewModelChanged() {
			if (SecondIncomingCallViewModel != null) {
				CallWindowController.OpenWindow (AppWindowType.SecondCallNotification, SecondIncomingCallViewModel);
			} else {
				CallWindowController.CloseWindow (AppWindowType.SecondCallNotification);
			}
		}

		public ChatViewModel ActiveChatViewModel {
			get { return _ActiveChatViewModel; }
			private set {
				if (Object.Equals (_ActiveChatViewModel, value)) {
					return;
				}
				_ActiveChatViewModel = value;
				Changed ("ActiveChatId");
				Changed ("ActiveChatViewModel");
			}
		}
		ChatViewModel _ActiveChatViewModel;

		public string ActiveChatId {
			get {
				return ActiveChatViewModel?.Id;
			}
		}

		public string TopConversationId {
			get {
				return null;
			}
		}

		public AppWindowType WindowType {
			get { return AppWindowType.Call; }
		}

		public ControllerView ControllerView {
			get { return ControllerView.Call; }
		}

		public bool Visible {
			get { return true; }
			set {
				if (Visible == value) {
					return;
				}
				Changed ("Visible");
			}
		}

		public bool ChatVisible {
			get { return _ChatVisible; }
			set {
				if (_ChatVisible == value) {
					return;
				}
				_ChatVisible = value;
				Changed ("ChatVisible");
			}
		}
		bool _ChatVisible;

		public SmartLayouts SmartLayouts {
			get { return _SmartLayouts; }
			set {
				if (object.Equals (_SmartLayouts, value)) {
					return;
				}
				_SmartLayouts = value;
				Changed ("SmartLayouts");
			}
		}
		SmartLayouts _SmartLayouts;

		public async Task ConsumeState(ImStateSection state)
		{	
		}

		/// <summary>
		/// A null or empty conversation id drops the chat subscription. Otherwise a chat selection
		/// is posted for the Call view.
		/// </summary>
		private async Task UpdateActiveChat(string convId)
		{
			if (string.IsNullOrEmpty(convId))
			{
				if (_superscriptionGuard != null)
				{
					Unsubscribe();
				}
				return;
			}
			var select = new SelectChatAction { ConversationId = convId, View = ControllerView.Call };
			await Post(select);
		}

		/// <summary>
		/// Keeps two notification slots. When the first slot's call stops ringing, the second is
		/// promoted. For example, with A and B ringing and A then answered, First becomes B and
		/// Second becomes null. If C then rings, it takes Second. A third simultaneous ringing call
		/// is tracked in the map but gets no slot.
		/// </summary>
		private void UpdateIncomingCallViewModels(List<Call> ringing)
		{
			var removedIds = _incomingCallViewModels.Keys.Except(ringing.Select(call => call.Id));
			// ToList materializes the lazy Except, because removal changes the dictionary it reads
			// from.
			foreach (var removedId in removedIds.ToList())
			{
				_incomingCallViewModels.Remove(removedId);
				if (FirstIncomingCallViewModel?.CallId == removedId)
				{
					FirstIncomingCallViewModel = SecondIncomingCallViewModel;
					SecondIncomingCallViewModel = null;
				}
				else if (SecondIncomingCallViewModel?.CallId == removedId)
				{
					SecondIncomingCallViewModel = null;
				}
			}

			foreach (var call in ringing)
			{
				var vm = GetCallViewModel(call);
				_incomingCallViewModels[call.Id] = vm;
				// A call already in a slot matches its own id and is reassigned the same instance,
				// so its window stays put.
				if (FirstIncomingCallViewModel == null || FirstIncomingCallViewModel.CallId == call.Id)
				{
					FirstIncomingCallViewModel = vm;
				}
				else if (SecondIncomingCallViewModel == null || SecondIncomingCallViewModel.CallId == call.Id)
				{
					SecondIncomingCallViewModel = vm;
				}
			}
		}

		/// <summary>
		/// A call whose window the user closed has its windows kept closed. Otherwise the call's
		/// lifecycle decides whether windows open or close.
		/// </summary>
		private void DoOpenCloseActiveCall()
		{
			if (ActiveCallViewModel == null)
			{
				return;
			}
			if (_callIdsWithoutWindows.Contains(ActiveCallViewModel.CallId))
			{
				CallWindowController.CloseAllCallsWindows(ActiveCallViewModel.CallId);
				return;
			}
			ActiveCallViewModel.LifecycleViewModel.OpenClose();
		}

		/// <summary>
		/// Acts only when an exception is stored. While any call exists, the timer is stopped. Once
		/// no calls remain, a System.Timers timer with a 2000 ms interval, which repeats by
		/// default, throws the stored exception inside a Task.Run task.
		/// </summary>
		private void UpdateOcrTimer(State state)
		{
			if (_delayedException == null)
			{
				return;
			}

			if (state.Calls.Calls.Count > 0)
			{
				_ocrTimer?.Stop();
				return;
			}

			if (_ocrTimer == null)
			{
				_ocrTimer = new Timer
				{
					Interval = 2000
				};
				_ocrTimer.Elapsed += (a, b) =>
				{
					Task.Run(() =>
					{
						throw _delayedException;
					});
				};
			}
			_ocrTimer.Start();
		}

		/// <summary>
		/// Device flags are applied on every state, but call work runs only when the call counter
		/// has moved past the last processed value.
		/// </summary>
		protected override async Task ConsumeStateImpl(State state)
		{
            AudioMute = state.Audio.Mute;
            VideoMute = state.Video.Mute;
            SharingContent = state.Video.PcShareStatus == ECAPIPCShareStatus.Local;
			ReceivingContent = state.Video.PcShareStatus == ECAPIPCShareStatus.Remote;

			// For example, with Counter at 5, a state with counter 5 is skipped and one with 6 is
			// processed. Counter is set last, so an exception part-way through leaves the same
			// state to be processed again.
			if (state.Calls.Counter > Counter)
			{
				UpdateOcrTimer(state);

				var calls = state.Calls.Calls;
				var staleIds = _callIdsWithoutWindows.Except(calls.Select(c => c.Id));
				foreach (var staleId in staleIds.ToList())
				{
					_callIdsWithoutWindows.Remove(staleId);
				}
				// Every call gets a view model before they consume the state, so new calls take
				// part in this pass.
				foreach (var call in calls)
				{
					GetCallViewModel(call);
				}
				
				await Task.WhenAll(_callViewModels.Values.Select(vm => vm.ConsumeState(state)));

				var ringing = calls.Where(c => c.State == ECAPICallState.Ringing);
				UpdateIncomingCallViewModels(ringing.ToList());

				// Only one consult pairing is tracked. The first call marked as either consultation
				// becomes the half call, and the screen shows its parent.
				var consultCall = calls.FirstOrDefault(c => c.Classification == ECAPICallClassification.ConsultationConference || c.Classification == ECAPICallClassification.ConsultationTransfer);
				// A null consultCall yields a null half call.
				_halfCallViewModel = GetCallViewModel(consultCall);

				// Choosing the call to show. If there is a half call, its parent is shown. Else,
				// if the current call went Inactive and another call is neither Inactive nor
				// Ringing, that call is shown. Else the first non-ringing call is shown, or null.
				// For example, calls [A Ringing, B Inactive] with no active call show B. If only A
				// is ringing, there is no active call.
				Call callToShowOnScreen;
				if (_halfCallViewModel != null)
				{
					callToShowOnScreen = calls.First(c => c.Id == consultCall.ParentId);
				}
				else if(ActiveCallViewModel?.State == ECAPICallState.Inactive && 
					   calls.Any(c => c.State != ECAPICallState.Inactive && c.State != ECAPICallState.Ringing))
				{
					callToShowOnScreen = calls.First(c => c.State != ECAPICallState.Inactive && c.State != ECAPICallState.Ringing);
				}
				else
				{
					callToShowOnScreen = calls.FirstOrDefault(c => c.State != ECAPICallState.Ringing);
				}

				
				
				// The setter triggers the handoff when the chosen call differs from the current
				// one.
				ActiveCallViewModel = GetCallViewModel(callToShowOnScreen);
				
				DoOpenCloseActiveCall();
				if (ActiveCallViewModel != null)
				{
					// Reassigned on each pass because the half call can change while the active
					// call stays the same.
					ActiveCallViewModel.ConsultManagementViewModel.ChildCallViewModel = _halfCallViewModel;
				}

				// Follows the active call's conversation. A null id drops the chat subscription.
				await UpdateActiveChat(ActiveCallViewModel?.ConvId);

				// Stale view models are disposed only after the active call was reassigned, so the
				// handoff still sees the old view model undisposed.
				var staleIdList = _callViewModels.Keys.Except(calls.Select(call => call.Id));
				foreach (var staleId in staleIdList.ToList())
				{
					_callViewModels[staleId].Dispose();
					_callViewModels.Remove(staleId);
				}
				Counter = state.Calls.Counter;
			}

			// Options and flags go to every call on each state, even when the counter is
			// unchanged.
			await Task.WhenAll(_callViewModels.Values.Select(vm => vm.ConsumeState(state.Options)));
			foreach (var vm in _callViewModels.Values)
			{
				vm.SharingContent = SharingContent;
				vm.ReceivingContent = ReceivingContent;
				vm.AudioMute = AudioMute;
				vm.VideoMute = VideoMute;
			}

			if (ContactInfo != null)
			{
				// The open contact detail is refreshed from the conversation with the same id in
				// the IM state, when present.
				var smallConvState = state.Im.Conversations.FirstOrDefault(c => c.Id == ContactInfo.Id);
				if (smallConvState != null)
				{
					await ContactInfo.ConsumeState(smallConvState);
				}
			}
			if (ActiveCallViewModel == null)
			{
				ChatVisible = false;
			}


			await SmartLayouts.ConsumeState(state.Video);
		}

		/// <summary>
		/// With more than one call tracked, for example one active and one ringing, the other calls
		/// are hung up while answering. The active call is marked first so its ending does not
		/// bring the main window forward.
		/// </summary>
		public async Task HangupAndAnswer(string toAnswer)
		{
			if (_callViewModels.Count > 1)
			{
				Log.Debug("Hanging up other calls before answering");
				if (ActiveCallViewModel != null)
				{
					ActiveCallViewModel.WasHungUpToAnswerOtherCall = true;
				}
				await _ecapiCallInterface.HangupAndAnswer(toAnswer);
			}
			else
			{
				await _ecapiCallInterface.Answer(toAnswer);
			}
		}
		/// <summary>
		/// All tracked calls are hung up concurrently with hide set, and the method waits for all
		/// of them.
		/// </summary>
		public async Task HangupAll() {
			await Task.WhenAll(
				_callViewModels.Values.Select(c => _ecapiCallInterface.Hangup(c.CallId, hide: true))
			);
		}

		public override Task Post(DialAction action) => DialController.Post(action);

		public void Unsubscribe()
		{
			_superscriptionGuard?.Dispose();
			_superscriptionGuard = null;
			ActiveChatViewModel = null;
		}

		/// <summary>
		/// A null model drops the subscription. A different id subscribes before releasing the old
		/// guard. The same id keeps its guard. If Dispose ran during the await, the fresh guard is
		/// released, but the model is still recorded.
		/// </summary>
		public async Task Select(ChatViewModel model) {

			if (model == null) {
				_superscriptionGuard?.Dispose();
				_superscriptionGuard = null;
				ActiveChatViewModel = null;
				return;
			}

			if (model.Id != ActiveChatViewModel?.Id) {
				var guard = await Post (new SuperscribeAction { Id = model.Id });
				_superscriptionGuard?.Dispose();
				_superscriptionGuard = guard;
			}

			if (_disposed) {
				_superscriptionGuard.Dispose ();
				_superscriptionGuard = null;
			}

			ActiveChatViewModel = model;
		}

		/// <summary>
		/// A second call throws. _disposed is set first so that pending GetContactInfo or Select
		/// continuations release their guards. Clearing ActiveCallViewModel runs the handoff before
		/// the call view models are disposed.
		/// </summary>
		public void Dispose() {
			if (_disposed) {
				throw new InvalidOperationException("double dispose");
			}
			_disposed = true;
			CallWindowController.Dispose ();
			ActiveCallViewModel = null;
			_halfCallViewModel = null;
			_incomingCallViewModels.Clear();
			_superscriptionGuard?.Dispose();
			_superscriptionGuard = null;
			_contactInfoGuard?.Dispose();
			_contactInfoGuard = null;
			_ocrTimer?.Stop();
			_ocrTimer?.Dispose();
			_ocrTimer = null;
			Breeze2.Utils.Capabilities.CapabilitiesChanged -= Capabilities_CapabilitiesChanged;
			foreach (var c in _callViewModels.Values) {
				c.Dispose ();
			}
			_callViewModels.Clear ();
			GC.SuppressFinalize (this);
		}
			
		/// <summary>
		/// Null maps to null. Each call id gets one view model, built from the Call seen first and
		/// sharing the controller's attachment error view models. Later Call objects with the same
		/// id return that same instance.
		/// </summary>
		private CallViewModel GetCallViewModel(Call call)
		{
			if (call == null)
			{
				return null;
			}
			if (!_callViewModels.ContainsKey(call.Id))
			{
				var vm = new CallViewModel(call, this.Client, this)
				{
					AttachmentErrorViewModel = this.AttachmentErrorViewModel,
					SpecificAttachmentErrorViewModel = this.SpecificAttachmentErrorViewModel
				};
				_callViewModels.Add(call.Id, vm);
			}
			return _callViewModels[call.Id];
		}

		/// <summary>
		/// Each read builds a new command. The closed window's call and its consultation child are
		/// recorded, then every tracked call in the recorded list is hung up one after another.
		/// Ringing calls are skipped so closing a window does not reject an incoming call.
		/// </summary>
		public CyviVex.Common.AsyncCommand OnWindowClosed
		{
			get
			{
				return new CyviVex.Common.AsyncCommand(async (object arg) => {
					
					var vm = arg as CallViewModel ;
					if (vm != null)
					{
						_callIdsWithoutWindows.Add(vm.CallId);
						if (vm.ConsultManagementViewModel.ChildCallViewModel != null)
						{
							_callIdsWithoutWindows.Add(vm.ConsultManagementViewModel.ChildCallViewModel.CallId);	
						}
					}
					
					var cvmsWithoutWindows = _callViewModels.Where(kvp => _callIdsWithoutWindows.Contains(kvp.Key)).Select(kvp => kvp.Value);
					foreach (var cvm in cvmsWithoutWindows.ToList())
					{
						if (cvm.State == ECAPICallState.Ringing)
						{
							continue;
						}

						Log.Debug("Hanging up call due to call window closing");
						await _ecapiCallInterface.Hangup(cvm.CallId);
					}
				});
			}
		}

		public void ForwardCallUIEvent(Views.Call.CallUIEventArgs e) {
			CallWindowController.RaiseEvent(e);
		}

		/// <summary>
		/// Shows the requested window type and hides the other. For example, CallFloating hides
		/// Call and shows CallFloating. Floating is refused during the pre-meeting screen and
		/// expects an active call.
		/// </summary>
		public void ForegroundAndSwitchCallWindow(AppWindowType type)
		{
			var floating = type == AppWindowType.CallFloating;
			if (floating && ActiveCallViewModel.PreMeetingViewModel.PreMeetingScreen) {
				return;
			}
			
			CallWindowController.HideWindow (AppWindowType.Call, floating);
			CallWindowController.HideWindow (AppWindowType.CallFloating, !floating);
		}

		public void ShowShareScreenBorder (bool show, System.Windows.Forms.Screen screen = null)
		{
			if (ActiveCallViewModel != null)
			{
				ActiveCallViewModel.ScreenShareViewModel.HighlightedScreen = screen;
			}
			CallWindowController.ShareScreenBorderController.Toggle(show, screen);
		}

		public void OpenShareBar(bool show)
		{
			if (show)
			{
				CallWindowController.OpenWindow(AppWindowType.ShareBar, ActiveCallViewModel);
			}
			else
			{
				CallWindowController.CloseWindow(AppWindowType.ShareBar);
			}
		}

		/// <summary>
		/// The border shows only while sharing locally a WindowViewModel. Sharing anything else, or
		/// not sharing, hides it.
		/// </summary>
		public void RefreshShareBorder()
		{
			var show = SharingContent && ScreenShareViewModel.CurrentlySharedObject is WindowViewModel;
			CallWindowController.HideWindow(AppWindowType.ShareBorder, !show);
		}

		public bool OpenShareDialog(OpenShareDialogOptions opts)
		{
			return CallWindowController.OpenShareDialog(ScreenShareViewModel, opts.CallType, opts.CallId, opts.Position);
		}

		public void ShowWaitingToShareDialog(bool show)
		{
			if (show)
			{
				CallWindowController.OpenWindow(AppWindowType.WaitingToShareDialog, ActiveCallViewModel);
			}
			else
			{
				CallWindowController.CloseWindow(AppWindowType.WaitingToShareDialog);
			}
		}

		public override async Task Post(AnswerAction action) {
			await _ecapiCallInterface.Answer(action.CallId);
		}

		public override async Task Post(Actions.DialVVMAction action) {
			await _ecapiCallInterface.DialVVM();
		}

		/// <summary>
		/// With no calls, the exception is thrown immediately. Otherwise the first one is kept for
		/// UpdateOcrTimer, and later ones are dropped while one is stored.
		/// </summary>
		public override async Task Post(OcrAction action)
		{
			if (_callViewModels.Count == 0)
			{
				throw action.Ocr;
			}
			if (_delayedException == null)
			{
				_delayedException = action.Ocr;
			}
		}

		public override async Task Post(RefreshShareBorderAction action)
		{
			RefreshShareBorder();
		}

		public override async Task Post(OpenShareBarAction action)
		{
			OpenShareBar(action.Open);
		}
	}
}

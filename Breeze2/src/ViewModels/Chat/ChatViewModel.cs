/*
 * Builds the view model for one conversation. It owns a member cache that it shares with the
 * action and chat-disabled view models. It picks a duologue or group pair of header and detail
 * models from the conversation type, and leaves both null when the type is unknown. Each incoming
 * conversation state goes to the cache first and then to every child model in parallel. The
 * details flag is copied from the conversation controller into this model and then into the
 * header.
 */
using System;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Chat
{
    public class ChatViewModel : EcapiViewModel<ConversationState>, IDisposable
    {
        public string Id { get; }

        public ImConversationType? Type { get; }
        
        public HeaderViewModel HeaderViewModel { get; }

        public EcapiViewModel<ConversationState> DetailViewModel { get; }

        public ActionViewModel ActionViewModel { get; }
        
        public ChatDisabledViewModel ChatDisabledViewModel { get; }

        public MemberCache MemberCache { get; }

        public ChatViewModel(IEcapiClient client, IConversationController conversationController, string conversationId,
            ImConversationType? conversationType) : base(client)
        {
            Id = conversationId;
            Type = conversationType;

            // Created before the child view models because the action, chat-disabled and group
            // models all receive this same instance.
            MemberCache = new MemberCache(conversationId, new EcapiChatInterface(client));
            ActionViewModel = new ActionViewModel(client, conversationId, MemberCache);
            ChatDisabledViewModel = new ChatDisabledViewModel(client, conversationController, conversationId, MemberCache);

            // When no type is given, HeaderViewModel and DetailViewModel stay null, so both the
            // ShowDetails handler and ConsumeStateImpl test for null.
            if (!Type.HasValue)
            {
            }
            else if (Type == ImConversationType.Duologue)
            {
                HeaderViewModel = new DuologueHeaderViewModel(client, conversationId, conversationController);
                DetailViewModel = new DuologueDetailViewModel(client, conversationId, conversationController);
            }
            else if (Type == ImConversationType.Group)
            {
                HeaderViewModel = new GroupHeaderViewModel(client, conversationId, MemberCache, conversationController);
                DetailViewModel = new GroupDetailViewModel(client, conversationId, MemberCache, conversationController);
            }

            // Each time the controller reports a ShowDetails change, the value is copied here and
            // then on to the header, if there is one.
            Subscribe(conversationController, nameof(conversationController.ShowDetails), () =>
            {
                ShowDetails = conversationController.ShowDetails;
                if (HeaderViewModel != null)
                {
                    HeaderViewModel.ShowDetails = ShowDetails;
                }
            });
        }

        private bool _showDetails;

        public bool ShowDetails 
        { 
            get => _showDetails;
            private set 
            { 
                if (_showDetails == value)
                    return;
                _showDetails = value;
                Changed(nameof(ShowDetails));
            }
        }

        private bool _disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;

            // Only the action and chat-disabled models are disposed here, and _disposed turns any
            // second call into a no-op.
            if (disposing)
            {
                ActionViewModel.Dispose();
                ChatDisabledViewModel.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override async Task ConsumeStateImpl(ConversationState state)
        {
            // States whose ChangeSeq is not greater than Counter are ignored: with Counter at 5, a
            // state of 5 is skipped, while a state of 7 is processed and moves Counter to 7.
            if (state.ChangeSeq > Counter)
            {
                // The cache is awaited before the fan-out so that models reading members from it
                // see this state's members.
                await MemberCache.ConsumeState(state);
                await Task.WhenAll(
                    ActionViewModel            .ConsumeState(state),
                    ChatDisabledViewModel      .ConsumeState(state),
                    DetailViewModel?   .ConsumeState(state) ?? Task.CompletedTask,
                    HeaderViewModel?   .ConsumeState(state)            ?? Task.CompletedTask
                );

                // Counter moves only after every child finishes; if one throws, Counter stays put
                // and the same sequence is applied again next time.
                Counter = state.ChangeSeq;
            }
        }
    }
}

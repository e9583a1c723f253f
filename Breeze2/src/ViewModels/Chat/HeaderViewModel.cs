/*
 * Abstract base for conversation header view models. It keeps the conversation ID and the
 * controller, uses that controller also as the receiver for posted actions, and creates its own
 * chat interface from the client. Subclasses set the title, subtitle key, avatar and favourite
 * flag through protected setters, and each setter raises a notification only when the value
 * actually changes.
 */
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using CyviVex.Common;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Chat
{
    public abstract class HeaderViewModel : EcapiViewModel<ConversationState>
    {
        protected readonly string _conversationId;
        protected readonly IConversationController _conversationController;
        protected readonly IEcapiChatInterface _ecapiChatInterface;
        protected readonly IActionReceiver _actionReceiver;

        protected HeaderViewModel(
            IEcapiClient client,
            string conversationId,
            IConversationController conversationController) : base(client)
        {
            _conversationId = conversationId;
            _conversationController = conversationController;

            _ecapiChatInterface = new EcapiChatInterface(client);
            // The same controller object serves as the action receiver that subclasses post dial
            // actions to.
            _actionReceiver = conversationController;
        }

        #region Text
        private string _title;

        public string Title
        {
            get => _title;
            protected set
            {
                // Static string.Equals is ordinal, so only an exact match skips the notification.
                if (string.Equals(_title, value))
                    return;
                _title = value;
                Changed();
            }
        }

        private string _subtitleL10NKey;

        public string SubtitleL10nKey
        {
            get => _subtitleL10NKey;
            protected set
            {
                if (_subtitleL10NKey == value)
                    return;

                _subtitleL10NKey = value;
                Changed();
            }
        }
        #endregion Text

        #region Avatar
        private AvatarViewModel _avatarViewModel;

        public AvatarViewModel AvatarViewModel
        {
            get => _avatarViewModel;
            protected set
            {
                if (Equals(_avatarViewModel, value))
                    return;
                _avatarViewModel = value;
                Changed();
            }
        }
        #endregion Avatar

        private bool _isFavourite;

        public bool IsFavourite
        {
            get => _isFavourite;
            protected set
            {
                if (_isFavourite == value)
                    return;
                _isFavourite = value;
                Changed();
            }
        }

        /// <summary>
        /// Returns a new command on each get, and picks remove or add from the cached IsFavourite,
        /// which subclasses update from fetched details.
        /// </summary>
        public ICommand FavouriteCommand => new AsyncCommand(async _ =>
        {
            if (IsFavourite)
            {
                await _ecapiChatInterface.RemoveFavourite(_conversationId);
            }
            else
            {
                await _ecapiChatInterface.AddFavourite(_conversationId);
            }
        });

        private bool _showDetails;
        /// <summary>
        /// Public setter, written by the owning ChatViewModel whenever the controller's details
        /// flag changes.
        /// </summary>
        public bool ShowDetails { get => _showDetails; set { if (_showDetails == value) return; _showDetails = value; Changed(); } }
    }
}

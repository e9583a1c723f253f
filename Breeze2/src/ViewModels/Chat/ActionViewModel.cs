/*
 * Backs a conversation's compose area: the typed message, an optional attachment and an optional
 * reply target, plus whether they may be sent. Edits to any of the three mark a draft as dirty.
 * That starts a five-second DispatcherTimer whose tick saves the draft through the chat interface
 * and then clears the flag. CountCodePoints must run after the text changes, because it alone
 * refreshes MessageTrimmed and the over-length count, which SendMessageCommand sends and checks.
 * State updates from the base class fetch conversation details; these set the send permissions
 * and, the first time they arrive, load the stored draft into the fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Breeze2.Controller.ECAPI;

using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Microsoft.Win32;
using Serilog;
using System.Diagnostics;

namespace Breeze2.ViewModels.Chat
{
    public class ActionViewModel : EcapiViewModel<ConversationState>, IDisposable
    {
        private readonly string _conversationId;
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly MemberCache _memberCache;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ConversationDetails _details = null;

        /// <summary>
        /// Replacing the details re-raises the permission properties and the send command, so
        /// bindings re-evaluate CanExecute.
        /// </summary>
        private ConversationDetails Details
        {
            get { return _details; }
            set
            {
                if (object.Equals(_details, value)) return;
                _details = value;
                Changed("CanSendMessages");
                Changed("CanSendAttachments");
                Changed("SendMessageCommand");
                Changed();
            }
        }

        /// <summary>
        /// Set once the first non-null details have loaded the stored draft, so later state updates
        /// never overwrite the user's edits with it.
        /// </summary>
        private bool _appliedDraft = false;

        private bool _disposed = false;

        public ActionViewModel(IEcapiClient client, string conversationId, MemberCache memberCache)
            : base(client)
        {
            _conversationId = conversationId;
            _ecapiChatInterface = new EcapiChatInterface(client);
            _memberCache = memberCache;
            // Field initializers run before this constructor body, so _timer already exists when
            // the handler is attached.
            _timer.Tick += DraftTimerElapsed;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _shouldSaveDraft;

        /// <summary>
        /// The setter only acts on a real change, so repeated edits while dirty do not restart the
        /// timer: a save happens about five seconds after the first unsaved edit, not after the
        /// last keystroke.
        /// </summary>
        private bool ShouldSaveDraft
        {
            get { return _shouldSaveDraft; }
            set
            {
                if (_shouldSaveDraft == value) return;
                _shouldSaveDraft = value;
                OnShouldSaveDraftChanged();
                Changed();
            }
        }

        public void OnShouldSaveDraftChanged()
        {
            if(ShouldSaveDraft)
            {
                _timer.Start();
            }
            else
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// Event handlers must return void, so the save is awaited inside an async void handler.
        /// </summary>
        private async void DraftTimerElapsed(object sender, EventArgs e)
        {
            await SaveDraft();
        }

        public async Task SaveDraft()
        {
            if (ShouldSaveDraft)
            {
                // Caps the stored draft text at 16000 UTF-16 units; for example, 20000 typed
                // characters save only the first 16000.
                var message = Message.Substring(0, Math.Min(Message.Length, 16000));
                // With no attachment or reply, the path and reply index are passed as null and the
                // remove flag as false.
                await _ecapiChatInterface.SaveDraft(_conversationId, message, AttachmentViewModel?.Path,
                    AttachmentViewModel?.RemoveIfUnsent ?? false, MessageReply?.Index);
                // Clearing the flag stops the timer through OnShouldSaveDraftChanged; if the save
                // throws, this line is skipped and the flag stays set.
                ShouldSaveDraft = false;
            }
        }

        /// <summary>
        /// Starts at construction time, so a TypingNow call within 1.5 s of creating this model
        /// sends nothing.
        /// </summary>
        private DateTime _lastSetTyping = DateTime.UtcNow;

        public async Task TypingNow()
        {
            DateTime now = DateTime.UtcNow;
            TimeSpan delta = now - _lastSetTyping;
            // Throttles typing notifications to one per 1.5 s: for calls 0.8 s and 1.6 s after the
            // last one sent, only the 1.6 s call goes out and becomes the new reference time.
            if (delta.TotalMilliseconds > 1500)
            {
                _lastSetTyping = now;
                await _ecapiChatInterface.SetTyping(_conversationId);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _messageTrimmed;
        /// <summary>
        /// Refreshed only by CountCodePointsInternal, not by the Message setter, so it can lag
        /// behind Message until a count runs; the send command sends this value and tests it in
        /// CanExecute.
        /// </summary>
        public string MessageTrimmed
        {
            get { return _messageTrimmed; }
            private set
            {
                if (string.Equals(_messageTrimmed, value, StringComparison.Ordinal)) return;
                _messageTrimmed = value;
                Changed("SendMessageCommand");
                Changed();
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _message = string.Empty;

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal)) return;
                _message = value;
                // Any text change, including the clear done when sending, marks the draft as
                // dirty.
                OnMessageChanged();
                Changed();
            }
        }

        public void OnMessageChanged()
        {
            ShouldSaveDraft = true;
        }


        /// <summary>
        /// Incremented for each count; a finished count whose number no longer matches is stale and
        /// its result is dropped.
        /// </summary>
        private int _countGeneration;

        public async Task CountCodePoints()
        {
            // If two counts start quickly, say 1 and 2, and count 1 finishes after count 2 began,
            // it returns early; CalculatingMessageCodePoints stays true until count 2 publishes
            // its result.
            var generation = ++_countGeneration;
            CalculatingMessageCodePoints = true;
            // The counting runs on the thread pool, and the continuation resumes after it
            // completes.
            var overLength = await Task.Run(() => CountCodePointsInternal());
            if (generation != _countGeneration) return;
            CodePointsOverLength = overLength;
            CalculatingMessageCodePoints = false;
        }

        /// <summary>
        /// Messages with more code points than this cannot be sent.
        /// </summary>
        const int MaxCodePoints = 4000;

        public int CountCodePointsInternal()
        {
            // Most messages will fit in 4kb, the maximum length if each character is 4 bytes.
            // Checking the length (in bytes) allows us to skip finding and accurately counting codepoints.
            string TrimmedMessage = Message.Trim();
            MessageTrimmed = TrimmedMessage;
            // A string of N UTF-16 units holds at most N code points, so any trimmed text of 1000
            // units or fewer is under the limit and is not encoded.
            if (TrimmedMessage.Length * 4 <= MaxCodePoints)
            {
                return 0;
            }

            // UTF-32 uses exactly four bytes per code point, so bytes / 4 counts surrogate pairs
            // once; for example, 4005 code points give 16020 bytes, 4005 points and a result of 5.
            int bytes = Encoding.UTF32.GetByteCount(TrimmedMessage);
            int points = bytes / 4;
            if (points <= MaxCodePoints)
            {
                return 0;
            }

            return points - MaxCodePoints;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _codePointsOverLength;
        public int CodePointsOverLength
        {
            get { return _codePointsOverLength; }
            private set
            {
                if (_codePointsOverLength == value) return;
                _codePointsOverLength = value;
                // Re-raises the sendable flag and the send command, whose CanExecute depends on
                // it.
                Changed("MessageLengthSendable");
                Changed("SendMessageCommand");
                OnCodePointsOverLengthChanged();
                Changed();
            }
        }

        public void OnCodePointsOverLengthChanged()
        {
            // One code point over uses the singular key; every other count, 0 included, uses the
            // plural key with the count supplied as its value.
            if (CodePointsOverLength == 1)
            {
                MessageTooLongL10nKey = "messages_send_too_long";
            }
            else
            {
                SetL10nValues("messages_send_too_long_plural", CodePointsOverLength);
                MessageTooLongL10nKey = "messages_send_too_long_plural";
            }
        }

        public bool MessageLengthSendable => CodePointsOverLength == 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _messageTooLongL10nKey;

        public string MessageTooLongL10nKey
        {
            get { return _messageTooLongL10nKey; }
            private set
            {
                if (string.Equals(_messageTooLongL10nKey, value, StringComparison.Ordinal)) return;
                _messageTooLongL10nKey = value;
                Changed();
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _calculatingMessageCodePoints = false;
        /// <summary>
        /// True from the start of a count until the newest count publishes, and the send command is
        /// disabled meanwhile.
        /// </summary>
        public bool CalculatingMessageCodePoints
        {
            get { return _calculatingMessageCodePoints; }
            set
            {
                if (_calculatingMessageCodePoints == value) return;
                _calculatingMessageCodePoints = value;
                Changed("SendMessageCommand");
                Changed();
            }
        }

        public bool CanSendMessages
        {
            get
            {
                var d = Details;
                // With no details loaded, nothing can be sent.
                return d != null && d.PermittedActions.HasFlag(ImPermittedActions.SendMessage);
            }
        }

        public bool CanSendAttachments
        {
            get
            {
                var d = Details;
                // Attachments need both the message permission flag and the attachment permission
                // flag.
                return CanSendMessages && d != null && d.PermittedActions.HasFlag(ImPermittedActions.SendAttachmentMessage);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AttachmentViewModel _attachmentViewModel;

        public AttachmentViewModel AttachmentViewModel
        {
            get { return _attachmentViewModel; }
            // Replacing or clearing the attachment disposes the previous view model, so callers
            // must not keep using the old instance.
            set
            {
                if (object.Equals(_attachmentViewModel, value)) return;
                var oldValue = AttachmentViewModel;
                _attachmentViewModel = value;
                Changed("HaveAttachment");
                Changed("SendMessageCommand");
                var newValue = AttachmentViewModel;
                OnAttachmentViewModelChanged(oldValue, newValue);
                Changed();
            }
        }

        public void OnAttachmentViewModelChanged(object oldVM, object newVM)
        {
            if (oldVM is AttachmentViewModel av)
                av.Dispose();
        }

        public bool HaveAttachment => AttachmentViewModel != null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MessageReplyViewModel _messageReply;

        /// <summary>
        /// Holds the message being replied to; its Index is what gets sent and saved with drafts.
        /// </summary>
        public MessageReplyViewModel MessageReply
        {
            get { return _messageReply; }
            private set
            {
                if (object.Equals(_messageReply, value)) return;
                _messageReply = value;
                Changed("CancelReplyMessageCommand");
                Changed();
            }
        }

        public async Task CreateAttachment(Image image)
        {
            // unfortunately the ECAPI SDK doesn't tell us the details of supported attachment types,
            // but png is supported and never realistically a video or other weird format only available on Linux,
            // so we can just about guarantee our default attachment type is always generally supported
            var extension = "png";
            // Reserves a storage path for a new PNG; a null or empty result ends the call without
            // creating an attachment.
            var path = await _ecapiChatInterface.ReservePath(extension);
            if (string.IsNullOrEmpty(path))
            {
                Log.Warning("Failed to get reasonable path in store");
                return;
            }
            try
            {
                // GDI+ reports save failures as ExternalException, which is logged and ends the
                // attempt.
                image.Save(path);
            }
            catch (ExternalException e)
            {
                Log.Warning("Failed to save image: " + e.Message);
                return;
            }
            // Generated images pass true here, and this flag round-trips through drafts as
            // RemoveIfUnsent; files picked by the user pass false.
            AttachmentViewModel = new AttachmentViewModel(path, true);
        }

        public async Task CreateAttachment(BitmapSource image)
        {
            // unfortunately the ECAPI SDK doesn't tell us the details of supported attachment types,
            // but png is supported and never realistically a video or other weird format only available on Linux,
            // so we can just about guarantee our default attachment type is always generally supported
            var extension = "png";
            var path = await _ecapiChatInterface.ReservePath(extension);
            if (string.IsNullOrEmpty(path))
            {
                Log.Warning("Failed to get reasonable path in store");
                return;
            }
            // FileMode.Truncate opens an existing file and empties it, so the reserved path must
            // already exist, or FileStream throws and no attachment is set.
            using (var fileStream = new FileStream(path, FileMode.Truncate))
            {
                var enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(image));
                enc.Save(fileStream);
            }
            AttachmentViewModel = new AttachmentViewModel(path, true);
        }

        private ImMember GetSender(ImMessage msg)
        {
            // Only plaintext messages carry an Origin; other kinds get a reply with a null sender.
            if (!(msg is PlaintextMessage pm)) return null;
            return ((Collection<ImMember>)_memberCache)[pm.Origin];
        }

        /// <summary>
        /// Changing the reply target marks the draft as dirty so the new target is saved.
        /// </summary>
        public void SetReply(ImMessage msg)
        {
            var sender = GetSender(msg);
            MessageReply = new MessageReplyViewModel(msg, sender);
            ShouldSaveDraft = true;
        }

        public ICommand CancelReplyMessageCommand
        {
            get
            {
                // A new command is built on every read; the draft is marked dirty only when a
                // reply was actually removed.
                return new BasicCommand(_ =>
                {
                    if(MessageReply != null)
                    {
                        ShouldSaveDraft = true;
                    }
                    MessageReply = null;
                });
            }
        }

        /// <summary>
        /// Returns a new command on each read; raising "SendMessageCommand" makes bindings fetch a
        /// fresh one, which re-runs the CanExecute predicate.
        /// </summary>
        public ICommand SendMessageCommand
        {
            get
            {
                // CanExecute: nothing sends while a count runs or the text is too long; with an
                // attachment the text may be empty, and without one the trimmed text must be
                // non-empty, each case needing its own permission.
                return new AsyncCommand(async _ =>
                {
                    // Text and reply are captured, then the compose fields are cleared before the
                    // send is awaited, so typing during the send starts a fresh message.
                    string text = MessageTrimmed;
                    Message = string.Empty;
                    await _ecapiChatInterface.UnsetTyping();
                    var reply = MessageReply?.Index;
                    var replyViewModel = MessageReply;
                    MessageReply = null;
                    var path = AttachmentViewModel?.Path;
                    var mimeType = AttachmentViewModel?.MimeType;
                    try
                    {
                        if (AttachmentViewModel != null)
                        {
                            // Width and height are sent only when the attachment's metadata checks
                            // out; otherwise null goes for both.
                            if (AttachmentViewModel.MetadataSane)
                            {
                                var w = AttachmentViewModel.Width;
                                var h = AttachmentViewModel.Height;
                                await _ecapiChatInterface.SendAttachment(_conversationId, text, path, mimeType, w, h, reply);
                            }
                            else
                            {
                                await _ecapiChatInterface.SendAttachment(_conversationId, text, path, mimeType, null, null, reply);
                            }

                            // Marked as sent before it is cleared, because clearing disposes it.
                            AttachmentViewModel.AttachmentWasSent = true;
                            AttachmentViewModel = null;
                        }
                        else
                        {
                            await _ecapiChatInterface.SendMessage(_conversationId, text, reply);
                        }
                    }
                    catch(Exception e)
                    {
                        var hasAttachment = path != null ? " (w/ attachment)" : "";
                        var hasReply = reply.HasValue ? " (w/ reply)" : "";
                        Log.Warning("Failed to send message" + hasAttachment + hasReply + ": " + e.Message);
                        // On failure, the old text and reply come back only if the user has not
                        // typed new text or chosen a new reply meanwhile; the attachment is
                        // cleared only after success, so it stays.
                        if (string.IsNullOrEmpty(Message)) Message = text;
                        if (MessageReply == null) MessageReply = replyViewModel;
                    }
                }, a => (!CalculatingMessageCodePoints && MessageLengthSendable) &&
                   (AttachmentViewModel != null
                        ? (CanSendAttachments && HaveAttachment)
                        : (CanSendMessages && (MessageTrimmed?.Length ?? 0) > 0)));
            }
        }

        // Clicking the 'remove attachment' button
        public ICommand ForgetAttachmentCommand
        {
            get
            {
                return new BasicCommand(_ => { AttachmentViewModel = null; });
            }
        }

        // Clicking the 'add file' button
        public ICommand FindAttachmentCommand
        {
            get
            {
                return new BasicCommand(_ =>
                {
                    // Only a true result from ShowDialog attaches the file, with the flag that
                    // generated images set to true passed as false.
                    OpenFileDialog ofd = new OpenFileDialog();
                    if (ofd.ShowDialog() == true)
                    {
                        AttachmentViewModel = new AttachmentViewModel(ofd.FileName, false);
                    }
                });
            }
        }

        private void ApplyDraft(ConversationDraft draft)
        {
            if(draft == null)
            {
                return;
            }
            // A null draft message becomes empty text.
            Message = draft.Message ?? "";
            var file = draft.AttachmentPath;
            // The attachment is restored only if its file still exists on disk.
            if (file != null && File.Exists(file))
            {
                AttachmentViewModel = new AttachmentViewModel(file, draft.RemoveAttachmentIfUnsent);
            }
            var reply = draft.Reply;
            if (reply != null)
            {
                SetReply(reply);
            }
            // Setting the fields above marked the draft as dirty; clearing the flag here stops a
            // freshly loaded draft from being saved back.
            ShouldSaveDraft = false;
        }


        protected override async Task ConsumeStateImpl(ConversationState state)
        {
            // State changes should always increase it, but this way we can't miss changes
            if (state.ChangeSeq > Counter)
            {
                // Details are fetched only for a newer sequence number; a null result disables
                // sending and leaves the draft for a later update to apply.
                Details = await _ecapiChatInterface.ConversationsDetails(_conversationId);
                if (Details != null && !_appliedDraft)
                {
                    ApplyDraft(Details.Draft);
                    _appliedDraft = true;
                }
                // Recording the sequence after the fetch means any later update with an equal or
                // lower number is ignored.
                Counter = state.ChangeSeq;
            }
        }

        /// <summary>
        /// Created disabled with a five-second interval; only ShouldSaveDraft starts and stops it.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer
        {
            IsEnabled = false,
            Interval = TimeSpan.FromSeconds(5),
        };

        public void Dispose()
        {
            if (!_disposed)
            {
                // Detaching the handler keeps later ticks from saving drafts through this
                // instance.
                _timer.Tick -= DraftTimerElapsed;
                GC.SuppressFinalize(this);
                _disposed = true;
            }
        }
    }
}

/*
 * Holds one conversation's members keyed by member index and keeps them current from conversation
 * states. Each newer state asks the chat interface for members changed since the last stored
 * sequence. It sanitises their names, merges them in place, then records the new sequence, which
 * the group header also logs when a lookup misses.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using Breeze2.Utils;
using CyviVex.Common;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Chat
{
    public class MemberCache : IndexedCollection<ImMember, int>, IStateConsumer<ConversationState>
    {
        private readonly string _conversationId;
        private readonly IEcapiChatInterface _ecapiInterface;

        private long? changeSeq;
        public long? ChangeSeq
        {
            get => changeSeq;
            private set
            {
                if (Nullable.Equals(changeSeq, value)) return;
                changeSeq = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChangeSeq)));
            }
        }

        public MemberCache(string conversationId, IEcapiChatInterface ecapiInterface) 
            : base(member => member.Index)
        {
            _conversationId = conversationId;
            _ecapiInterface = ecapiInterface;
        }

        /// <summary>
        /// The first call passes a null sequence. For example, with the cache at 10 a state of 12
        /// fetches with 10 and then stores 12, while a second state of 12 fetches nothing.
        /// </summary>
        public async Task ConsumeState(ConversationState state)
        {
            if (ChangeSeq == null || state.ChangeSeq > ChangeSeq)
            {
                var members = await _ecapiInterface.Members(_conversationId, ChangeSeq);
                if (members.Count > 0)
                {
                    foreach(var member in members)
                    {
                        // Names are sanitised before merging, so every name read from the cache
                        // has passed through Sanitise.
                        member.Name = member.Name.Sanitise();
                    }
                    UpdateInPlace(members);
                }
                // Recorded even when no members came back, so an empty reply still counts as
                // caught up.
                ChangeSeq = state.ChangeSeq;
            }   
        }
    }
}

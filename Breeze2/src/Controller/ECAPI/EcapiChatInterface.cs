/*
 * Turns conversation and messaging operations into typed request objects and sends them through
 * the one IEcapiClient given to the constructor. Errors are logged rather than thrown: commands
 * get back an Error value that is checked with ?. before logging, and queries return the payload,
 * an empty value or null on failure. The list queries page through results in fixed-size batches
 * until a short batch arrives, and append each batch to one growing list. Titles and member names
 * that come back are passed through Sanitise before they reach the caller. Nothing is cached here;
 * the client alone is told, per request, whether caching is allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Breeze2.Utils;
using Serilog;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Breeze2.Controller.ECAPI {
    /// <summary>
    /// Keeps no state beyond the client, so one instance can serve concurrent calls as far as the
    /// client allows it.
    /// </summary>
    public class EcapiChatInterface : IEcapiChatInterface {
        /// <summary>
        /// Every method routes through this client; the untyped Request overload returns an Error
        /// that is null on success, the generic one an EcapiResponse carrying Error and Response.
        /// </summary>
        private readonly IEcapiClient _ecapiClient;

        public EcapiChatInterface(IEcapiClient client) {
            _ecapiClient = client;
        }

        /// <summary>
        /// Returns the new conversation id from the response; on failure the error is logged and
        /// whatever Response holds, likely null, is returned.
        /// </summary>
        public async Task<string> NewGroup() {
            var response = await _ecapiClient.Request<string>(new ImCreateGroupRequest());
            response.Error?.Log();

            return response.Response;
        }

        /// <summary>
        /// Chooses the target by priority: a number wins over a user uid, which wins over an email.
        /// For example, passing both userUid "u1" and email "a@b" sends a by-uid request and
        /// ignores the email. startHidden is only sent on the uid path.
        /// </summary>
        public async Task<string> NewDuologue(string userUid = null, ECAPINumber ecapiNumber = null, string email = null, bool startHidden = false) {
            EcapiResponse<string> response;
            if (ecapiNumber != null) {
                response = await _ecapiClient.Request<string>(new ImCreateDuologueByAddressRequest {
                    Number = ecapiNumber
                });
            } else if (!string.IsNullOrEmpty(userUid)) {
                response = await _ecapiClient.Request<string>(new ImCreateDuologueRequest {
                    UserUid = userUid,
                    StartHidden = startHidden
                });
            } else if (!string.IsNullOrEmpty(email)) {
                response = await _ecapiClient.Request<string>(new ImCreateDuologueByAddressRequest {
                    Email = email
                });
            } else {
                // Reached only when number is null and both uid and email are null or empty.
                throw new ArgumentException("userUID, number and email all empty");
            }

            response.Error?.Log();
            return response.Response;
        }

        /// <summary>
        /// Sends the title and description first, then commits; the order matters because the
        /// commit is only attempted once the properties were accepted.
        /// </summary>
        public async Task Commit(string convId, string title, string description) {
            var response = await _ecapiClient.Request(new ImSetPropertiesRequest {
                ConvId = convId,
                Title = title,
                Description = description
            });

            response?.Log();

            // A non-null Error means the property update failed, so the commit is skipped and only
            // the first error is logged.
            if (response == null) {
                response = await _ecapiClient.Request(new ImCommitRequest {
                    ConvId = convId
                });

                response?.Log();
            }
        }

        /// <summary>
        /// Pages through a canned search 25 items at a time, optionally capped by maxResults.
        /// Returns null when any batch errors, returns no body, or reports a different search
        /// sequence than the first batch, so partial results are dropped in all these cases.
        /// </summary>
        public async Task<ImSearchResultsWrapper<T>> CannedConversationSearch<T>(ImCannedSearchType type, long? searchSequence = null, int? maxResults = null) where T : SearchItem {
            // The wrapper type is picked from T: ConversationSearchItem yields
            // ImCannedSearchResult, any other SearchItem yields ImRecentCallsSearchResult.
            ImSearchResultsWrapper<T> ret = typeof(T) == typeof(ConversationSearchItem) ? new ImCannedSearchResult() as ImSearchResultsWrapper<T> : new ImRecentCallsSearchResult() as ImSearchResultsWrapper<T>;
            ret.Results = new List<T>();

            // -1 marks that no batch has been received yet, so the first batch's sequence is
            // accepted without comparison.
            long currentSequence = -1;
            int returned;
            do {
                returned = ret.Results.Count;
                
                // Starts after the last item's Index rather than at the list count, so gaps in
                // server indices do not cause repeats. An empty list starts at 0.
                int start = returned > 0 ? ret.Results[returned - 1].Index + 1 : 0;

                int batchSize = 25;
                // Shrinks the last batch to fit the cap. With maxResults 60: batches of 25, 25,
                // then 10; the short batch ends the loop. With maxResults 50 the third pass
                // computes 0 and breaks.
                if (maxResults.HasValue && maxResults.Value < ret.Results.Count + 25) {
                    batchSize = maxResults.Value - ret.Results.Count;
                }

                // Also covers maxResults 0, which stops before any request and returns an empty
                // wrapper.
                if (batchSize == 0) {
                    break;
                }
                
                var request = new ImCannedSearchRequest {
                    Type = type,
                    Count = batchSize,
                    Start = start
                };
                if (searchSequence.HasValue) {
                    request.SearchSequence = searchSequence;
                }

                // Marked cachable so the client may serve repeated searches without a round trip.
                EcapiResponse<ImSearchResultsWrapper<T>> t =
                    await _ecapiClient.Request<ImSearchResultsWrapper<T>>(request,
                        new EcapiRequestOptions {
                            Cachable = true
                        });
                // The whole search is abandoned on the first error, even if earlier batches
                // succeeded.
                if (t.Error != null) {
                    t.Error.Log();
                    return null;
                }

                var res = t.Response;
                if (res == null) {
                    Log.Debug("im_search results were null");
                    return null;
                }
                
                // If the server's search sequence changes between batches, later start indices
                // would refer to a different result set, so the partial results are discarded
                // instead of being mixed.
                if (currentSequence != -1 && currentSequence != res.SearchSequence) {
                    Log.Debug($"Aborting {type} CannedConversationSearch as search sequence changed ({currentSequence} => {res.SearchSequence})");
                    return null;
                }
                currentSequence = res.SearchSequence;
                ret.Results.AddRange(res.Results);
                // Totals, sequence and the Initialised flag are overwritten each batch, so the
                // wrapper reports the last batch's values.
                ret.TotalEntries = res.TotalEntries;
                ret.SearchSequence = res.SearchSequence;
                ret.Initialised = res.Initialised;
                
                // Only a full batch of 25 continues the loop; a shortened final batch or a short
                // server page ends it.
                returned = res.Results.Count;
            } while (returned == 25);

            return ret;
        }

        /// <summary>
        /// Cachable lookup of one conversation; returns null when the response has no body.
        /// </summary>
        public async Task<ConversationDetails> ConversationsDetails(string convId) {
            EcapiResponse<ConversationDetails> response =
                await _ecapiClient.Request<ConversationDetails>(new ImDetailRequest {ConvId = convId}, new EcapiRequestOptions {Cachable=true});
            response.Error?.Log();

            var title = response.Response?.Title;
            // The title is sanitised in place on the returned object, so the caller never sees the
            // raw title.
            if (title != null) {
                response.Response.Title = title.Sanitise();
            }

            return response.Response;
        }

        /// <summary>
        /// Fetches count messages from start; returns an empty list rather than null on failure, so
        /// callers can iterate directly.
        /// </summary>
        public async Task<List<ImMessage>> Messages(string convId, int start, int count) {
            EcapiResponse<Results<ImMessage>> response = await _ecapiClient.Request<Results<ImMessage>>(new ImMessagesRequest {
                ConvId = convId,
                Start = start,
                Count = count
            });

            response.Error?.Log();

            return response.Response?.Values ?? new List<ImMessage>();
        }

        /// <summary>
        /// The response is an Error, null on success; only failures are logged.
        /// </summary>
        public async Task ExtendMessageRange(string convId) {
            var response =
                await _ecapiClient.Request(new ImExtendMessagesRequest {
                    ConversationId = convId
                });

            response?.Log();
        }

        /// <summary>
        /// Pages members 20 at a time, continuing after the last member's Index. An error or empty
        /// body leaves membersReturned at 0, ending the loop and returning what was gathered so far
        /// rather than null.
        /// </summary>
        public async Task<List<ImMember>> Members(string convId, long? changeSeq = null) {
            var ret = new List<ImMember>();

            int membersReturned;
            do {
                membersReturned = 0;

                var request = new ImMembersRequest {
                    ConvId = convId,
                    Count = 20,
                    Start = ret.Count > 0 ? ret[ret.Count - 1].Index + 1 : 0
                };

                // changeSeq is sent only when given, so requests without it omit the field.
                if (changeSeq.HasValue) {
                    request.ChangeSeq = changeSeq.Value;
                }

                EcapiResponse<Results<ImMember>> response = await _ecapiClient.Request<Results<ImMember>>(request, new EcapiRequestOptions { Cachable = true });

                response.Error?.Log();
                if (response.Response != null) {
                    ret.AddRange(response.Response.Values);

                    membersReturned = response.Response.Values.Count;
                }
            } while (membersReturned == 20);

            // Names are sanitised once after paging, over the complete list.
            foreach (var member in ret) {
                member.Name = member.Name.Sanitise();
            }

            return ret;
        }

        /// <summary>
        /// Records how far the conversation has been read, as a message index.
        /// </summary>
        public async Task SetReadIndex(string convId, int index) {
            var response =
                await _ecapiClient.Request(new ImSetPropertiesRequest {
                    ConvId = convId,
                    ReadIndex = index
                });

            response?.Log();
        }

        /// <summary>
        /// Only fields that were supplied are sent, leaving the others unchanged on the server.
        /// </summary>
        public async Task EditGroup(string convId, string title, string description) {
            var props = new ImSetPropertiesRequest {
                ConvId = convId
            };

            // An empty title is treated like null and not sent, so a group title cannot be cleared
            // here.
            if (!string.IsNullOrEmpty(title)) {
                props.Title = title;
            }

            // Unlike the title, an empty description is sent, which lets the caller clear it; only
            // null leaves it unchanged.
            if (description != null) {
                props.Description = description;
            }

            var response = await _ecapiClient.Request(props);

            response?.Log();
        }

        /// <summary>
        /// Asks for a storage path with the given extension. Returns an empty string on error, so
        /// callers test for emptiness rather than null.
        /// </summary>
        public async Task<string> ReservePath(string extension) {
            var opts = new EcapiRequestOptions {SanitiseResponse = true};

            EcapiResponse<string> res = await _ecapiClient.Request<string>(new ImStoreReservePathRequest {Extension = extension}, opts);
            res.Error?.Log();

            return res.Error != null ? string.Empty : res.Response;
        }

        /// <summary>
        /// The log label is built from the conversation and reply index, e.g. "message in c1 (in
        /// reply to 7)".
        /// </summary>
        public async Task SendMessage(string convId, string message, int? reply = null) {
            string asReply = reply.HasValue ? $" (in reply to {reply.Value})" : "";

            var opts = new EcapiRequestOptions {LogRequestAs = $"message in {convId}{asReply}"};

            var response = await _ecapiClient.Request(new ImSendRequest {
                ConvId = convId,
                Message = message,
                Reply = reply
            }, opts);

            response?.Log();
        }

        /// <summary>
        /// Builds attachment metadata from the local file before sending. FileInfo.Length throws
        /// FileNotFoundException if the path does not exist, so the file must exist when this is
        /// called.
        /// </summary>
        public async Task SendAttachment(string convId, string message, string path, string mimeType, int? width = null, int? height = null, int? reply = null) {
            string asReply = reply.HasValue ? $" (in reply to {reply.Value})" : "";

            var opts = new EcapiRequestOptions {LogRequestAs = $"attachment in {convId}{asReply}"};
            var info = new System.IO.FileInfo(path);

            var req = new ImSendAttachmentRequest {
                ConvId = convId,
                Message = message,
                Path = path,
                Reply = reply,
                Metadata = new AttachmentMetadata {
                    MimeType = mimeType,
                    FileName = Path.GetFileName(path),
                    FileSize = info.Length,
                },
                MoveFile = false
            };

            // Image dimensions are attached only for image MIME types and only when both width and
            // height are supplied; otherwise the metadata has no image part. A null mimeType would
            // throw here.
            if (mimeType.StartsWith("image") && width.HasValue && height.HasValue) {
                req.Metadata.Image = new ImageAttachmentMetadata {Width = width.Value, Height = height.Value};
            }

            var response = await _ecapiClient.Request(req, opts);

            response?.Log();
        }

        /// <summary>
        /// index is the message's position in the source conversation.
        /// </summary>
        public async Task ForwardMessage(string srcConvId, string dstConvId, long index) {
            var response = await _ecapiClient.Request(new ImForwardMessageRequest {
                SourceConvId = srcConvId,
                DestConvId = dstConvId,
                Index = index
            });
            
            response?.Log();
        }

        /// <summary>
        /// removeAttachmentIfUnsent is passed straight through to the request; this method does not
        /// touch the file itself.
        /// </summary>
        public async Task SaveDraft(string convId, string message, string attachmentPath, bool removeAttachmentIfUnsent, int? reply = null) {
            string asReply = reply.HasValue ? $" (in reply to {reply.Value})" : "";

            var opts = new EcapiRequestOptions {LogRequestAs = $"draft message in {convId}{asReply}"};

            var response = await _ecapiClient.Request(new ImSaveDraftRequest {
                ConvId = convId,
                Message = message,
                AttachmentPath = attachmentPath,
                Reply = reply,
                RemoveAttachmentIfUnsent = removeAttachmentIfUnsent
            }, opts);

            response?.Log();
        }

        /// <summary>
        /// index identifies the message whose upload is retried.
        /// </summary>
        public async Task RetryUpload(string convId, int index) {
            var response =
                await _ecapiClient.Request(new ImRetryUploadRequest {
                    ConvId = convId,
                    Index = index
                });

            response?.Log();
        }

        /// <summary>
        /// index identifies the message whose upload is cancelled.
        /// </summary>
        public async Task CancelUpload(string convId, int index) {
            var response =
                await _ecapiClient.Request(new ImCancelUploadRequest {
                    ConvId = convId,
                    Index = index
                });

            response?.Log();
        }

        public async Task SetMute(string convId, bool value) {
            var response =
                await _ecapiClient.Request(new ImSetPropertiesRequest {
                    ConvId = convId,
                    Mute = value
                });

            response?.Log();
        }

        /// <summary>
        /// Archiving and unarchiving are separate requests, picked by the flag.
        /// </summary>
        public async Task SetArchived(string convId, bool archive) {
            Error response;
            if (archive) {
                response = await _ecapiClient.Request(new ImArchiveConversationRequest {
                    ConvId = convId
                });
            } else {
                response = await _ecapiClient.Request(new ImUnarchiveConversationRequest {
                    ConvId = convId
                });
            }

            response?.Log();
        }

        /// <summary>
        /// Marking and unmarking unread are separate requests, picked by the flag.
        /// </summary>
        public async Task SetConversationUnread(string convId, bool markUnread) {
            Error response;
            if (markUnread) {
                response = await _ecapiClient.Request(new ImMarkUnreadRequest {
                    ConvId = convId
                });
            } else {
                response = await _ecapiClient.Request(new ImUnMarkUnreadRequest {
                    ConvId = convId
                });
            }

            response?.Log();
        }

        /// <summary>
        /// Blocking and unblocking are separate requests, picked by the flag.
        /// </summary>
        public async Task SetBlocked(string convId, bool block) {
            Error response;
            if (block) {
                response = await _ecapiClient.Request(new ImBlockConversationRequest {ConvId = convId});
            } else {
                response = await _ecapiClient.Request(new ImUnblockConversationRequest {ConvId = convId});
            }

            response?.Log();
        }

        public async Task AddFavourite(string convId) {
            var response
                = await _ecapiClient.Request(new ImAddFavourite {ConvId = convId});

            response?.Log();
        }

        public async Task RemoveFavourite(string convId) {
            var response
                = await _ecapiClient.Request(new ImRemoveFavourite {ConvId = convId});

            response?.Log();
        }

        /// <summary>
        /// Adds one user by uid and reports the outcome as an error code.
        /// </summary>
        public async Task<ECAPIAddToGroupError> AddMember(string convId, string userUid) {
            var response = await _ecapiClient.Request<ImErrorCodeResponse>(new ImAddMember {
                ConvId = convId,
                UserUid = userUid
            });
            response.Error?.Log();

            // A missing response body is reported as Generic, so the caller always gets a code.
            return response.Response?.Code ?? ECAPIAddToGroupError.Generic;
        }

        /// <summary>
        /// Members are addressed by their index in the conversation, as returned by Members, not by
        /// uid.
        /// </summary>
        public async Task RemoveMember(string convId, int index) {
            var response =
                await _ecapiClient.Request(new ImRemoveMember {
                    ConvId = convId,
                    Member = index
                });
            response?.Log();
        }

        public async Task PromoteMember(string convId, int index) {
            var response =
                await _ecapiClient.Request(new ImPromoteMember {
                    ConvId = convId,
                    Member = index
                });
            response?.Log();
        }

        public async Task DemoteMember(string convId, int index) {
            var response =
                await _ecapiClient.Request(new ImDemoteMember {
                    ConvId = convId,
                    Member = index
                });
            response?.Log();
        }

        /// <summary>
        /// lastMemberFromHostingOrg is sent as EvenIfLastLocal, allowing the leave to go ahead even
        /// for the last local member.
        /// </summary>
        public async Task Leave(string convId, bool lastMemberFromHostingOrg = false) {
            var response =
                await _ecapiClient.Request(new ImLeaveConversationRequest {
                    ConvId = convId,
                    EvenIfLastLocal = lastMemberFromHostingOrg
                });

            response?.Log();
        }

        public async Task MakePublic(string convId) {
            var response = await _ecapiClient.Request(new ImMakePublicRequest {ConvId = convId});
            response?.Log();
        }

        public async Task MakePrivate(string convId) {
            var response = await _ecapiClient.Request(new ImMakePrivateRequest {ConvId = convId});
            response?.Log();
        }

        public async Task MakeBroadcast(string convId) {
            var response = await _ecapiClient.Request(new ImMakeBroadcastRequest {ConvId = convId});
            response?.Log();
        }

        public async Task UnmakeBroadcast(string convId) {
            var response = await _ecapiClient.Request(new ImUnmakeBroadcastRequest {ConvId = convId});
            response?.Log();
        }

        public async Task JoinGroup(string convId) {
            var response = await _ecapiClient.Request(new ImJoinGroupRequest {ConvId = convId});
            response?.Log();
        }

        public async Task MeetNow(string convId) {
            var response = await _ecapiClient.Request(new ImMeetNowRequest {ConvId = convId});
            response?.Log();
        }

        /// <summary>
        /// Typing is set for a specific conversation.
        /// </summary>
        public async Task SetTyping(string convId) {
            var response = await _ecapiClient.Request(new ImSetTypingRequest {Typing = true, ConvId = convId});
            response?.Log();
        }

        /// <summary>
        /// Clearing sends no conversation id, so it clears typing without naming one.
        /// </summary>
        public async Task UnsetTyping() {
            var response = await _ecapiClient.Request(new ImSetTypingRequest {Typing = false});
            response?.Log();
        }

        public async Task UnhideConversation(string convId) {
            var response =
                await _ecapiClient.Request(new ImUnhideConversationRequest {ConvId = convId});
            response?.Log();
        }

        /// <summary>
        /// Collects avatar changes since changeSequence, 50 per request. Unlike the other pagers,
        /// the next start is the count collected so far, not the last item's index. An error or
        /// empty body ends the loop with what was gathered.
        /// </summary>
        public async Task<List<AvatarResult>> ImAvatars(long changeSequence) {
            var r = new List<AvatarResult>();

            int returned;
            do {
                returned = 0;
                var t =
                    await _ecapiClient.Request<AvatarResults>(new ImAvatarsRequest {
                        ChangeSequence = changeSequence,
                        Start = r.Count,
                        Count = 50
                    });
                t.Error?.Log();

                if (t.Response != null && t.Response.Results != null) {
                    r.AddRange(t.Response.Results);
                    returned = t.Response.Results.Count;
                }
            } while (returned == 50);

            return r;
        }

        /// <summary>
        /// Reports a target whose avatar file could not be found locally.
        /// </summary>
        public async Task ImAvatarFileNotFound(string target) {
            var response =
                await _ecapiClient.Request(new ImAvatarFileNotFoundRequest {Target = target});
            response?.Log();
        }

        /// <summary>
        /// Returns the value from a sanitised response, or null when there is no body.
        /// </summary>
        public async Task<string> ImAvatarDownloadHighRes(string target) {
            var opts = new EcapiRequestOptions {SanitiseResponse = true};

            EcapiResponse<string> response =
                await _ecapiClient.Request<string>(new ImAvatarDownloadHighResRequest {Target = target}, opts);
            response.Error?.Log();

            return response?.Response;
        }

        /// <summary>
        /// Maps the WPF Int32Rect crop onto the request's X, Y, W and H fields unchanged, in the
        /// same units.
        /// </summary>
        public async Task ImSetAvatar(string convId, string path, Int32Rect crop) {
            var res = await _ecapiClient.Request(new ImSetAvatarRequest {
                Path = path,
                Crop = new AvatarCrop {
                    X = crop.X,
                    Y = crop.Y,
                    W = crop.Width,
                    H = crop.Height
                },
                ConvId = convId
            });
            res?.Log();
        }

        public async Task ImUnsetAvatar(string convId) {
            var res = await _ecapiClient.Request(new ImUnsetAvatarRequest {ConvId = convId});
            res?.Log();
        }

        /// <summary>
        /// Returns after a warning, without sending, when either the conversation id or the index
        /// is missing; the warning prints "null" for each absent value.
        /// </summary>
        public async Task DownloadAttachment(string convId, long? index) {
            if (string.IsNullOrEmpty(convId) || index == null) {
                Log.Warning($"Cannot download attachment: {convId ?? "null"}:{index?.ToString() ?? "null"}");
                return;
            }

            // The returned Error is neither checked nor logged.
            await _ecapiClient.Request(new ImAttachmentDownloadRequest {
                ConvId = convId,
                Index = index.Value
            });
        }

        /// <summary>
        /// fromAddToGroup is forwarded as is; the result is not checked or logged.
        /// </summary>
        public async Task ImDuologueInvite(string convId, bool fromAddToGroup) {
            await _ecapiClient.Request(new ImDuologueInviteRequest {
                ConvId = convId,
                FromAddToGroup = fromAddToGroup
            });
        }

        /// <summary>
        /// Accepts a pending group membership; the result is not checked or logged.
        /// </summary>
        public async Task ImAcceptGroupMembership(string convId) {
            await _ecapiClient.Request(new ImAcceptGroupMembershipRequest {
                ConvId = convId
            });
        }

        /// <summary>
        /// Rejects a pending group membership; the result is not checked or logged.
        /// </summary>
        public async Task ImRejectGroupMembership(string convId) {
            await _ecapiClient.Request(new ImRejectGroupMembershipRequest {
                ConvId = convId
            });
        }
    }
}

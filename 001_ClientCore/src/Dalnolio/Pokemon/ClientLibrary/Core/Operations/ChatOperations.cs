/*
 * Keeps the client's chat state: pending messages for each channel keyed by a display time, capped
 * history for each channel, and a short list of recent private-chat partners. Messages reach the
 * pending maps through EnqueueSingleMessage, either from a local send in SendChatMessage (which
 * also starts the network send) or from server entities passed to ProcessServerMessages.
 * GetChatMessage releases the pending messages whose keys fall between that channel's previous
 * call and the current server time, then moves them into history. While the chat UI is open, a
 * server timer event keeps requesting the standard channel list from the network layer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class ChatOperations : OperationsBase
    {
        /// <summary>
        /// True only while CoGetMessagesFromServer is awaiting its network request.
        /// </summary>
        private bool _requesting;

        /// <summary>
        /// Holds messages not yet handed out, keyed by the adjusted time EnqueueMessage computes;
        /// SortedDictionary keeps keys ascending, so the first keys are the oldest.
        /// </summary>
        private readonly SortedDictionary<DateTime, ChatMessage> _worldMessages =
            new SortedDictionary<DateTime, ChatMessage>();

        private readonly SortedDictionary<DateTime, ChatMessage> _serverMessages =
            new SortedDictionary<DateTime, ChatMessage>();

        private readonly SortedDictionary<DateTime, ChatMessage> _guildMessages =
            new SortedDictionary<DateTime, ChatMessage>();

        private readonly SortedDictionary<DateTime, ChatMessage> _privateMessages =
            new SortedDictionary<DateTime, ChatMessage>();

        private readonly SortedDictionary<DateTime, ChatMessage> _annoucementMessages =
            new SortedDictionary<DateTime, ChatMessage>();

        /// <summary>
        /// Holds messages already returned, filled by AddMessageToHistory; announcements get no
        /// history queue of their own.
        /// </summary>
        private readonly Queue<ChatMessage> _oldWorldMessages = new Queue<ChatMessage>();
        private readonly Queue<ChatMessage> _oldServerMessages = new Queue<ChatMessage>();
        private readonly Queue<ChatMessage> _oldguildMessages = new Queue<ChatMessage>();
        private readonly Queue<ChatMessage> _oldPrivateMessages = new Queue<ChatMessage>();

        /// <summary>
        /// Ordered oldest to newest and kept to at most five players by
        /// ProcessRecentPrivateChatSender.
        /// </summary>
        private List<IBasePlayerEntity> _recentPrivateMessageReceivers = new List<IBasePlayerEntity>();

        /// <summary>
        /// Server time of the last successful send, passed to the operator's send check.
        /// </summary>
        private DateTime _lastSendTime;

        /// <summary>
        /// Server time of each channel's last GetChatMessage call; MinValue lets the first call
        /// accept any key earlier than the current server time.
        /// </summary>
        private readonly Dictionary<ChatChannel, DateTime> _lastGetTimes = new Dictionary<ChatChannel, DateTime>
        {
            {ChatChannel.Private, DateTime.MinValue},
            {ChatChannel.Guild, DateTime.MinValue},
            {ChatChannel.Server, DateTime.MinValue},
            {ChatChannel.World, DateTime.MinValue},
            {ChatChannel.Annoucement, DateTime.MinValue}
        };

        private ChatOperator _operator;
        private Guid _messageGetSericeId;

        private ChatOperator Operator
        {
            // Created on first use for whichever player is current at that moment, then reused.
            get { return _operator ?? (_operator = new ChatOperator(Client.CurrentPlayer)); }
        }

        public bool HaveUnreadMessage(ChatChannel channel)
        {
            var queue = GetQueueByChannel(channel);
            // Counts every pending entry, including ones GetChatMessage would still hold back
            // because their key is not yet past the current server time.
            return queue.Count > 0;
        }

        public IBasePlayerEntity[] GetRecentReceivers()
        {
            return _recentPrivateMessageReceivers.ToArray();
        }

        public void SendChatMessage(IBasePlayerEntity receiver, ChatChannel channel, string message,
            Action<GameErrorCode> callback)
        {
            // Validation runs locally before anything is sent; on failure the callback gets the
            // error and no coroutine or local copy is created.
            var existingError = Operator.CheckSendChatMessage(message, _lastSendTime,
                GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());

            if (existingError != GameErrorCode.Success)
            {
                callback(existingError);
                return;
            }

            // Only private chat carries a receiver; every other channel, or a null receiver, sends
            // Guid.Empty.
            var receiverId = channel == ChatChannel.Private && receiver != null ? receiver.Id : Guid.Empty;

            StartCoroutine(CoSendMessage(receiverId, channel, message, callback));
            // The local copy is queued at once, before the network result is known; for private
            // chat EnqueueMessage drops it when its sender is the current player, so only a copy
            // arriving through ProcessServerMessages is queued there.
            EnqueueSingleMessage(ChatMessage.CreateForLocalSent(channel, message, receiverId), true);
        }


        private IEnumerator CoSendMessage(Guid recevierId, ChatChannel channel, string message,
            Action<GameErrorCode> callback)
        {
                var co = StartCoroutine<GameErrorCode>(Network.Chat.CoSendChatMessage(Client.CurrentPlayer.Id,
                    recevierId, channel, message));
                yield return co.ActualCoroutine;

                // Only a success moves the send-rate reference time forward.
                if (co.ReturnValue == GameErrorCode.Success)
                    _lastSendTime = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
                else if (co.ReturnValue == GameErrorCode.PlayerLevelLimitedToPerformAction)
                {
                    // On this error the guild info is reloaded first, with its own result ignored,
                    // and only then is the callback run; every path reaches the callback with the
                    // send result.
                    yield return StartCoroutine(GameManager.Instance.GuildLogic.CoGetGuildInfo(err => { }));
                }                   
                    callback(co.ReturnValue);
        }

        public bool HaveMaxChatHistroyLimit(ChatChannel channel, out int limit)
        {
            // Guild, Server and World report 20, the same caps AddMessageToHistory and
            // EnqueueSingleMessage use; Private, Announcement and Special report -1 and return
            // false.
            limit = -1;
            switch (channel)
            {
                case ChatChannel.Private:
                    limit = -1;
                    break;
                case ChatChannel.Guild:
                    limit = 20;
                    break;
                case ChatChannel.Server:
                    limit = 20;
                    break;
                case ChatChannel.World:
                    limit = 20;
                    break;
                case ChatChannel.Annoucement:
                    limit = -1;
                    break;
                case ChatChannel.Special:
                    break;
            }
            return limit > 0;
        }

        public List<ChatMessage> GetOldMessage(ChatChannel channel)
        {
            // Returns a copy, oldest first, so the caller can't change the history queue.
            var queue = GetOldQueueByChannel(channel);
            return queue.ToList();
        }

        public List<ChatMessage> GetChatMessage(ChatChannel channel)
        {
            var result = new List<ChatMessage>();

            var lastGetTime = _lastGetTimes[channel];
            var getTime = Game.ServerTimerLogic.GetCaculatedServerTime();
            // The stored time moves forward even when the queue is empty, so the next call's
            // window starts here.
            _lastGetTimes[channel] = getTime;

            var queue = GetQueueByChannel(channel);
            if (queue.Count == 0) return result;

            // Keys are copied to an array first because entries are removed from the dictionary
            // inside the loop.
            var messageReceivedTimes = queue.Keys.ToArray();

            foreach (var messageTime in messageReceivedTimes)
            {
                // The window excludes both ends. Example: with the previous call at 12:00:05 and
                // now at 12:00:15, another player's message sent at 12:00:00 is keyed 12:00:10 and
                // is returned; one sent at 12:00:08 (key 12:00:18) stays pending for a later call.
                if (messageTime >= getTime || messageTime <= lastGetTime) continue;

                var message = queue[messageTime];
                result.Add(queue[messageTime]);
                queue.Remove(messageTime);

                // Save it to history
                AddMessageToHistory(message);

                ProcessRecentPrivateChatSender(channel, message.Sender);
            }

            return result;
        }

        private void AddMessageToHistory(ChatMessage message)
        {
            var channel = message.Channel;
            // Announcements are handed out but never kept in history.
            if (channel == ChatChannel.Annoucement) return;

            var queue = GetOldQueueByChannel(channel);
            var maxCount = -1;

            switch (channel)
            {
                case ChatChannel.Private:
                    maxCount = -1;
                    break;
                case ChatChannel.Guild:
                    maxCount = 20;
                    break;
                case ChatChannel.Server:
                    maxCount = 20;
                    break;
                case ChatChannel.World:
                    maxCount = 20;
                    break;
                case ChatChannel.Special:
                    break;
            }
            // Enqueues first and then trims from the front, so a capped channel keeps its newest
            // 20; Private has no cap.
            queue.Enqueue(message);
            if (maxCount < 0) return;

            while (queue.Count > maxCount)
            {
                queue.Dequeue();
            }
        }

        private void ProcessRecentPrivateChatSender(ChatChannel channel, IBasePlayerEntity sender)
        {
            if (channel != ChatChannel.Private) return;
            // Only senders other than the current player are recorded.
            if (sender.Id == Client.CurrentPlayer.Id) return;

            // IndexOf relies on the entity's equality, not on comparing Ids.
            var index = _recentPrivateMessageReceivers.IndexOf(sender);
            if (index >= 0)
            {
                // Already the newest entry, so nothing moves.
                if (index + 1 == _recentPrivateMessageReceivers.Count) return;
                _recentPrivateMessageReceivers.RemoveAt(index);
            }
            else
            {
                if (_recentPrivateMessageReceivers.Count >= 5)
                {
                    // Keeps the newest four so that the Add below brings the list back to five;
                    // for example, 5 entries with Skip(1) leave 4.
                    _recentPrivateMessageReceivers =
                        _recentPrivateMessageReceivers.Skip(_recentPrivateMessageReceivers.Count - 5 + 1).ToList();
                }
            }
            // A sender seen again is moved here, to the end, so the list stays ordered by last
            // contact.
            _recentPrivateMessageReceivers.Add(sender);
        }

        private SortedDictionary<DateTime, ChatMessage> GetQueueByChannel(ChatChannel channel)
        {
            SortedDictionary<DateTime, ChatMessage> queue;
            switch (channel)
            {
                case ChatChannel.Private:
                    queue = _privateMessages;
                    break;
                case ChatChannel.Guild:
                    queue = _guildMessages;
                    break;
                case ChatChannel.World:
                    queue = _worldMessages;
                    break;
                case ChatChannel.Annoucement:
                    queue = _annoucementMessages;
                    break;
                // Server and any other channel value, such as Special, share the server pending
                // map.
                default:
                    queue = _serverMessages;
                    break;
            }
            return queue;
        }

        private Queue<ChatMessage> GetOldQueueByChannel(ChatChannel channel)
        {
            Queue<ChatMessage> queue;
            switch (channel)
            {
                case ChatChannel.Guild:
                    queue = _oldguildMessages;
                    break;
                case ChatChannel.World:
                    queue = _oldWorldMessages;
                    break;
                case ChatChannel.Private:
                    queue = _oldPrivateMessages;
                    break;
                // Server, Announcement and any other channel read the server history queue.
                default:
                    queue = _oldServerMessages;
                    break;
            }
            return queue;
        }

      
        public IEnumerator CoOpenChatUI()
        {
            yield return StartCoroutine(CoStartMessageGetService());
        }

        public void ChatUIClosed()
        {
            StopMessageGetService();
        }

        private IEnumerator CoStartMessageGetService()
        {
            yield return StartCoroutine(CoGetMessagesFromServer());
            // The first fetch finishes before the timer is registered. The event first runs
            // RequestChatMessageInterval seconds after the current server time, with a 10-second
            // TimeSpan as the second argument, and each run starts a new fetch coroutine.
            // StopMessageGetService cancels the returned id.
            _messageGetSericeId = Game.ServerTimerLogic.RegisterServerTimerEvent(
                    Game.ServerTimerLogic.GetCaculatedServerTime().AddSeconds(
                        OperatorBase.CoreSetting.RequestChatMessageInterval),
                new TimeSpan(0, 0, 0, 10, 0),
                () => StartCoroutine(CoGetMessagesFromServer()));
        }

        private void StopMessageGetService()
        {
            Game.ServerTimerLogic.CancelEvent(_messageGetSericeId);
            // Cleared so no stale id is kept after cancelling.
            _messageGetSericeId = Guid.Empty;
        }

        private IEnumerator CoGetMessagesFromServer()
        {
            _requesting = true;

            // Only the standard channel list is requested; this coroutine reads just the error
            // code, and a failure is logged but not retried here.
            var co = StartCoroutine<GameErrorCode>(Network.Chat.CoGetChatMessageList(
                ChatChannel.StandardChannel));
            yield return co.ActualCoroutine;

            if (co.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogWarning("[WARN] Get chat message returned error {0}", co.ReturnValue);
            }

            _requesting = false;
        }

        internal void ProcessServerMessages(IEnumerable<MessageEntity> messages)
        {
            foreach (var singleMessageEntity in messages)
            {
                var msg = ChatMessage.FromServer(singleMessageEntity);
                // These are passed as received messages, so EnqueueMessage drops the current
                // player's own echoes on non-private channels, where the local copy is already
                // queued, and keeps them on private.
                EnqueueSingleMessage(msg, false);
            }
        }

        private void EnqueueSingleMessage(ChatMessage msg, bool isSentMessage)
        {
            switch (msg.Channel)
            {
                case ChatChannel.Private:
                    // The self-message flag is inverted for private chat only: local private
                    // copies are refused and server private copies are accepted.
                    EnqueueMessage(_privateMessages, -1, msg, !isSentMessage);
                    break;
                case ChatChannel.Guild:
                    EnqueueMessage(_guildMessages, 20, msg, isSentMessage);
                    break;
                case ChatChannel.World:
                    EnqueueMessage(_worldMessages, 20, msg, isSentMessage);
                    break;
                case ChatChannel.Annoucement:
                    EnqueueMessage(_annoucementMessages, -1, msg, isSentMessage);
                    break;
                case ChatChannel.Server:
                    EnqueueMessage(_serverMessages, 20, msg, isSentMessage);
                    break;
                // Special messages are never stored.
                case ChatChannel.Special:
                    break;
            }
        }


        private void EnqueueMessage(SortedDictionary<DateTime, ChatMessage> queue,
            int maxCount, ChatMessage msg, bool enqueueSelfMessage)
        {
            if (!enqueueSelfMessage 
                && msg.Sender.Id == Client.CurrentPlayer.Id) return;

            // Evicts the oldest keys so the map holds exactly maxCount after the Add; for example,
            // 20 entries with a cap of 20 lose 1, leaving 19, and the new message makes 20. A cap
            // of -1 skips this.
            if (maxCount > 0 && queue.Count >= maxCount)
            {
                var keys = queue.Keys.ToArray();
                for (var i = 0; i < queue.Count - maxCount + 1; i++)
                {
                    queue.Remove(keys[i]);
                }
            }

            // Private messages and other players' messages are keyed 10 seconds after their send
            // time, which delays their release by GetChatMessage; the current player's own public
            // messages are keyed at their send time.
            var sendtime = msg.SendTime.AddSeconds(
                msg.Channel == ChatChannel.Private || msg.Sender.Id != Client.CurrentPlayer.Id
                    ? 10
                    : 0);
            // On a key clash the time steps back one millisecond at a time until a free key is
            // found, so messages with equal times are all kept and the later-added one sorts
            // earlier.
            while (queue.ContainsKey(sendtime))
                sendtime = sendtime.AddMilliseconds(-1);
            queue.Add(sendtime, msg);
        }
    }
}

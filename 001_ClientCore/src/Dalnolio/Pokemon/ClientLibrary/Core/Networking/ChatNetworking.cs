/*
 * Sends chat commands as coroutines: fetching a channel's message history, posting a message and
 * looking up a recipient. Each Co method wraps its arguments in a request body and waits on the
 * inherited CoSendRequest coroutine. It then yields the error code kept for that command in
 * LastGameErrorCodeByCommand. Fetched messages are logged one by one and then handed as a whole
 * list to GameManager.Instance.ChatLogic. A send rejected because the player is no longer in a
 * guild raises an event.
 */
using System;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class ChatNetworking : NetworkingBase
    {
        public ChatNetworking() : base()
        {
        }

        /// <summary>
        /// Only a channel is sent, so each call asks for the history of one channel.
        /// </summary>
        internal IEnumerator CoGetChatMessageList(ChatChannel channel)
        {
            GetChatMessageRequest request = new GetChatMessageRequest()
            {
                Channel = channel
            };

            yield return StartCoroutine(CoSendRequest<GetChatMessageResponse>(CommandCodes.GetChatMessageList,
               request, GetChatMessageListCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.GetChatMessageList];
        }

        /// <summary>
        /// Each message is written to the debug log in the form [channel] senderName text before
        /// the full list goes to ChatLogic.ProcessServerMessages. The loop reads
        /// message.Sender.Name, so every entry needs a non-null Sender, and response.Messages
        /// itself must not be null for the foreach.
        /// </summary>
        private void GetChatMessageListCallback(NetworkRequestStatus status, IPacketHeader header, GetChatMessageResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;

            foreach (MessageEntity message in response.Messages)
            {
                DebugLog.LogDebug("[{0}] {1} {2}", message.Channel, message.Sender.Name, message.Message);
            }

            GameManager.Instance.ChatLogic.ProcessServerMessages(response.Messages);
        }

        /// <summary>
        /// The sender and recipient ids, the channel and the text all go into one request. The
        /// recipient Guid is stored in the request property spelled ReciverId.
        /// </summary>
        internal IEnumerator CoSendChatMessage(Guid psenderid, Guid precieverid, ChatChannel pchannel, string pmessage)
        {
            SendChatMessageRequest request = new SendChatMessageRequest()
            {
                SenderId = psenderid,
                ReciverId = precieverid,
                Channel = pchannel,
                Message = pmessage
            };

            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.SendChatMessage,
               request, SendChatMessageCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.SendChatMessage];
        }

        /// <summary>
        /// Only the PlayerMyseldNotInGuildAnymore result gets a client reaction here, raising
        /// OnMyGuildNotExistAnymore. Every other result, Ok included, reaches the caller only
        /// through the code that CoSendChatMessage yields.
        /// </summary>
        private void SendChatMessageCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;

            if (response.Result == GameErrorCode.PlayerMyseldNotInGuildAnymore)
            {
                LogicEventHolder.OnMyGuildNotExistAnymore();
            }
        }

        /// <summary>
        /// The lookup key is a string sent as TemplateId inside a SimpleTemplateIdRequest. The
        /// reply is parsed as a GetPlayerInformationResponse.
        /// </summary>
        internal IEnumerator CoGetReciverInformation(String ptemplateid)
        {
            SimpleTemplateIdRequest request = new SimpleTemplateIdRequest()
            {
                TemplateId = ptemplateid
            };
            yield return StartCoroutine(CoSendRequest<GetPlayerInformationResponse>(CommandCodes.GetReciverInformation, 
                request, GetReciverInformationCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.GetReciverInformation];
        }

        /// <summary>
        /// The returned player information is not stored by this callback, so callers of
        /// CoGetReciverInformation see only the yielded error code.
        /// </summary>
        private void GetReciverInformationCallback(NetworkRequestStatus status, IPacketHeader header, GetPlayerInformationResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;
        }

        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Validates a chat message before it is sent. It checks the length against the configured maximum,
 * then that the message has content, then the send cooldown between the last send time and the
 * server time.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;


namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class ChatOperator : OperatorBase
    {
        
        private IPlayerEntity _playerEntity;

        public ChatOperator(IPlayerEntity playerEntity)
        {
            if (!playerEntity.IsClientEntity) throw new InvalidOperationException("Cannot use shared entities in Client.");
            this._playerEntity = playerEntity;
        }

        public GameErrorCode CheckSendChatMessage(string message, DateTime lastSendTime, DateTime serverTime)
        {
            // The raw length is checked, so surrounding spaces count toward the limit.
            if (message.Length > CoreSetting.MaxMessageCharacterCount)
            {
                return GameErrorCode.MessageCountExceed;
            }

            if (message.Trim().Length == 0)
            {
                return GameErrorCode.MessageIsEmpty;
            }

            // Elapsed time equal to the cooldown is still rejected; sending is allowed only after
            // more than SendMessageCD seconds have passed.
            if ((serverTime - lastSendTime).TotalSeconds <= CoreSetting.SendMessageCD)
            {
                return GameErrorCode.MessageSendTooQuickly;
            }

            return GameErrorCode.Success;
        }
    }
}

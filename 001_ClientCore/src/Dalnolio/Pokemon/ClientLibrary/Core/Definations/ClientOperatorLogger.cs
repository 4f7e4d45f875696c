/*
 * Client-side ILogger installed as OperatorBase.Logger by ClientApplication.Initialize. Tree,
 * game-money and Pokemon events are ignored. A real-money change with a negative delta raises a
 * consumption event. Assert reports a failed condition by showing a message box and sending the
 * message to GameManager.
 */
using System;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations
{
    class ClientOperatorLogger : ILogger
    {
        public void LogTreeEvent(IBaseTreeEntity entity, TreeEventType eventType)
        {
        }

        public void LogGameMoneyChange(Guid playerId, IPlayerEntity player, GameMoneyChangeReasons reason, long realDelta, long rawDelta, string additionalData)
        {
        }

        public void LogRealMoneyChange(Guid playerId, IPlayerEntity player, RealMoneyChangeReasons reason, int realDelta, int rawDelta, string additionalData, string billId)
        {
            // Only spending raises the event; increases and zero deltas are dropped. The event
            // receives realDelta rather than rawDelta, together with the reason name.
            if (realDelta < 0)
            {
                LogicEventHolder.OnRealMoneyConsumed(realDelta, reason.ToString());
            }
        }

        public void LogPokemon(Guid playerId, Guid pokmeonId, string templateId, bool addOrRemove, PokemonChangeReason reason)
        {
        }

        /// <summary>
        /// Returns true at once when the condition holds. On failure it shows a localised message
        /// box, sends the message to GameManager and returns false, so callers can branch on the
        /// result.
        /// </summary>
        public bool Assert(bool condition, string message)
        {
            if (condition) return true;

            UIManager.Instance.ShowMessageBox(I10N.Instance.GetI10NString("Assert Failed"), message, I10N.Instance.GetI10NString("确定"), "");

            GameManager.Instance.SendAssertionMessage(message);
            return false;
        }
    }
}

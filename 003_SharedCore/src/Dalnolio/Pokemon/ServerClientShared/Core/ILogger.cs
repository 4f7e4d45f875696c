/*
 * Declares one contract for recording tree events, game and real money changes and pokemon
 * additions or removals, plus an assertion that returns a bool.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public interface ILogger
    {
        void LogTreeEvent(IBaseTreeEntity entity, TreeEventType eventType);

        /// <summary>
        /// Game money deltas are long, while real money deltas in LogRealMoneyChange are int and
        /// come with a bill id.
        /// </summary>
        void LogGameMoneyChange(Guid playerId, IPlayerEntity player, GameMoneyChangeReasons reason,
            long realDelta, long rawDelta, string additionalData);

        void LogRealMoneyChange(Guid playerId, IPlayerEntity player, RealMoneyChangeReasons reason,
            int realDelta, int rawDelta, string additionalData, string billId);

        void LogPokemon(Guid playerId, Guid pokmeonId, string templateId, bool addOrRemove, PokemonChangeReason reason);

        bool Assert(bool condition, string message);
    }
}

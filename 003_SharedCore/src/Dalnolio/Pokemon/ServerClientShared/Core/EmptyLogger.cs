/*
 * A logger whose methods record nothing: tree, money and pokemon events passed to it are dropped.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    /// <summary>
    /// Internal to this assembly, so only code in it can use the class directly.
    /// </summary>
    class EmptyLogger : ILogger
    {
        public void LogTreeEvent(IBaseTreeEntity entity, LogEventTypes.TreeEventType eventType)
        {
            
        }

        public void LogGameMoneyChange(Guid playerId, IPlayerEntity player, LogEventTypes.GameMoneyChangeReasons reason, long realDelta,
                                       long rawDelta, string additionalData)
        {
            
        }

        public void LogRealMoneyChange(Guid playerId, IPlayerEntity player, LogEventTypes.RealMoneyChangeReasons reason, int realDelta,
                                       int rawDelta, string additionalData, string billId)
        {
            
        }

        public void LogPokemon(Guid playerId, Guid pokmeonId, string templateId, bool addOrRemove,
                               LogEventTypes.PokemonChangeReason reason)
        {
            
        }

        /// <summary>
        /// Returns true whatever the condition, so a caller branching on the result always
        /// continues, and the message is not recorded.
        /// </summary>
        public bool Assert(bool condition, string message)
        {
            return true;
        }
    }
}

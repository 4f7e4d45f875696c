/*
 * Implements the activity event interface with methods that do nothing, so level-up and money
 * consumption events fired through it have no effect.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class EmptyActivityEventHolder : IActivityEventHolder
    {
        #region IActivityEventHolder 成员

        public void FireLevelUpPlayerEvent(IBasePlayerEntity player)
        {
            
        }

        public void FireConsumeGameMoneyEvent(IBasePlayerEntity player, long delta)
        {
            
        }

        public void FireConsumeRealMoneyEvent(IBasePlayerEntity player, int delta)
        {
            
        }
        #endregion
    }
}

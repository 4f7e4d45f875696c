/*
 * Decides whether a friend application may proceed. It first checks the given count against
 * CoreSetting.MaxApplyFriendCount, where a count equal to the maximum still passes. It then checks
 * the other player's level against the level that unlocks the friend system.
 */
using System.Linq.Expressions;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class FriendOperator : OperatorBase
    {
        public static GameErrorCode CheckCanApplyFriend(int ApplyFriendCount, IBasePlayerEntity friendEntity)
        {
            if (ApplyFriendCount > CoreSetting.MaxApplyFriendCount)
            {
                return GameErrorCode.ApplyFriendExceedLimit;
            }
            if (friendEntity.Level < CoreSetting.ActiveFriendSystemLevel)
            {
                return GameErrorCode.FriendLevelLessThanLimit;
            }
            return GameErrorCode.Success;
        }
    }
}

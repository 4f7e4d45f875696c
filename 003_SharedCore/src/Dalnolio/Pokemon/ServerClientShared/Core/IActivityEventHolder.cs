using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    /// <summary>
    /// 用于持有 event 实体中的 fire 函数
    /// fire函数 用于通知外部 系统 执行相关 的操作
    /// </summary>
    public interface IActivityEventHolder
    {
        // 升级 
        void FireLevelUpPlayerEvent(IBasePlayerEntity player);
        // 消耗游戏币
        void FireConsumeGameMoneyEvent(IBasePlayerEntity player, long delta);
        // 消耗元宝
        void FireConsumeRealMoneyEvent(IBasePlayerEntity player, int delta);
    }
}

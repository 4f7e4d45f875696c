/*
 * Describes one action's effect on one target: the action type, the target's id, the HP changes,
 * each side's resulting HP, and an effect level.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class Victim
    {
        public ActionType ActionType { get; set; }

        public Guid TargetId { get; set; }

        /// <summary>
        /// 目标扣除的血量. 
        /// </summary>
        public int ChangeValue { get; set; }

        public int DrainHp { get; set; }

        public int RecoilHp { get; set; }

        /// <summary>
        /// 战斗后自己的血量. 
        /// </summary>
        public int SelfHp { get; set; }

        /// <summary>
        /// 战斗后目标的血量
        /// </summary>
        public int TargetHp { get; set; }

        public EffectLevels EffectLevel { get; set; }
    }
}

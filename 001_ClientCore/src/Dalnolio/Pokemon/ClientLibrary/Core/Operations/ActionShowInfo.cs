using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    /// <summary>
    /// 战斗过程中一条行动的显示信息(战报文字与双方血量)
    /// </summary>
    public class ActionShowInfo
    {
        /// <summary>
        /// Strings start empty and the list starts non-null, so display code can concatenate and
        /// iterate without null checks. Hp and ChangeValue start at 0.
        /// </summary>
        public ActionShowInfo()
        {
            Message = string.Empty;
            SkillTempName = string.Empty;
            SelfId = Guid.Empty;
            TargetId = Guid.Empty;
            // Nested entries use this same type, one per target hit by a group attack.
            AllPokemonInfos = new List<ActionShowInfo>();
        }

        /// <summary>
        /// 显示的战报文字
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 行动方Id
        /// </summary>
        public Guid SelfId { get; set; }

        /// <summary>
        /// 行动后行动方血量
        /// </summary>
        public int SelfHp { get; set; }

        /// <summary>
        /// 目标Id
        /// </summary>
        public Guid TargetId { get; set; }

        /// <summary>
        /// 行动后目标血量
        /// </summary>
        public int TargetHp { get; set; }

        /// <summary>
        /// 血量变化值(负数为伤害)
        /// </summary>
        public int ChangeValue { get; set; }

        /// <summary>
        /// 是否会心一击
        /// </summary>
        public bool Critical { get; set; }

        /// <summary>
        /// 使用的技能名
        /// </summary>
        public string SkillTempName { get; set; }

        /// <summary>
        /// 技能目标类型
        /// </summary>
        public PokemonTargetTypes TargetType { get; set; }

        /// <summary>
        /// 群体攻击时每个目标的信息
        /// </summary>
        public List<ActionShowInfo> AllPokemonInfos { get; set; }
    }
}

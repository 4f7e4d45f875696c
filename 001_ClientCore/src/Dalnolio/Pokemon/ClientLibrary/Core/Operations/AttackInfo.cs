/*
 * Holds one attack record: the attack action type, the attacker's Guid, the damage dealt and the
 * monster involved. Each value sits in a private field behind a plain get/set property with no
 * validation, and the constructor fills them all through those properties.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    /// <summary>
    /// 攻击行为类
    /// </summary>
    public class AttackInfo
    {
        /// <summary>
        /// 攻击方式
        /// </summary>
        private AttackActionType enmActionType;

        /// <summary>
        /// 攻击方Id
        /// </summary>
        private Guid attackerId;

        /// <summary>
        /// 攻击伤害
        /// </summary>
        private long damage;

        /// <summary>
        /// 精灵信息
        /// </summary>
        private MonsterInfo monster;

        /// <summary>
        /// 构造函数，创建AttackInfo对象
        /// </summary>
        /// <param name="actionType">攻击方式</param>
        /// <param name="attackId">攻击方Id</param>
        /// <param name="damage">攻击伤害</param>
        /// <param name="monster">精灵信息</param>
        public AttackInfo(AttackActionType actionType, Guid attackId, long damage, MonsterInfo monster)
        {
            EnmActionType = actionType;
            AttackerId = attackId;
            Damage = damage;
            // The constructor builds a new MonsterInfo from the argument instead of keeping the
            // caller's reference, whereas the Monster setter below stores whatever reference it is
            // given.
            Monster = new MonsterInfo(monster);
        }

        public AttackActionType EnmActionType
        {
            get { return enmActionType; }
            set { enmActionType = value; }
        }

        public Guid AttackerId
        {
            get { return attackerId; }
            set { attackerId = value; }
        }

        public long Damage
        {
            get { return damage; }
            // No range check is made, so zero or negative damage is stored as given.
            set { damage = value; }
        }

        public MonsterInfo Monster
        {
            get { return monster; }
            set { monster = value; }
        }
    }
}

using System;

namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 团队争夺赛(群体PVE)中一名成员的数据
    /// </summary>
    public class GroupMemberMemoryData
    {
        /// <summary>
        /// 成员(玩家)Id
        /// </summary>
        public Guid MemberId { get; set; }

        /// <summary>
        /// 玩家昵称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 头像Id
        /// </summary>
        public string AvatarIconId { get; set; }

        /// <summary>
        /// 头像上传时间
        /// </summary>
        public DateTime AvatarIconUpLoadTime { get; set; }

        /// <summary>
        /// 战斗力(每回合对怪物造成的伤害)
        /// </summary>
        public uint FightPoint { get; set; }

        /// <summary>
        /// 奖章数(积分)
        /// </summary>
        public int Point { get; set; }

        /// <summary>
        /// 无敌结束回合
        /// </summary>
        public int InvicibleEndTurn { get; set; }

        /// <summary>
        /// 增益结束回合
        /// </summary>
        public int MemberBuffEndTurn { get; set; }

        /// <summary>
        /// 增益变更前的结束回合
        /// </summary>
        public int BeforeChangedBuffEndTurn { get; set; }
    }
}

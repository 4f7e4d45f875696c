namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System;

    /// <summary>
    /// Arena
    /// </summary>
    public class ArenaEntity : IArenaEntity, IEntity
    {
        /// <summary>
        /// Honor that can be added to arena shop score 
        /// </summary>
        public uint Honor { get; set; }

        /// <summary>
        /// If it is client entity false
        /// </summary>
        public bool IsClientEntity
        {
            // Always false for this type, whatever the instance holds.
            get { return false; }
        }

        /// <summary>
        /// Rank in arena
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// 上次挑战时间
        /// </summary>
        public DateTime LastFightTime { get; set; }

        /// <summary>
        /// 当日挑战次数
        /// </summary>
        public byte FightCountOfToday { get; set; }

        /// <summary>
        /// 当日已购买挑战次数
        /// </summary>
        public byte BuyFightCountOfToday { get; set; }

        /// <summary>
        /// The constructor is private, so instances come only from CreateForNet.
        /// </summary>
        private ArenaEntity()
        {
        }

        public static ArenaEntity CreateForNet()
        {
            return new ArenaEntity();
        }
    }
}

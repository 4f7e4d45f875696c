/*
 * Client wrapper around a player's shared arena record. FromServer stores the server entity, and
 * every property reads or writes straight through to it. Only Honor adds behaviour: it raises the
 * honor-changed event when a write changes the stored value.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class ArenaPlayer : IArenaEntity
    {
        /// <summary>
        /// Holds the wrapped entity; in the shown code only FromServer assigns it, since the
        /// constructor is protected and takes no argument.
        /// </summary>
        private ArenaEntity _sharedArenaEntity;

        protected ArenaPlayer()
        { }

        public static ArenaPlayer FromServer(ArenaEntity serverEntity)
        {
            return new ArenaPlayer() { _sharedArenaEntity = serverEntity };
        }

        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 荣誉值
        /// </summary>
        public uint Honor
        {
            get { return this._sharedArenaEntity.Honor; }
            set
            {
                // The old value is read before the write so the comparison below can detect a
                // change. For example, setting 100 over 100 raises nothing, while setting 120 over
                // 100 raises the event once.
                uint currentHonor = this._sharedArenaEntity.Honor;
                this._sharedArenaEntity.Honor = value;
                if (this._sharedArenaEntity.Honor != currentHonor)
                {
                    //发送荣誉值变化事件
                    LogicEventHolder.OnPlayerHonorChanged();
                }
            }
        }
        
        /// <summary>
        /// 排名
        /// </summary>
        public int Rank
        {
            get { return this._sharedArenaEntity.Rank; }
            set { this._sharedArenaEntity.Rank = value; }
        }

        /// <summary>
        /// 上次战斗时间
        /// </summary>
        public DateTime LastFightTime
        {
            get { return this._sharedArenaEntity.LastFightTime; }
            set { this._sharedArenaEntity.LastFightTime = value; }
        }

        /// <summary>
        /// 日参与战斗的次数
        /// </summary>
        public byte FightCountOfToday
        {
            // Byte counter, so the daily fight count ranges from 0 to 255.
            get { return this._sharedArenaEntity.FightCountOfToday; }
            set { this._sharedArenaEntity.FightCountOfToday = value; }
        }

        /// <summary>
        /// 日购买的参与战斗的次数
        /// </summary>
        public byte BuyFightCountOfToday
        {
            get { return this._sharedArenaEntity.BuyFightCountOfToday; }
            set { this._sharedArenaEntity.BuyFightCountOfToday = value; }
        }



    }
}

/*
 * Client wrapper around the shared tower record: the layer reached, sweep time and counts, and the
 * last boss fight time. FromServer stores the server entity, and each property reads or writes
 * through to it. The constructor is also public, so an instance can be made whose entity field
 * still holds its default.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class DestinyTower : IDestinyTowerEntity
    {
        private DestinyTowerEntity _sharedDestinyTowerEntity;

        public DestinyTower()
        { }

        public static DestinyTower FromServer(DestinyTowerEntity serverEntity)
        {
            return new DestinyTower() { _sharedDestinyTowerEntity = serverEntity };
        }

        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 第几层
        /// </summary>
        public byte Layer
        {
            // A byte, so the layer ranges from 0 to 255.
            get { return this._sharedDestinyTowerEntity.Layer; }
            set { this._sharedDestinyTowerEntity.Layer = value; }
        }

        /// <summary>
        /// 上次的扫荡时间
        /// </summary>
        public DateTime LastSweepTime
        {
            get { return this._sharedDestinyTowerEntity.LastSweepTime; }
            set { this._sharedDestinyTowerEntity.LastSweepTime = value; }
        }

        /// <summary>
        /// 扫荡的次数
        /// </summary>
        public byte SweepCount
        {
            get { return this._sharedDestinyTowerEntity.SweepCount; }
            // SweepCount and BuySweepCount are stored separately; nothing here adds them together
            // or limits them, and both are bytes capped at 255.
            set { this._sharedDestinyTowerEntity.SweepCount = value; }
        }

        /// <summary>
        /// 已经购买的扫荡次数
        /// </summary>
        public byte BuySweepCount
        {
            get { return this._sharedDestinyTowerEntity.BuySweepCount; }
            set { this._sharedDestinyTowerEntity.BuySweepCount = value; }
        }

        /// <summary>
        /// 上次挑战Boss的时间
        /// </summary>
        public DateTime LastFightWithBossTime
        {
            // Kept apart from LastSweepTime; each time changes only through its own property.
            get { return this._sharedDestinyTowerEntity.LastFightWithBossTime; }
            set { this._sharedDestinyTowerEntity.LastFightWithBossTime = value; }
        }
    }
}

/*
 * Client wrapper around the shared gacha record. FromServer stores the server entity, and the last
 * free rare draw time and the first-rare-draw flag read and write through to it.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class GachaInfo : IEntity, IGachaEntity
    {
        private GachaEntity _sharedEntity;

        /// <summary>
        /// Public, so an instance can exist before FromServer supplies an entity; until then the
        /// field holds its default.
        /// </summary>
        public GachaInfo()
        { }

        /// <summary>
        /// 上次免费抽钻石的时间
        /// </summary>
        public DateTime LastFreeRareGachaTime
        {
            get { return this._sharedEntity.LastFreeRareGachaTime; }
            set { this._sharedEntity.LastFreeRareGachaTime = value; }
        }

        /// <summary>
        /// 是否是第一次抽钻石
        /// </summary>
        public bool IsFirstRareGacha
        {
            get { return this._sharedEntity.IsFirstRareGacha; }
            set { this._sharedEntity.IsFirstRareGacha = value; }
        }

        /// <summary>
        /// Fixed true, independent of the wrapped entity.
        /// </summary>
        public bool IsClientEntity
        {
            get { return true; }
        }

        public static GachaInfo FromServer(GachaEntity serverEntity)
        {
            return new GachaInfo() { _sharedEntity = serverEntity };
        }
    }
}

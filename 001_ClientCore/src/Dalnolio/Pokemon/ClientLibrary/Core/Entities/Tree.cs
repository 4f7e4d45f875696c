/*
 * Client view of a friend's fruit tree. Tree identity, owner level and ripeness read and write the
 * wrapped TreeEntity. Two kinds of history are kept: what this player did to friends' trees
 * (watering and stealing, keyed by friend id) and what friends did to this tree (being watered and
 * being stolen, kept as lists). The Add and Clear methods forward to the entity, so any rules
 * about recording or clearing are applied there.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 好友果树(客户端实体)
    /// </summary>
    public class Tree : ITreeEntity
    {
        private TreeEntity _sharedTreeEntity;

        private Tree()
        { }

        public static Tree FromServer(TreeEntity serverEntity)
        {
            // There is no null check: a null serverEntity makes every later member throw
            // NullReferenceException.
            return new Tree { _sharedTreeEntity = serverEntity };
        }

        /// <summary>
        /// 客户端实体
        /// </summary>
        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 果树主人的Id
        /// </summary>
        public Guid Id
        {
            get { return _sharedTreeEntity.Id; }
            set { _sharedTreeEntity.Id = value; }
        }

        /// <summary>
        /// 果树主人的等级
        /// </summary>
        public byte playerLevel
        {
            // The lowercase property name maps to the entity's PlayerLevel; as a byte it ranges
            // from 0 to 255.
            get { return _sharedTreeEntity.PlayerLevel; }
            set { _sharedTreeEntity.PlayerLevel = value; }
        }

        public ulong UniqueTreeId
        {
            // UniqueTreeId is a ulong kept apart from Id, which is the owner's Guid;
            // AddWaterHistory and AddStealHistory take this kind of ulong treeId.
            get { return _sharedTreeEntity.UniqueTreeId; }
            set { _sharedTreeEntity.UniqueTreeId = value; }
        }

        /// <summary>
        /// 是否成熟
        /// </summary>
        public bool IsRipe
        {
            get { return _sharedTreeEntity.IsRipe; }
            set { _sharedTreeEntity.IsRipe = value; }
        }

        /// <summary>
        /// 剩余成熟时间
        /// </summary>
        public TimeSpan RemainRipeTime
        {
            get { return _sharedTreeEntity.RemainRipeTime; }
            set { _sharedTreeEntity.RemainRipeTime = value; }
        }

        /// <summary>
        /// 浇水记录(给谁的哪棵树浇过水)
        /// </summary>
        public Dictionary<Guid, WaterTreeEntity> WaterHistory
        {
            // Because the dictionary is keyed by friend Guid, it holds at most one WaterTreeEntity
            // per friend.
            get { return _sharedTreeEntity.WaterHistory; }
            set { _sharedTreeEntity.WaterHistory = value; }
        }

        public void AddWaterHistory(Guid friendId, ulong treeId, DateTime time)
        {
            _sharedTreeEntity.AddWaterHistory(friendId, treeId, time);
        }

        /// <summary>
        /// 偷果记录(偷过谁的哪棵树)
        /// </summary>
        public Dictionary<Guid, StealBerryEntity> StealHistory
        {
            get { return _sharedTreeEntity.StealHistory; }
            set { _sharedTreeEntity.StealHistory = value; }
        }

        public void AddStealHistory(Guid friendId, ulong treeId, DateTime time, byte count)
        {
            // count is a byte, so a single recorded theft covers at most 255.
            _sharedTreeEntity.AddStealHistory(friendId, treeId, time, count);
        }

        public DateTime LastStealTime
        {
            get { return _sharedTreeEntity.LastStealTime; }
            set { _sharedTreeEntity.LastStealTime = value; }
        }

        /// <summary>
        /// 今日偷果次数
        /// </summary>
        public byte TodayStealCount
        {
            get { return _sharedTreeEntity.TodayStealCount; }
            set { _sharedTreeEntity.TodayStealCount = value; }
        }

        /// <summary>
        /// 被浇水记录
        /// </summary>
        public List<WaterTreeRecordEntity> BeWateredHistory
        {
            // The being-watered and being-stolen lists have the same types as TreeGrowth's and are
            // read and cleared the same way.
            get { return _sharedTreeEntity.BeWateredHistory; }
            set { _sharedTreeEntity.BeWateredHistory = value; }
        }

        public void ClearBeWateredHistory()
        {
            // Clearing is delegated, so it acts on the wrapped entity's list, the same one
            // BeWateredHistory returns.
            _sharedTreeEntity.ClearBeWateredHistory();
        }

        /// <summary>
        /// 被偷记录
        /// </summary>
        public List<StealBerryRecordEntity> BeStolenHistory
        {
            get { return _sharedTreeEntity.BeStolenHistory; }
            set { _sharedTreeEntity.BeStolenHistory = value; }
        }

        public void ClearBeStolenHistory()
        {
            _sharedTreeEntity.ClearBeStolenHistory();
        }
    }
}

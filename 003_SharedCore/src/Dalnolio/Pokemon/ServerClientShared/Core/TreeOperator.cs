/*
 * Applies the berry tree rules between the acting player's tree and a target tree, which defaults
 * to the player's own tree. Berry and watering counts are derived from the target's watered and
 * stolen histories plus its FriendTreeTemplate. Watering and stealing are recorded only in the
 * actor's history, keyed by target id and tree id. Check methods return a GameErrorCode, and the
 * matching action methods change state without re-checking.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class TreeOperator : OperatorBase
    {
        /// <summary>
        /// 自己的果树
        /// </summary>
        private IBaseTreeEntity _selfEntity;

        /// <summary>
        /// 偷窃对象的 果树
        /// </summary>
        private IBaseTreeEntity _targetEntity;

        private FriendTreeTemplate _targetTemplate;

        public TreeOperator(IBaseTreeEntity selfEntity, FriendTreeTemplate targetTemplate, IBaseTreeEntity targetEntity = null)
        {
            if (!selfEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");
            // Throws InvalidOperationException unless each supplied entity has IsClientEntity
            // true; a null target is allowed and is replaced by the player's own tree.
            if (targetEntity != null && !targetEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            _selfEntity = selfEntity;
            _targetEntity = targetEntity ?? selfEntity;
            _targetTemplate = targetTemplate;
        }

        /// <summary>
        /// 目标果树一共有多少个果实
        /// </summary>
        public int TargetTotalBerryCount
        {
            get
            {
                // The base count plus a bonus for each recorded watering: a base of 10, a bonus of
                // 2 and 3 waterings give 16.
                return _targetEntity.BeWateredHistory.Count * _targetTemplate.WaterIncreaseBerryCount +
                       _targetTemplate.BaseBerryCount;
            }
        }

        /// <summary>
        /// 目标果树剩余的果实数
        /// </summary>
        public int TargetRemainBerryCount
        {
            get
            {
                // Adds up the berries taken by all recorded thefts; the sum is subtracted from the
                // grown total.
                byte total = 0;
                // 目标果树已被偷取的果实数
                foreach (var beStolenRecord in _targetEntity.BeStolenHistory)
                {
                    total += beStolenRecord.Count;
                }

                return TargetTotalBerryCount - total;
            }
        }

        /// <summary>
        /// 总共需要浇水的次数
        /// </summary>
        public int TotalWaterCount
        {
            get { return _targetTemplate.WaterCount; }
        }

        /// <summary>
        /// 剩余的需要浇水的次数
        /// </summary>
        public int TargetRemainWaterCount
        {
            // Reaches zero or below once the recorded waterings reach the template's WaterCount;
            // CheckCanWaterTree treats that as fully watered.
            get { return TotalWaterCount - _targetEntity.BeWateredHistory.Count; }
        }

        /// <summary>
        /// 是否浇过水 
        /// </summary>
        public bool IsWateredTarget()
        {
            // Because the stored tree id must match and not just the owner id, a record left from
            // an earlier tree of the same owner does not count.
            return _selfEntity.WaterHistory.ContainsKey(_targetEntity.Id) && 
                    _selfEntity.WaterHistory[_targetEntity.Id].TreeId == _targetEntity.UniqueTreeId;
        }

        /// <summary>
        /// 是否偷过该果树的果实
        /// </summary>
        public bool IsStoleTarget()
        {
            return _selfEntity.StealHistory.ContainsKey(_targetEntity.Id) && 
                    _selfEntity.StealHistory[_targetEntity.Id].TreeId == _targetEntity.UniqueTreeId;
        }

        /// <summary>
        /// 给目标果树浇水
        /// </summary>
        public void WaterTree(DateTime serverTime)
        {
            // 记录是否已浇水
            _selfEntity.AddWaterHistory(_targetEntity.Id, _targetEntity.UniqueTreeId, serverTime);
        }

        /// <summary>
        /// 偷取 果实
        /// </summary>
        public void StealFruit(DateTime serverTime, byte count)
        {
            // 记录是否已经偷过了
            _selfEntity.AddStealHistory(_targetEntity.Id, _targetEntity.UniqueTreeId, serverTime, count);
        }

        /// <summary>
        /// 检查 是否 可以 浇果树
        /// </summary>
        public GameErrorCode CheckCanWaterTree()
        {
            // 判断 是否成熟了
            if (_targetEntity.IsRipe)
                return GameErrorCode.CanNotWaterMatureTree;

            // 判断 是已经浇完了
            if (TargetRemainWaterCount <= 0)
                return GameErrorCode.CanNotWaterRipePlant;

            // 判断 今天是否已经浇过了
            if (IsWateredTarget())
                return GameErrorCode.IsWateredIt;

            return GameErrorCode.Success;
        }

        /// <summary>
        /// 检查是否可以 采摘果实
        /// </summary>
        public GameErrorCode CheckCanGatherBerry()
        {
            // Only the player's own tree is tested here, whatever target was given.
            if (!_selfEntity.IsRipe)
                return GameErrorCode.CanNotGatherImmaturePlant;
            
            return GameErrorCode.Success;       
        }


        /// <summary>
        /// 采摘果实
        /// </summary>
        public void GatherBerry()
        {
            // Resets the player's own tree for a new cycle: clearing the watered and stolen
            // histories drops its berry total back to the template base.
            _selfEntity.IsRipe = false;
            _selfEntity.ClearBeWateredHistory();
            _selfEntity.ClearBeStolenHistory();
            Logger.LogTreeEvent(_selfEntity, LogEventTypes.TreeEventType.GatherBerry);
        }

        /// <summary>
        /// 检查是否可以 偷果实
        /// </summary>
        public GameErrorCode CheckCanStealTree(Guid selfId, Guid friendId)
        {
            // 检查 是否是自己的果树
            if (friendId == selfId)
                return GameErrorCode.CanNotStealSelfTree;

            // After the self check, which compares the caller-supplied ids rather than the
            // entities, the target must be ripe and under its per-tree theft cap, the player must
            // be under the daily cap, and the player must not have robbed this tree already.
            if (!_targetEntity.IsRipe)
                return GameErrorCode.CanNotGatherImmaturePlant;

            // 超过 最大 被偷数量
            if (_targetEntity.BeStolenHistory.Count >= CoreSetting.MaxBeStolenTreeCount)
                return GameErrorCode.PlayerStealTreeOverMax;

            // 检查 自己今天偷取数是否超过 最大值
            if (_selfEntity.TodayStealCount >= CoreSetting.MaxStealTreeCount)
                return GameErrorCode.PlayerStealTreeOverMax;

            // 检查是否偷取了该棵果树的果实
            if (IsStoleTarget())
                return GameErrorCode.IsStealIt;

            return GameErrorCode.Success;
        }
    }
}

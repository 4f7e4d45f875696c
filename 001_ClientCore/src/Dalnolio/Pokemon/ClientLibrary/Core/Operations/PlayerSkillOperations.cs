/*
 * Learning and levelling of player skills. Each action is first checked locally through the shared
 * PlayerOperator. Only if the check passes is the request sent through Network.PlayerSkill, and
 * only on a Success code is the same change applied to local state and the red-tip event raised.
 * The coroutines report their outcome by yielding a GameErrorCode as their last value, so a failed
 * local check returns without sending anything.
 */
using System;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    /// <summary>
    /// 训练师绝技：学习与升级
    /// </summary>
    public class PlayerSkillOperations : OperationsBase
    {
        /// <summary>
        /// 学会一个绝技后调用
        /// </summary>
        public Action LearnPlayerSkillAction;

        internal override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Looked up through Game.PlayerLogic on every access rather than cached here, so it
        /// follows whichever operator is current.
        /// </summary>
        private PlayerOperator SharedPlayerOperator
        {
            get { return Game.PlayerLogic.SharedPlayerOperator; }
        }

        /// <summary>
        /// 当前玩家的模板（含可学的绝技及其解锁等级、学习花费）
        /// </summary>
        public PlayerTemplate GetCurrentPlayerTemplate()
        {
            return TemplateManager.Instance.FindTemplateFromCache<PlayerTemplate>(Client.CurrentPlayer.TemplateId);
        }

        public PokemonSkillTemplate GetPlayerSkillTemplateBySkillId(string skillId)
        {
            return TemplateManager.Instance.FindTemplateFromCache<PokemonSkillTemplate>(skillId);
        }

        #region Learn

        public GameErrorCode CanLearnPlayerSkill(string skillId)
        {
            ulong consumeGameMoney;
            return SharedPlayerOperator.CanLearnPlayerSkill(skillId, out consumeGameMoney);
        }

        public IEnumerator CoLearnPlayerSkill(string skillId)
        {
            ulong consumeGameMoney;
            // The cost computed by the check is kept so the same amount is deducted locally once
            // the server agrees.
            var err = SharedPlayerOperator.CanLearnPlayerSkill(skillId, out consumeGameMoney);
            if (err != GameErrorCode.Success)
            {
                yield return err;
                yield break;
            }

            // The network coroutine is wrapped so that its yielded code can be read as ReturnValue
            // after ActualCoroutine finishes.
            var co = StartCoroutine<GameErrorCode>(Network.PlayerSkill.CoLearnPlayerSkill(skillId));
            yield return co.ActualCoroutine;
            ProcessGameErrorCode(co.ReturnValue);

            if (co.ReturnValue == GameErrorCode.Success)
            {
                SharedPlayerOperator.LearnPlayerSkill(skillId, consumeGameMoney);
                // Listeners run after the local state already shows the new skill.
                if (LearnPlayerSkillAction != null) LearnPlayerSkillAction();
                EventSenders.LogicEventHolder.OnPlayerSkillRedTipChanged();
            }

            yield return co.ReturnValue;
        }

        #endregion

        #region Level Up

        public GameErrorCode CanLevelUpPlayerSkill(string skillId)
        {
            ulong consumeGameMoney;
            return SharedPlayerOperator.CanLevelUpPlayerSkill(skillId, out consumeGameMoney);
        }

        /// <summary>
        /// 把绝技从当前等级连续升到reachLevel
        /// </summary>
        public IEnumerator CoLevelUpPlayerSkill(string skillId, byte reachLevel)
        {
            var err = CheckCanLevelUpPlayerSkillTo(skillId, reachLevel);
            // A target at or below the current level makes the check return Success. This branch
            // then yields that Success without sending a request and without changing anything.
            if (err != GameErrorCode.Success || reachLevel <= Client.CurrentPlayer.PlayerSkills[skillId])
            {
                yield return err;
                yield break;
            }

            var co = StartCoroutine<GameErrorCode>(Network.PlayerSkill.CoLevelUpPlayerSkill(skillId, reachLevel));
            yield return co.ActualCoroutine;
            ProcessGameErrorCode(co.ReturnValue);

            if (co.ReturnValue == GameErrorCode.Success)
            {
                // The server raises the skill in one request, but the client replays it one level
                // at a time, deducting each level's cost, until it reaches reachLevel. If a local
                // check fails partway through, the loop logs and stops below the target.
                while (Client.CurrentPlayer.PlayerSkills[skillId] < reachLevel)
                {
                    ulong consumeGameMoney;
                    if (SharedPlayerOperator.CanLevelUpPlayerSkill(skillId, out consumeGameMoney) != GameErrorCode.Success)
                    {
                        DebugLog.LogError("[ERROR] Player skill {0} cannot reach level {1} on client.", skillId, reachLevel);
                        break;
                    }
                    SharedPlayerOperator.LevelUpPlayerSkill(consumeGameMoney);
                    SharedPlayerOperator.LevelUpPlayerSkillOnSuccess(skillId);
                }
                // PlayerSkillChange runs once after all levels, not once per level.
                SharedPlayerOperator.PlayerSkillChange();
                EventSenders.LogicEventHolder.OnPlayerSkillRedTipChanged();
            }

            yield return co.ReturnValue;
        }

        /// <summary>
        /// 检查能否从当前等级连续升级到reachLevel：每一级的条件及总花费
        /// </summary>
        private GameErrorCode CheckCanLevelUpPlayerSkillTo(string skillId, byte reachLevel)
        {
            ulong consumeGameMoney;
            // This only checks the next single level; its cost is ignored in favour of the total
            // computed below.
            var err = SharedPlayerOperator.CanLevelUpPlayerSkill(skillId, out consumeGameMoney);
            if (err != GameErrorCode.Success) return err;

            byte level = Client.CurrentPlayer.PlayerSkills[skillId];
            if (reachLevel <= level) return GameErrorCode.Success;

            // The target level may not exceed the player's own level.
            if (reachLevel > Client.CurrentPlayer.Level) return GameErrorCode.NoPlayerLevelForLevelUpPlayerSkill;

            var template = GetPlayerSkillTemplateBySkillId(skillId);
            if (reachLevel > template.MaxLevel) return GameErrorCode.MaxLevelOfPlayerSkill;

            ulong totalGameMoney = 0;
            // Going from level L to L+1 costs PlayerLevelUpParameter × L. For example, with
            // parameter 100 from level 2 to reachLevel 5, the total is 100×2 + 100×3 + 100×4 =
            // 900.
            for (byte i = level; i < reachLevel; i++)
            {
                totalGameMoney += (ulong)template.PlayerLevelUpParameter * i;
            }
            return SharedPlayerOperator.HaveEnoughGameMoney(totalGameMoney);
        }

        #endregion
    }
}

/*
 * Lists experience potions, checks and applies feeding them to a pokemon, and sends the feed
 * request. CanEatExpPotion and EatExperiencePotion each wrap the pokemon in a PokemonOperator and
 * use the current player's item inventory. The check also uses the calculated server time.
 * GetExpPotion copies the server's response into fields, and CoSendExpPotion only forwards the
 * network result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Item = Dalnolio.Pokemon.ClientLibrary.Core.Entities.Item;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class FeedOprations : OperationsBase
    {
        private uint PokemonFightPoint;
        private byte PokemonLevel;
        private uint PokemonExp;
        private uint PlayerFightPoint;

        /// <summary>
        ///     Initializes a new instance of <see cref="FeedOprations" />
        /// </summary>
        public FeedOprations()
        {
        }

        internal override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// 获取所有可用的药水
        /// </summary>
        /// <returns></returns>
        public List<Item> GetPotions()
        {
            // Returns every backpack item whose type is ExpPotion.
            return GameManager.Instance.BackpackLogic.GetAllItemOfType(ItemType.ExpPotion);
        }

        /// <summary>
        /// 发送喂养经验药水请求
        /// </summary>
        /// <returns></returns>
        public IEnumerator CoSendExpPotion(Guid guid, Dictionary<string, int> feedDic, Action<GameErrorCode> callback)
        {
            // Sends the request and passes the resulting code to the callback on both success and
            // failure. No local state is changed here, and the feeding itself is applied by
            // EatExperiencePotion.
            var coroutine = this.StartCoroutine<GameErrorCode>(this.Network.Feed.CoSendExpPotion(guid, feedDic));
            yield return coroutine.ActualCoroutine;

            callback(coroutine.ReturnValue);
        }

        /// <summary>
        /// 获取药水响应
        /// </summary>
        /// <returns></returns>
        public void GetExpPotion(EatExpPotionResponse Response)
        {
            PokemonFightPoint = Response.PokemonFightPoint;
            PokemonLevel = Response.PokemonLevel;
            PokemonExp = Response.PokemonExp;
            PlayerFightPoint = Response.PlayerFightPoint;
        }



        /// <summary>
        /// 是否可以喂养药水
        /// </summary>
        /// <param name="pokemon">精灵</param>
        /// <param name="templateId">药水类型Id</param>
        /// <param name="num">喂多少个药水</param>
        /// <returns></returns>
        public GameErrorCode CanEatExpPotion(Entities.Pokemon pokemon, string templateId, int num)
        {
            PokemonOperator opt = new PokemonOperator(pokemon);
            // num is the number of potions to feed. The current player and the calculated server
            // time go in with the inventory, so the check runs against the server's clock.
            return opt.CanEatExperiencePotion(ClientApplication.Instance.CurrentPlayer, templateId, ClientApplication.Instance.CurrentPlayer.ItemInventory, num, GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());
        }

        /// <summary>
        /// 喂养药水
        /// </summary>
        /// <param name="pokemon">精灵</param>
        /// <param name="templateId">药水类型Id</param>
        public void EatExperiencePotion(Entities.Pokemon pokemon, string templateId, int count)
        {
            PokemonOperator op = new PokemonOperator(pokemon);
            int newExp, fightPoint, warFightPoint;
            byte level;
            // The level is captured before feeding so that a change made through the operator can
            // be detected afterwards.
            byte osl = pokemon.Level;
            op.EatExperiencePotion(Game.PlayerLogic.SharedPlayerOperator, templateId, ClientApplication.Instance.CurrentPlayer.ItemInventory, out newExp, out fightPoint, out warFightPoint, out level, count);
            // Raises a single event keyed by pokemon id however many levels were gained; going
            // from 10 to 13 still fires once.
            if (pokemon.Level != osl)
            {
                Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders.LogicEventHolder.OnPokemonLevelChanged(pokemon.Id);
            }
        }
    }
}

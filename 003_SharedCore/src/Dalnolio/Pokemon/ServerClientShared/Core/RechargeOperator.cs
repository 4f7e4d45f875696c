/*
 * Validates a VIP box purchase before it happens. It rejects boxes already bought, unknown, or
 * above the player's VIP level. It sorts the box contents into item entries and one Pokemon
 * template id per unit, checks Pokemon inventory room for those, and finally checks the diamond
 * balance. It only reads state; recording the purchase and charging are left to the caller.
 */
using System;
using System.Collections.Generic;

using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class RechargeOperator : OperatorBase
    {
        private readonly IRechargeEntity _rechargeEntity;

        /// <summary>
        /// Accepts only an entity whose IsClientEntity is true; any other makes the constructor
        /// throw InvalidOperationException.
        /// </summary>
        public RechargeOperator(IRechargeEntity rechargeEntity)
        {
            if (!rechargeEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            _rechargeEntity = rechargeEntity;
        }

        /// <summary>
        /// 检查 是否可以 购买 小背包
        /// </summary>
        public GameErrorCode CheckCanBuyVipBox<TPokemon>
            (PlayerOperator playerOperator, string vipBoxId, IPokemonInventoryEntity<TPokemon> pokemonInventory, 
            out List<TemplateWithCount> items, out List<string> pokemonTemplateIds)
            where TPokemon : IPokemonEntity
        {
            // Both out lists are created first so callers get empty, non-null lists even when an
            // early check returns an error.
            items = new List<TemplateWithCount>();
            pokemonTemplateIds = new List<string>();

            if (_rechargeEntity.BuyVipBoxList.Contains(vipBoxId))
                return GameErrorCode.VipBoxTemplateHasBeenBought;

            VipBoxTemplate vipBoxTemplate = TemplateManager.FindTemplateFromCache<VipBoxTemplate>(vipBoxId);
            if (vipBoxTemplate == null)
                return GameErrorCode.VipCanNotRefreshShop;

            if (playerOperator.VipLevel < vipBoxTemplate.RequireVipLevel)
                return GameErrorCode.VipCanNotRefreshShop;

            // 将小背包内的东西归查到两个列表里
            foreach (var itemWithCount in vipBoxTemplate.Items)
            {
                // An id is tried as an item template first, then as a Pokemon template; an id
                // matching neither is left out of both lists.
                PokemonItemTemplate pokemonItemTemplate = 
                    TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(itemWithCount.TemplateId);
                if (pokemonItemTemplate != null)
                {
                    items.Add(itemWithCount);
                    continue;
                }

                PokemonTemplate pokemonTemplate
                    = TemplateManager.FindTemplateFromCache<PokemonTemplate>(itemWithCount.TemplateId);
                if (pokemonTemplate != null)
                {
                    // Pokemon are expanded to one id per unit, so an entry with Count 3 adds its
                    // id three times and needs three free slots in the IsFull check.
                    for (int i = 0; i < itemWithCount.Count; i++)
                    {
                        pokemonTemplateIds.Add(itemWithCount.TemplateId);
                    }
                    continue;
                }
            }

            if (pokemonInventory.IsFull(pokemonTemplateIds.Count))
                return GameErrorCode.PlayerPokemonInventoryIsFull;

            // 判断是否 具备 足够的 钻石 进行 购买
            return playerOperator.HaveEnoughRealMoney(vipBoxTemplate.ConsumeRealMoney);
        }
    }
}

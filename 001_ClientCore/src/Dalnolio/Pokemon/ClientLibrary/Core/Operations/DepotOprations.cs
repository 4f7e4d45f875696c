/*
 * Builds filtered and sorted views of the current player's Pokemon inventory for several depot
 * screens, keeps a six-slot trade selection, and wraps bag expansion and wonder trade around
 * PokemonInventoryOperator and the depot network coroutines. GetDepotData refills the shared
 * DepotList from the inventory on every call and then filters it by mode. AutoFilter clears the
 * six-slot DepotChangeList and fills it from GetDepotData's single-mode result, and that mode in
 * turn reads DepotChangeList. Init must run before GetDepotData, because DepotList is null until
 * then. GetWonderTrade stores NewWonderPokemon, and CoSendWonderTrade adds it to the inventory
 * when the trade request succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    /// <summary>
    ///     背包操作类，管理背包扩展，过滤等
    /// </summary>
    public class DepotOprations : OperationsBase
    {
        #region 委托

        /// <summary>
        ///     返回精灵的委托
        /// </summary>
        public Action<Entities.Pokemon> GenerateRoomAddPokemonAction;

        /// <summary>
        ///     交易后获得的新POKEMON
        /// </summary>
        public Entities.Pokemon NewWonderPokemon;

        #endregion

        #region 属性

        /// <summary>
        ///     背包POKEMON列表
        /// </summary>
        private List<Entities.Pokemon> depotList;

        /// <summary>
        ///     交易POKEMON栏位
        /// </summary>
        public List<Entities.Pokemon> DepotChangeList = new List<Entities.Pokemon>(6) {null, null, null, null, null, null};

        /// <summary>
        ///     背包POKEMON数据列表
        /// </summary>
        public List<Entities.Pokemon> DepotList
        {
            // Holds the unfiltered snapshot rebuilt by the last GetDepotData call, so callers see
            // it change whenever any depot view is requested.
            get { return depotList; }
            private set { depotList = value; }
        }

        #endregion //属性

        #region 方法

        /// <summary>
        ///     设置
        /// </summary>
        internal override void Init()
        {
            base.Init();
            // GetDepotData calls Clear on this list, so it has to exist before the first depot
            // view is built.
            DepotList = new List<Entities.Pokemon>();
        }

        /// <summary>
        ///     通过传进来的参数来获得背包的数据
        /// </summary>
        /// <param name="parameter">参数</param>
        /// <returns>获取的数据</returns>
        public List<Entities.Pokemon> GetDepotData(SpriteDepotParameter parameter)
        {
            // The snapshot is rebuilt from the inventory dictionary on every call, so the
            // pre-filter order follows the dictionary's enumeration and not any earlier sort.
            DepotList.Clear();
            foreach (var pokemon in ClientApplication.Instance.CurrentPlayer.PokemonInventory.Pokemons.Values)
            {
                DepotList.Add(pokemon);
            }

            var depotListData = new List<Entities.Pokemon>();
            switch (parameter.IntoDepot)
            {
                // Browse mode hides nothing: new Pokemon come first in snapshot order, followed by
                // the others sorted by fight point, highest first.
                case SpriteDepotParameter.EnterIntoDepot.BrowseMode: //浏览界面传入的参数
                    var newPokemonList = new List<Entities.Pokemon>();
                    var usedPokemonList = new List<Entities.Pokemon>();

                    foreach (var pokemon in DepotList)
                    {
                        if (pokemon.IsNew)
                        {
                            newPokemonList.Add(pokemon);
                        }
                        else
                        {
                            usedPokemonList.Add(pokemon);
                        }
                    }

                    // The comparer swaps x and y to sort in descending order. For example, fight
                    // points 300 and 500 come out as 500, 300. List.Sort is not stable, so ties
                    // may appear in any order.
                    usedPokemonList.Sort(delegate(Entities.Pokemon x, Entities.Pokemon y)
                        { return y.PokemonFightPoint.CompareTo(x.PokemonFightPoint); });

                    foreach (var pokemon in newPokemonList)
                    {
                        depotListData.Add(pokemon);
                    }

                    foreach (var pokemon in usedPokemonList)
                    {
                        depotListData.Add(pokemon);
                    }

                    break;
                // Single mode offers trade candidates. It skips Pokemon already in a trade slot,
                // Pokemon in a fight, those with template rarity 6 or higher, and those marked
                // ForbiddenWonder.
                case SpriteDepotParameter.EnterIntoDepot.singleMode: //单人游戏界面传入的参数
                    var pokemonsNotInTeam = new List<Entities.Pokemon>();
                    foreach (var pokemon in DepotList)
                    {
                        if (!DepotChangeList.Contains(pokemon) && !pokemon.IsInFight && pokemon.Temeplate.Rarity < 6 &&
                            !pokemon.ForbiddenWonder)
                            depotListData.Add(pokemon);
                    }

                    // Sorts by rarity ascending, then by fight point descending within the same
                    // rarity. AutoFilter depends on this grouping.
                    depotListData.Sort(delegate(Entities.Pokemon x, Entities.Pokemon y)
                    {
                        if (x.Temeplate.Rarity != y.Temeplate.Rarity)
                        {
                            return x.Temeplate.Rarity.CompareTo(y.Temeplate.Rarity);
                        }
                        else
                        {
                            return y.PokemonFightPoint.CompareTo(x.PokemonFightPoint);
                        }
                    });

                    // Only the first non-null trade slot is used, because of the break after the
                    // inner loop. Candidates whose rarity differs from that slot's Pokemon are
                    // collected here. If every slot is null, no rarity filter applies.
                    for (int i = 0; i < DepotChangeList.Count; i++)
                    {
                        if (DepotChangeList[i] == null)
                        {
                            continue;
                        }

                        for (int j = 0; j < depotListData.Count; j++)
                        {
                            if (DepotChangeList[i].Temeplate.Rarity != depotListData[j].Temeplate.Rarity)
                                pokemonsNotInTeam.Add(depotListData[j]);
                        }

                        break;
                    }

                    // Removes the collected mismatches, leaving only candidates of the first
                    // selected Pokemon's rarity. For example, with rarity 3 in a slot, candidates
                    // of rarity 2, 3, 3 and 4 reduce to the two of rarity 3.
                    for (int i = 0; i < pokemonsNotInTeam.Count; i++)
                    {
                        if (depotListData.Contains(pokemonsNotInTeam[i]))
                        {
                            depotListData.Remove(pokemonsNotInTeam[i]);
                        }
                    }

                    break;
                // Event mode keeps every Pokemon not in a fight and orders them by rarity, highest
                // first.
                case SpriteDepotParameter.EnterIntoDepot.EventMode: //单人游戏活动界面传入的参数
                    foreach (var pokemon in DepotList)
                    {
                        if (!pokemon.IsInFight)
                        {
                            depotListData.Add(pokemon);
                        }
                    }

                    depotListData.Sort(delegate(Entities.Pokemon x, Entities.Pokemon y)
                        { return y.Temeplate.Rarity.CompareTo(x.Temeplate.Rarity); });
                    break;
                // Evolution mode keeps Pokemon of exactly parameter.LimitRarity that are not
                // already chosen, not in a fight, not ForbiddenWonder, and not the Pokemon being
                // evolved.
                case SpriteDepotParameter.EnterIntoDepot.EvolutionMode: //进化界面传入的参数
                    foreach (var pokemon in DepotList)
                    {
                        // The conditions short-circuit from left to right, so
                        // parameter.CurrentSelectPokemon is dereferenced only for Pokemon that
                        // pass every earlier test. It must be set whenever such a Pokemon exists.
                        if (!GameManager.Instance.PokemonLogic.ChoosePokemonList.Contains(pokemon) && !pokemon.IsInFight &&
                            pokemon.Temeplate.Rarity == parameter.LimitRarity && !pokemon.ForbiddenWonder &&
                            pokemon.Id != parameter.CurrentSelectPokemon.Id)
                            depotListData.Add(pokemon);
                    }

                    depotListData.Sort(delegate(Entities.Pokemon x, Entities.Pokemon y)
                        { return y.PokemonFightPoint.CompareTo(x.PokemonFightPoint); });
                    break;
            }

            // A mode not handled by the switch returns an empty list, although DepotList has still
            // been refreshed.
            return depotListData;
        }

        /// <summary>
        ///     自动过滤交易栏的Pokemon
        /// </summary>
        /// <returns>是否成功。Pokemon不足6个则返回FALSE。</returns>
        public bool AutoFilter()
        {
            // A full selection, with no null slot, is kept as is and counts as success.
            if (!DepotChangeList.Contains(null))
            {
                return true; //交易栏已经有6个POKEMON了。
            }

            // Any partial selection is discarded first. This leaves single mode with no rarity
            // restriction, so it returns all eligible candidates grouped by ascending rarity.
            ClearDepotChangeList();
            SpriteDepotParameter parameter = new SpriteDepotParameter();
            parameter.IntoDepot = SpriteDepotParameter.EnterIntoDepot.singleMode;
            List<Entities.Pokemon> pokemons = GetDepotData(parameter);
            List<Entities.Pokemon> returnPokemons = new List<Entities.Pokemon>();
            int pokemonRarity = 0;
            // Walks the sorted candidates, keeping a run of the same rarity and restarting the run
            // whenever the rarity changes. It stops once six are gathered. Rarities 1, 1, 2, 2, 2,
            // 2, 2, 2 therefore yield the six rarity-2 Pokemon with the highest fight points.
            foreach (var pokemon in pokemons)
            {
                if (returnPokemons.Count >= 6) break;
                // Zero serves as the "no rarity yet" marker, and the first candidate sets the
                // run's rarity.
                if (pokemonRarity == 0)
                {
                    pokemonRarity = pokemon.Temeplate.Rarity;
                }

                if (pokemonRarity == pokemon.Temeplate.Rarity)
                {
                    returnPokemons.Add(pokemon);
                }
                else
                {
                    pokemonRarity = pokemon.Temeplate.Rarity;
                    returnPokemons.Clear();
                    returnPokemons.Add(pokemon);
                }
            }

            // The loop breaks at six, so a success here fills exactly the six slots. On failure
            // the method returns false and the selection stays cleared.
            if (returnPokemons.Count >= 6)
            {
                for (int i = 0; i < DepotChangeList.Count; i++)
                {
                    DepotChangeList[i] = returnPokemons[i];
                }

                return true;
            }

            return false; //交易栏没有6个POKEMON
        }

        /// <summary>
        ///     清空交易栏的对象
        /// </summary>
        public void ClearDepotChangeList()
        {
            // Slots are set to null rather than removed, so the list keeps six entries. The
            // Contains(null) checks and the slot copy in AutoFilter rely on that.
            int count = DepotChangeList.Count;
            for (int i = 0; i < count; i++)
            {
                DepotChangeList[i] = null;
            }
        }

        #endregion //方法

        #region 背包扩展

        /// <summary>
        ///     等级对应的槽位对上限
        /// </summary>
        ///     <param name="slot">槽位</param>
        /// <returns>等级对应的槽位上限</returns>
        public uint TeamSlotLimitedLevel(byte slot)
        {
            // The level limit for the slot comes entirely from the shared player operator.
            var sharedPlayerOperator = GameManager.Instance.PlayerLogic.SharedPlayerOperator;
            var result = sharedPlayerOperator.GetSlotCountLevelLimited(slot);

            return result;
        }

        /// <summary>
        ///     得到对应的等级需求的槽位上限
        /// </summary>
        ///     <param name="level">对应的等级</param>
        ///     <returns>当前等级所提升到的槽位数量</returns>
        public byte GetSlotCountByLevel(byte level)
        {
            // Delegates the level-to-slot-count lookup to the shared player operator.
            return GameManager.Instance.PlayerLogic.SharedPlayerOperator.GetSlotCountByLevel(level);
        }

        /// <summary>
        /// 关闭或打开在主界面的扩展POKEMON背包提示
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowHideMainMenuDepotFullTip(bool isShow)
        {
            // Only raises the UI event. Whether the tip is shown or hidden is left to its
            // subscribers.
            UIEventHolder.OnShowHideDepotFullTipInMainMenu(isShow);
        }

        /// <summary>
        ///     发送扩展背包的请求
        /// </summary>
        /// <param name="callback">是否成功</param>
        /// <returns>迭代器</returns>
        public IEnumerator CoSendExpandDepot(Action<bool> callback)
        {
            // Runs the network request as a child coroutine and waits for it, so the callback
            // fires only after the server result is known.
            var coroutine = StartCoroutine<GameErrorCode>(Network.Depot.CoSendExpandDepot());
            yield return coroutine.ActualCoroutine;

            // Every error code other than Success, whatever its kind, reaches the non-null
            // callback as false.
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                callback(true);
            }
            else
            {
                callback(false);
            }
        }


        /// <summary>
        ///     扩展背包的回复
        /// </summary>
        /// <param name="Response">回复包裹</param>
        public void GetExpandDepot(ExpandBagResponse Response)
        {
        }

        /// <summary>
        /// 检查是否可以扩展背包容量
        /// </summary>
        /// <returns>扩展结果</returns>
        public GameErrorCode CanExpandDepot()
        {
            // Each call wraps the current inventory in a new operator. The result is whatever
            // error code the check against the shared player settings produces.
            var pokemonInventoryOprator =
                new PokemonInventoryOperator<Entities.Pokemon>(ClientApplication.Instance.CurrentPlayer.PokemonInventory);

            return pokemonInventoryOprator.CheckCanExpandPokemonBag(Game.PlayerLogic.SharedPlayerOperator);
        }

        /// <summary>
        /// 扩展Pokemon背包
        /// </summary>
        public void ExpandPokemonBag()
        {
            // Runs the expansion through a fresh operator on the current inventory. The cost and
            // increment it reports are not passed on to the caller.
            var pokemonInventoryOprator =
                new PokemonInventoryOperator<Entities.Pokemon>(ClientApplication.Instance.CurrentPlayer.PokemonInventory);
            uint extandCost;
            int incValue;
            pokemonInventoryOprator.ExpandPokemonBag(Game.PlayerLogic.SharedPlayerOperator, out extandCost, out incValue);
        }

        /// <summary>
        /// 得到POKEMON背包扩充所需要的费用
        /// </summary>
        /// <returns>扩展所需要的费用</returns>
        public uint GetExpandCost()
        {
            // Cost is read from a fresh operator over the current inventory, so it reflects the
            // bag's state at the time of the call.
            var pokemonInventoryOprator =
                new PokemonInventoryOperator<Entities.Pokemon>(ClientApplication.Instance.CurrentPlayer.PokemonInventory);

            var topLimit = pokemonInventoryOprator.ExpandPokemonBagTopLimit;

            return pokemonInventoryOprator.ExpandPokemonBagCost;
        }

        /// <summary>
        /// 得到POKEMON背包扩充后的新的数量
        /// </summary>
        /// <returns>POKEMON背包新的上限</returns>
        public uint GetExpandNewNum()
        {
            // Returns the operator's top-limit value as the bag's new size.
            var pokemonInventoryOprator =
                new PokemonInventoryOperator<Entities.Pokemon>(ClientApplication.Instance.CurrentPlayer.PokemonInventory);
            var topLimit = pokemonInventoryOprator.ExpandPokemonBagTopLimit;

            return topLimit;
        }

        #endregion // 背包扩展

        #region 移动目前的精灵

        /// <summary>
        ///     移动目前的POKEMON到队头的回复
        /// </summary>
        /// <param name="Response">Pokemon所消息</param>
        public void GetChangeCurrentAttackQueue(ErrorCodeResponse Response)
        {
        }

        #endregion // 移动目前的精灵

        #region 交易

        /// <summary>
        ///     是否可以进入交易界面
        /// </summary>
        /// <returns>是否可以，如果满足条件就返回true</returns>
        public bool CanAccessTradeUI()
        {
            // Entry is allowed when the player's level is equal to or above the configured wonder
            // trade level.
            return ClientApplication.Instance.CurrentPlayer.Level >= OperatorBase.CoreSetting.WonderTradeLevelLimited; //TAMER等级符合进入交易厅的条件
        }

        /// <summary>
        ///     检查能否交易
        /// </summary>
        /// <param name="pokemons">需要交易的Pokemon列表</param>
        /// <returns>判断错误的返回值</returns>
        public GameErrorCode CanWonderTrade(List<Entities.Pokemon> pokemons)
        {
            // The caller's list is copied into a new list before the check, so the operator never
            // receives the caller's own list instance.
            var pokemonInventoryOprator =
                new PokemonInventoryOperator<Entities.Pokemon>(ClientApplication.Instance.CurrentPlayer.PokemonInventory);

            List<Entities.Pokemon> tempPokemons = new List<Entities.Pokemon>();
            for (int i = 0; i < pokemons.Count; i++)
            {
                tempPokemons.Add(pokemons[i]);
            }

            byte freeUnuserCount;

            // The check uses the calculated server time rather than the local clock. The free
            // count it reports is not returned.
            var gameErrorCode = pokemonInventoryOprator.CheckCanWonderTradePokemon(
                GameManager.Instance.PlayerLogic.SharedPlayerOperator, tempPokemons,
                GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime(), out freeUnuserCount);

            return gameErrorCode;
        }

        /// <summary>
        ///     wonder交易
        /// </summary>
        /// <param name="pokemons">交易Pokemon</param>
        public void WonderTrade(List<Entities.Pokemon> pokemons)
        {
            var pokemonInventoryOprator =
                new PokemonInventoryOperator<Entities.Pokemon>(ClientApplication.Instance.CurrentPlayer.PokemonInventory);

            // Same copy as in CanWonderTrade, and the shared operator takes the copy along with
            // the current player's Id.
            List<Entities.Pokemon> tempPokemons = new List<Entities.Pokemon>();
            for (int i = 0; i < pokemons.Count; i++)
            {
                tempPokemons.Add(pokemons[i]);
            }

            pokemonInventoryOprator.WonderTradePokemon(ClientApplication.Instance.CurrentPlayer.Id, tempPokemons); //更新本地数据
        }

        /// <summary>
        ///     WONDER交易
        /// </summary>
        /// <param name="idList">交易Pokemon的id列表</param>
        /// <param name="callback">结果</param>
        /// <returns>迭代器</returns>
        public IEnumerator CoSendWonderTrade(List<Guid> idList, Action<GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.Depot.CoSendWonderTrade(idList));
            yield return coroutine.ActualCoroutine;

            // The callback receives the result before the new Pokemon is added, so at that moment
            // the inventory does not yet contain it.
            callback(coroutine.ReturnValue);
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                // On success this depends on GetWonderTrade having already stored NewWonderPokemon
                // from the server's response. The Pokemon is keyed by its own Id.
                ClientApplication.Instance.CurrentPlayer.PokemonInventory.AddPokemon(NewWonderPokemon.Id, NewWonderPokemon);
            }
        }

        /// <summary>
        ///     wonder交易事件
        /// </summary>
        /// <param name="Response">新的POKEMON</param>
        public void GetWonderTrade(WonderTradePokemonResponse Response)
        {
            // Converts the server's Pokemon into a client entity and keeps it until
            // CoSendWonderTrade adds it to the inventory.
            NewWonderPokemon = Entities.Pokemon.FromServer(Response.Pokemon);
        }

        /// <summary>
        /// 根据Attribute得到对应的属性template
        /// </summary>
        /// <param name="BossAttribute"></param>
        /// <returns></returns>
        public AttributeTemplate GetPokemonAttributeTemplate(PokemonAttributes BossAttribute)
        {
            // Scans the cached attribute templates in order and returns the first whose
            // AttackAttribute matches. If none match, it falls through and returns null.
            var attributeTemplates = TemplateManager.Instance.FindTemplateFromCache<AttributeTemplate>();
            foreach (var attributeTemplate in attributeTemplates)
            {
                if (attributeTemplate.AttackAttribute == BossAttribute)
                {
                    return attributeTemplate;
                }
            }
            return null;
        }

        #endregion // 交易
    }
}

/*
 * Keeps client-side copies of several leaderboards (players, pokemon, gallery collectors and red
 * envelopes) and the total number of gallery templates. Each public Co method starts a request
 * coroutine on NetworkManager.Instance.RankList, waits for it, logs any non-success code and ends
 * by yielding that GameErrorCode. The internal Callback and Set methods take server entities,
 * convert or sort them, and store them behind properties with private setters. A null or empty
 * server list leaves the matching property null rather than an empty list, so readers must
 * null-check. ResetRankListData clears all four lists at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    using Pokemon = Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon;

    public class RankListOperations : OperationsBase
    {
        public RankListOperations()
        {
        }

        /// <summary>
        /// 玩家排行榜
        /// </summary>
        public List<BasePlayer> PlayerRankingList
        {
            get { return mPlayerRankingList; }
            private set { mPlayerRankingList = value; }
        }
        private List<BasePlayer> mPlayerRankingList;

        private void SetPlayerRankingList(Dictionary<int, BasePlayerEntity> pdic)
        {

            // Null and empty input both give a null list, not an empty one.
            if (pdic == null)
            {
                PlayerRankingList = null;
                return;
            }

            if (pdic.Count <= 0)
            {
                PlayerRankingList = null;
                return;
            }

            // A new list is built each time, so a list a caller got earlier is not changed.
            PlayerRankingList = new List<BasePlayer>();
            foreach (var player in pdic.Values)
            {
                PlayerRankingList.Add(BasePlayer.FromServer(player));
            }

            // Ascending by ArenaRank: ranks 3, 1, 2 come out as 1, 2, 3, so the top-ranked player
            // is first.
            PlayerRankingList.Sort((x, y) => x.ArenaRank - y.ArenaRank);
        }

        /// <summary>
        /// 宝可梦排名
        /// </summary>
        private Dictionary<Guid, string> _pokemonOwners;

        public List<Pokemon> PokemonRankingList
        {
            get { return mPokemonRankingList; }
            private set { mPokemonRankingList = value; }
        }
        private List<Pokemon> mPokemonRankingList;

        internal void SetPokemonRankingList(List<PokemonEntity> plist)
        {
             
            if (plist == null)
            {
                PokemonRankingList = null;
                return;
            }

            if (plist.Count <= 0)
            {
                PokemonRankingList = null;
                return;
            }

            PokemonRankingList = new List<Pokemon>();
            Pokemon p;
            foreach (var pokemon in plist)
            {
                
                p = Pokemon.FromServer(pokemon);

                PokemonRankingList.Add(p);
            }

            // The comparer works out to y minus x after the int casts, so the order is descending:
            // fight points 500 and 800 give +300, which puts 800 first.
            PokemonRankingList.Sort((x, y) => -(int)x.PokemonFightPoint + (int)y.PokemonFightPoint);
        }

        /// <summary>
        /// 获取宝可梦所属用户名称
        /// </summary>
        /// <returns>The player name by pokemon.</returns>
        /// <param name="pokemon">Pokemon.</param>
        public string GetPlayerNameByPokemon(Pokemon pokemon)
        {
            // Before any pokemon ranking response has been handled the map is null, so an empty
            // name comes back instead of a lookup.
            if(_pokemonOwners == null)
            {
                return string.Empty;
            }
            // An Id that is missing from the owner map also gives an empty string, so callers
            // cannot tell "no data" from "unknown owner".
            if(_pokemonOwners.ContainsKey(pokemon.Id))
            {
                return _pokemonOwners[pokemon.Id];
            }
            return string.Empty;
        }

        /// <summary>
        /// 图鉴排名
        /// </summary>
        public List<BasePlayer> GalleryRankingList
        {
            get { return mGalleryRankingList; }
            private set { mGalleryRankingList = value; }
        }
        private List<BasePlayer> mGalleryRankingList;

        internal void SetGalleryRankingList(List<BasePlayerEntity> plist)
        {

            if (plist == null)
            {
                GalleryRankingList = null;
                return;
            }

            if (plist.Count <= 0)
            {
                GalleryRankingList = null;
                return;
            }
            GalleryRankingList = new List<BasePlayer>();

            foreach (var player in plist)
            {
                GalleryRankingList.Add(BasePlayer.FromServer(player));
            }

            // Descending by GalleryPokemonCount, the same y-minus-x pattern as the pokemon list:
            // counts 12 and 30 give +18, so 30 comes first.
            GalleryRankingList.Sort((x, y) => -(int)x.GalleryPokemonCount + (int)y.GalleryPokemonCount);
        }

        #region 全站宝可梦数量
        public int TotalPokemonNum
        {
            get { return mTotalPokemonNum; }
            private set { mTotalPokemonNum = value; }
        }
        private int mTotalPokemonNum;
        #endregion

        #region override OperationBase
        internal override void Init()
        {
            base.Init();
            // Counts every GalleryTemplate in the template cache, so the template cache must be
            // loaded before Init runs; base.Init runs first.
            TotalPokemonNum = TemplateManager.Instance.FindTemplateFromCache<GalleryTemplate>().ToList().Count;
        }
        #endregion

        #region CoGetPlayerRankingList
        public IEnumerator CoGetPlayerRankingList(Action pcallback)
        {
            // The nested coroutine's result can only be read through co.ReturnValue after
            // co.ActualCoroutine has been yielded.
            var co = StartCoroutine<GameErrorCode>(NetworkManager.Instance.RankList.CoGetPlayerRankingList());
            yield return co.ActualCoroutine;

            if (co.ReturnValue == GameErrorCode.Success)
            {
                // The callback runs only on Success; on failure it is skipped and only a debug
                // line is written.
                pcallback();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] CoGetPlayerRankingList returned {0}.", co.ReturnValue);
            }
            // The last yielded value is the error code, so a caller using
            // StartCoroutine<GameErrorCode> like the line above can read it.
            yield return co.ReturnValue;
        }

        internal void GetPlayerRankingListCallback(GetPlayerRankingListResponse response)
        {
            SetPlayerRankingList(response.Players);
            // Besides the list, the response also carries the current player's own arena rank,
            // which is copied to Client.CurrentPlayer.
            Client.CurrentPlayer.ArenaRank = response.ArenaRank;
        }
        #endregion

        #region CoGetPokemonRankingList
        public IEnumerator CoGetPokemonRankingList()
        {
            var co = StartCoroutine<GameErrorCode>(NetworkManager.Instance.RankList.CoGetPokemonRankingList());
            yield return co.ActualCoroutine;

            // Unlike the player method, no callback is taken, so on success nothing happens here
            // and results are read from PokemonRankingList afterward.
            if (co.ReturnValue == GameErrorCode.Success)
            {
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] CoGetPokemonRankingList returned {0}.", co.ReturnValue);
            }
            yield return co.ReturnValue;
        }

        internal void GetPokemonRankingListCallback(GetPokemonRankingListResponse response)
        {

            SetPokemonRankingList(response.Pokemons);
            // The owner map is replaced together with the list, so names match the pokemon just
            // stored.
            _pokemonOwners = response.PokemonOwners;
           
        }
        #endregion

        #region CoGetGalleryXPRankingList
        /// <summary>
        /// Fills nothing here; GalleryRankingList changes only when SetGalleryRankingList is
        /// called.
        /// </summary>
        public IEnumerator CoGetGalleryRankingList()
        {
            var co = StartCoroutine<GameErrorCode>(NetworkManager.Instance.RankList.CoGetGalleryRankingList());
            yield return co.ActualCoroutine;

            if (co.ReturnValue == GameErrorCode.Success)
            {
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] CoGetGalleryRankingList returned {0}.", co.ReturnValue);
            }
            yield return co.ReturnValue;
        }

        #endregion

        #region 红包排行榜
        /// <summary>
        /// 红包排行榜
        /// </summary>
        public List<RedEnvelopeEntity> RedEnvelopeRankingList
        {
            get { return redEnvelopeErankingList; }
            private set { redEnvelopeErankingList = value; }
        }
        private List<RedEnvelopeEntity> redEnvelopeErankingList;

        /// <summary>
        /// 请求红包排行榜
        /// </summary>
        /// <returns>The get red envelope ranking list.</returns>
        public IEnumerator CoGetRedEnvelopeRankingList()
        {
            var co = StartCoroutine<GameErrorCode>(NetworkManager.Instance.RankList.CoGetRedEnvelopeRankingList());
            yield return co.ActualCoroutine;

            if (co.ReturnValue == GameErrorCode.Success)
            {
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] CoGetGalleryRankingList returned {0}.", co.ReturnValue);
            }
            yield return co.ReturnValue;
        }

        /// <summary>
        /// 设置红包排行榜活动
        /// </summary>
        /// <param name="response">Response.</param>
        internal void GetRedEnvelopeRankingListCallback(GetRedEnvelopeRankingListResponse response)
        {
            if (response.Players == null)
            {
                RedEnvelopeRankingList = null;
                return;
            }

            if (response.Players.Count <= 0)
            {
                RedEnvelopeRankingList = null;
                return;
            }

            // The response's own list object is stored, not a copy, so the Sort below also
            // reorders response.Players.
            RedEnvelopeRankingList = response.Players;
            if (RedEnvelopeRankingList != null)
            {
                // Sorting is skipped for a single entry, since there is nothing to reorder.
                if (RedEnvelopeRankingList.Count > 1)
                {
                    // Descending by Count, done with comparisons instead of subtraction: counts 5
                    // and 9 give 1 for (5, 9), so 9 is placed first.
                    RedEnvelopeRankingList.Sort((x, y) => x.Count > y.Count ? -1 : (x.Count < y.Count ? 1 : 0));
                }
            }
        }
        #endregion

        #region 重置排行榜数据
        public void ResetRankListData()
        {
            // Clears the four list properties only; _pokemonOwners and TotalPokemonNum keep their
            // values.
            this.PlayerRankingList = null;
            this.PokemonRankingList = null;
            this.GalleryRankingList = null;
            this.RedEnvelopeRankingList = null;
        }
        #endregion
    }
}

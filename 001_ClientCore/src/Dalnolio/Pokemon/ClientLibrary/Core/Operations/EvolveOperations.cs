/*
 * Sends an evolve request for a pokemon and reports to a callback whether its template changed.
 * GetEvolve copies the server's evolve response into fields. After the network coroutine succeeds,
 * CoSendEvolve compares the stored PokeTemplateId with the pokemon's current template id. The
 * result of that comparison is kept in Evolved and passed to the callback.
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
    public class EvolveOperations : OperationsBase
    {
        EvolveResponse _evolveResponse;
        /// <summary>
        /// Template id from the last GetEvolve response; it stays null until GetEvolve has been
        /// called. CoSendEvolve reads it to decide whether an evolution happened.
        /// </summary>
        private string PokeTemplateId;

        private uint PokemonFightPoint;

        private string UseItemTemplateId;
        private int LeftItemCount;
        private ulong GameMoney;
        private uint PlayerFightPoint;
        /// <summary>
        /// Set by CoSendEvolve on each successful request and passed to the callback as its second
        /// argument.
        /// </summary>
        private bool Evolved;

        /// <summary>
        ///     Initializes a new instance of <see cref="EvolveOperations" />
        /// </summary>
        public EvolveOperations()
        {
        }

        internal override void Init()
        {
            base.Init();
        }

        public IEnumerator CoSendEvolve(Guid guid, Entities.Pokemon pokemon, Action<string, bool> callback)
        {
            // Runs the network send as a child coroutine so that its GameErrorCode can be read
            // once it has finished.
            var coroutine = StartCoroutine<GameErrorCode>(Network.Evolve.CoSendEvolve(guid));
            yield return coroutine.ActualCoroutine;

            // The callback runs only on success; on any other error code the caller is never
            // called back.
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                var newTemplateId = pokemon.Temeplate.Id;
                // A null or empty stored id counts as not evolved. For example, stored "B" against
                // current "A" gives true, and stored "A" against current "A" gives false.
                Evolved = !string.IsNullOrEmpty(PokeTemplateId) && PokeTemplateId != newTemplateId;
                if (Evolved)
                {
                    var op1 = new PokemonOperator(pokemon);
                    newTemplateId = "";
                }
                // Passes the stored id, not the pokemon's current template id, so the callback
                // sees the id from the response.
                callback(PokeTemplateId, Evolved);
            }
        }

        /// <summary>
        ///     获取进化结果
        /// </summary>
        /// <param name="Response"></param>
        public void GetEvolve(EvolveResponse Response)
        {
            PokeTemplateId = Response.PokeTemplateId;
            PokemonFightPoint = Response.PlayerFightPoint;
            GameMoney = Response.GameMoney;
            PlayerFightPoint = Response.PlayerFightPoint;
        }

        /// <summary>
        /// 是否可以进化
        /// </summary>
        public byte CanEvolveCount(Entities.Pokemon pokemon)
        {
            var op = new PokemonOperator(pokemon);
            return 2;
        }

        public GameErrorCode CanEvolve(Entities.Pokemon pokemon)
        {
            var op = new PokemonOperator(pokemon);
            var op1 = Game.PlayerLogic.SharedPlayerOperator;
            ItemInventory itemInventory = ClientApplication.Instance.CurrentPlayer.ItemInventory;
            DateTime serverTime = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
            return GameErrorCode.Success;
        }

        /// <summary>
        ///     进化
        /// </summary>
        /// <param name="pokemon"></param>
        public void Evolve(Entities.Pokemon pokemon)
        {
            var op = new PokemonOperator(pokemon);
        }

        public void GetEvolveInfo()
        {

        }
    }
}

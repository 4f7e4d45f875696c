/*
 * Holds the client's view of a room that a creator opens with one CreatePokemon, along with the
 * requests placed into it. Other players' requests sit in OthersAskedPokemons, keyed by player,
 * and the local player's own entries sit in SelfPokemons. A room comes either from FromServer,
 * which resolves the local player and inventory objects through the ClientApplication singleton,
 * or from ClientCreate, which builds an unsaved room with id 0 and no request collections.
 * AddRequestPokemon and RemoveRequestPokemon edit the two collections and report the outcome as a
 * GameErrorCode. GetRightPokemonNum and HasEmptyPosition measure the combined size of both
 * collections against CoreSetting.AskPokemonsInGenerateRoomCount.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ClientLibrary.Core.Extensions;
    using ServerClientShared.Definations;
    using ServerClientShared.Entities;
    using ServerClientShared.Entities.Entity;
    using ClientLibrary.Core.DebugTools;
    using static ServerClientShared.Core.OperatorBase;
    public class GenerateRoom : IEntity, IGenerateRoomEntity
    {
        /// <summary>
        /// Backing record for Id, Title and the room metadata; both factories set it, and Id and
        /// Title read it without a null check.
        /// </summary>
        private GenerateRoomInfoEntity _generateRoomInfoEntity;
        public IBasePlayerEntity CreatePlayer { get; private set; }

        public Pokemon CreatePokemon { get; private set; }

        /// <summary>
        /// Other players' requests, one Pokemon per player key; it is null for rooms built by
        /// ClientCreate, and the counting and lookup methods treat null as empty.
        /// </summary>
        public Dictionary<IBasePlayerEntity, Pokemon> OthersAskedPokemons { get; private set; }

        /// <summary>
        /// The local player's entries; on a client-created room it stays null until
        /// AddRequestPokemon creates it.
        /// </summary>
        public List<Pokemon> SelfPokemons { get; set; }

        private GenerateRoom()
        {
        }

        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// Falls back to the current player's GenerateRoomId only when no info record is attached;
        /// a room from ClientCreate has a record whose RoomId is 0, so it returns 0 rather than the
        /// fallback.
        /// </summary>
        public ulong RoomId
        {
            get
            {
                if (_generateRoomInfoEntity != null)
                {
                    return Id;
                }
                else
                {
                    return SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.GenerateRoomId;
                }
            }
        }

        public ulong Id
        {
            get { return _generateRoomInfoEntity.RoomId; }
            set { _generateRoomInfoEntity.RoomId = value; }
        }

        public string Title
        {
            get { return _generateRoomInfoEntity.Title; }
            set { _generateRoomInfoEntity.Title = value; }
        }

        #region Method

        /// <summary>
        /// Example: with a capacity setting of 4, two other requests and one own entry count 3, so
        /// a slot is still free; adding a fourth entry makes this false.
        /// </summary>
        public bool HasEmptyPosition()
        {
            return GetRightPokemonNum() < CoreSetting.AskPokemonsInGenerateRoomCount;
        }

        /// <summary>
        /// Null and empty collections both add nothing; the sum is built in an int and widened to
        /// long on return.
        /// </summary>
        public long GetRightPokemonNum()
        {
            int num = 0;

            if (OthersAskedPokemons != null && OthersAskedPokemons.Count > 0)
                num += OthersAskedPokemons.Count;

            if (SelfPokemons != null && SelfPokemons.Count > 0)
                num += SelfPokemons.Count;

            return num;
        }

        /// <summary>
        /// Depends on CreatePlayer being set, which both factories do.
        /// </summary>
        public bool IsCreator(Guid playerId)
        {
            return playerId == CreatePlayer.Id;
        }

        /// <summary>
        /// The player is resolved first, either as the local player or by searching the
        /// OthersAskedPokemons keys, and the Pokemon is then looked up by id across both
        /// collections; a missing player is reported before a missing Pokemon.
        /// </summary>
        public GameErrorCode RemoveRequestPokemon(Guid playerId, Guid pokemonId)
        {
            IBasePlayerEntity basePlayerEntity;
            if (playerId == SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id)
            {
                basePlayerEntity = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer;
            }
            else
            {
                basePlayerEntity = GetIBasePlayerEntityFromOthersAskedPokemonsById(playerId);
            }

            Pokemon pokemon = GetPokemonFromSelfPokemonsAndOthersAskedPokemonsById(pokemonId);

            if (basePlayerEntity == null)
            {
                return GameErrorCode.BasePlayerNotFound;
            }
            else if (pokemon == null)
            {
                return GameErrorCode.PokemonNotFound;
            }

            // Removals for the local player or for the creator always go to SelfPokemons; any
            // other player can only lose the single entry stored under their key in
            // OthersAskedPokemons.
            if (IsCreator(basePlayerEntity.Id) || basePlayerEntity.Id == SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id)
            {
                if (SelfPokemons == null)
                {
                    return GameErrorCode.GenerateRoomSelfAskPokemonEmpty;
                }

                // A null list and an id found only among other players' requests both return the
                // same error code.
                if (!SelfPokemons.Contains(pokemon))
                {
                    return GameErrorCode.GenerateRoomSelfAskPokemonEmpty;
                }

                SelfPokemons.Remove(pokemon);
                // Logs the template name of the removed entry and the count left in the list.
                DebugLog.LogDebug(string.Format("[Debug] 执行SelfPokemons.Remove {0}后SelfPokemons.Count={1}",
                                                pokemon.Temeplate.Name, SelfPokemons.Count));
            }
            else
            {
                if (OthersAskedPokemons == null)
                {
                    return GameErrorCode.GenerateRoomOthersAskPokemonEmpty;
                }

                if (!OthersAskedPokemons.ContainsKey(basePlayerEntity))
                {
                    return GameErrorCode.GenerateRoomOthersAskPokemonEmpty;
                }

                // The id search can return a Pokemon from SelfPokemons or from a different
                // player's entry, so this check makes sure the removed entry really belongs to the
                // resolved player.
                if (OthersAskedPokemons[basePlayerEntity] != pokemon)
                {
                    return GameErrorCode.GenerateRoomOthersAskPokemonEmpty;
                }

                OthersAskedPokemons.Remove(basePlayerEntity);
                DebugLog.LogDebug(string.Format("[Debug] 执行OthersAskedPokemons.Remove {0}后OthersAskedPokemons.Count={1}",
                                                pokemon.Temeplate.Name, OthersAskedPokemons.Count));
            }

            return GameErrorCode.Success;
        }

        /// <summary>
        /// Linear search over the keys that returns the first key whose Id matches, or null.
        /// </summary>
        private IBasePlayerEntity GetIBasePlayerEntityFromOthersAskedPokemonsById(Guid playerId)
        {
            if (OthersAskedPokemons != null && OthersAskedPokemons.Count > 0)
            {
                foreach (var item in OthersAskedPokemons)
                {
                    if (playerId == item.Key.Id)
                    {
                        return item.Key;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// SelfPokemons is searched before OthersAskedPokemons, so an id present in both resolves
        /// to the local entry.
        /// </summary>
        private Pokemon GetPokemonFromSelfPokemonsAndOthersAskedPokemonsById(Guid pokemonId)
        {
            if (SelfPokemons != null && SelfPokemons.Count > 0)
            {
                foreach (var item in SelfPokemons)
                {
                    if (pokemonId == item.Id)
                    {
                        DebugLog.LogDebug("[Debug] RemoveRequestPokemon - return Pokemon from SelfPokemons");
                        return item;
                    }
                }
            }

            if (OthersAskedPokemons != null && OthersAskedPokemons.Count > 0)
            {
                foreach (var item in OthersAskedPokemons)
                {
                    if (pokemonId == item.Value.Id)
                    {
                        DebugLog.LogDebug("[Debug] RemoveRequestPokemon - return Pokemon from OthersAskedPokemons");
                        return item.Value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only the local player may add; any other id returns BasePlayerNotFound before anything
        /// is looked up.
        /// </summary>
        public GameErrorCode AddRequestPokemon(Guid playerId, Guid pokemonId)
        {
            if (playerId != SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id)
            {
                return GameErrorCode.BasePlayerNotFound;
            }

            IBasePlayerEntity basePlayerEntity = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer;
            // Null when the id is not in the current player's inventory.
            Pokemon pokemon = GetPokemonFromPokemonInventoryById(pokemonId);

            // The creator can collect several distinct entries and is refused duplicates; anyone
            // else keeps exactly one, because each call replaces SelfPokemons with a new
            // one-element list.
            if (IsCreator(playerId))
            {
                if (SelfPokemons != null)
                {
                    if (SelfPokemons.Contains(pokemon))
                    {
                        return GameErrorCode.GenerateRoomPokemonExist;
                    }
                }
                else
                {
                    SelfPokemons = new List<Pokemon>();
                }

                SelfPokemons.Add(pokemon);
            }
            else
            {
                SelfPokemons = new List<Pokemon>() {pokemon};
            }

            return GameErrorCode.Success;
        }

        /// <summary>
        /// Returns null for a null or empty inventory dictionary and for an unknown id.
        /// </summary>
        private Pokemon GetPokemonFromPokemonInventoryById(Guid pokemonId)
        {
            if (SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PokemonInventory.Pokemons != null && SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PokemonInventory.Pokemons.Count > 0)
            {
                if (SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PokemonInventory.Pokemons.ContainsKey(pokemonId))
                    return SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PokemonInventory.Pokemons[pokemonId];
            }

            return null;
        }

        /// <summary>
        /// True when the argument differs from the creator Pokemon's IsMale; for example, IsMale
        /// true and sex false gives true.
        /// </summary>
        public bool IsDifferentSex(bool sex)
        {
            return CreatePokemon.IsMale != sex;
        }
        #endregion

        #region Static Method

        /// <summary>
        /// When the creator is the local player, the existing player object and inventory Pokemon
        /// are reused; otherwise new client objects are built from the server entities. Both
        /// request collections are non-null on return even when the inputs are null or empty.
        /// </summary>
        public static GenerateRoom FromServer(GenerateRoomInfoEntity generateRoomInfoEntity,
            BasePlayerEntity createPlayer, PokemonEntity createPokemon,
            Dictionary<BasePlayerEntity, PokemonEntity> pRequestPlayerWithPokemons, List<Guid> pSelfRequestPokemonIds)
        {
            GenerateRoom serverEntity = new GenerateRoom() { _generateRoomInfoEntity = generateRoomInfoEntity };

            if (createPlayer.Id == SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id)
            {
                serverEntity.CreatePlayer = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer;
                // Indexing the inventory dictionary throws KeyNotFoundException if the creator's
                // Pokemon id is not in the local inventory.
                serverEntity.CreatePokemon = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PokemonInventory.Pokemons[createPokemon.Id];
            }
            else
            {
                serverEntity.CreatePlayer = BasePlayer.FromServer(createPlayer);
                serverEntity.CreatePokemon = Pokemon.FromServer(createPokemon);
            }
            
            serverEntity.OthersAskedPokemons = new Dictionary<IBasePlayerEntity, Pokemon>();
            if (pRequestPlayerWithPokemons != null && pRequestPlayerWithPokemons.Count > 0)
            {
                foreach (var item in pRequestPlayerWithPokemons)
                {
                    serverEntity.OthersAskedPokemons.Add(BasePlayer.FromServer(item.Key), Pokemon.FromServer(item.Value));
                }
            }

            serverEntity.SelfPokemons = new List<Pokemon>();

            if (pSelfRequestPokemonIds != null && pSelfRequestPokemonIds.Count > 0)
            {
                foreach (var item in pSelfRequestPokemonIds)
                {
                    // Own requests arrive only as ids and are resolved against the local
                    // inventory, so each id must be present there or the indexer throws
                    // KeyNotFoundException.
                    serverEntity.SelfPokemons.Add(SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PokemonInventory.Pokemons[item]);
                }
            }

            return serverEntity;
        }

        /// <summary>
        /// Builds a room the server does not know yet: RoomId 0, no CreateBasePlayerEntity, IsMale
        /// copied from the chosen Pokemon, and both request collections null so that counting
        /// starts at zero.
        /// </summary>
        public static GenerateRoom ClientCreate(IBasePlayerEntity pBasePlayerEntity, Pokemon pPokemon, string ptitle)
        {
            GenerateRoom entity = new GenerateRoom()
            { 
                _generateRoomInfoEntity = new GenerateRoomInfoEntity
                {
                    RoomId = 0,
                    CreateBasePlayerEntity = null,
                    IsMale = pPokemon.IsMale,
                    Title = ptitle
                },
                CreatePlayer = pBasePlayerEntity,
                CreatePokemon = pPokemon,
                OthersAskedPokemons = null,
                SelfPokemons = null,
            };

            return entity;
        }

        #endregion
    }
}

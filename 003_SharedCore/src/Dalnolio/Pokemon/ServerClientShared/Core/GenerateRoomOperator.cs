/*
 * Validates and applies the steps for putting a pokemon into a generate room, either by creating a
 * room or by joining someone else's, and for withdrawing one pokemon or cancelling a whole room.
 * The Can and Verify methods only read state. They return a GameErrorCode plus out flags that say
 * whether generate count must be bought, what that costs in real money, and whether one
 * MaleGenerateItem is needed. ResumeResourceForGenerateRoom then spends exactly what those flags
 * report. The ChangePokemonAndPlayer methods lock the pokemon and record the room on the player.
 * Cancelling reverses the lock and the room id, and refunds one MaleGenerateItem for each male
 * pokemon.
 */
using System;
using System.Collections.Generic;

using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    /// <summary>
    /// Holds no fields, so every method works only on the operators and entities passed to it.
    /// </summary>
    public class GenerateRoomOperator : OperatorBase
    {
        public GenerateRoomOperator()
        {

        }

        /// <summary>
        /// 进入生长室前调用
        /// </summary>
        /// <param name="playerOperator"></param>
        /// <param name="pokemonOperator"></param>
        /// <param name="itemInventory"></param>
        /// <param name="buyGenerateCount"></param>
        /// <param name="useRealMoney"></param>
        /// <param name="useItem"></param>
        /// <returns></returns>
        public GameErrorCode CanCreateGenerateRoom(PlayerOperator playerOperator, PokemonOperator pokemonOperator, IItemInventoryEntity itemInventory, out bool buyGenerateCount, out uint useRealMoney, out bool useItem, DateTime serverNow)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!itemInventory.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            // The outs are cleared before any test, so an early error return never carries a cost
            // or item flag.
            buyGenerateCount = false;
            useRealMoney = 0;
            useItem = false;

            // The per-player room limit is tested before anything about the pokemon. A player at
            // the cap gets PlayerReachInGenerateRoomMaxCount even when the pokemon is also
            // ineligible.
            if (!playerOperator.CanCreateGenerateRoom())
            {
                return GameErrorCode.PlayerReachInGenerateRoomMaxCount;
            }

            return CanAddPokemon(pokemonOperator, playerOperator, itemInventory, out buyGenerateCount, out useRealMoney, out useItem, serverNow);
        }

        /// <summary>
        /// Shared eligibility chain for creating or joining a room. It stops at the first failure,
        /// in this order: in fight, variant, locked by generate at serverNow, generate count (which
        /// can be bought), generate level, then male equipment. The outs are set as checks pass, so
        /// after a later failure buyGenerateCount and useRealMoney may already be set. Use them
        /// only when the result is Ok.
        /// </summary>
        private GameErrorCode CanAddPokemon(PokemonOperator pokemonOperator, PlayerOperator playerOperator, IItemInventoryEntity itemInventory, out bool buyGenerateCount, out uint useRealMoney, out bool userItem, DateTime serverNow)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!itemInventory.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            buyGenerateCount = false;
            useRealMoney = 0;
            userItem = false;


            if (playerOperator.IsInFight(pokemonOperator.PokemonEntity.Id))  // 正在战斗的宠物不能去生长室
            {
                return GameErrorCode.PokemonIsInFight;
            }
            else if (pokemonOperator.IsVariant())  // 进化型宠物不能去生长室
            {
                return GameErrorCode.VariantPokemonCanNotInGenerateRoom;
            }
            else if (pokemonOperator.IsLockByGenerate(serverNow)) 	// 被其他玩家锁定的宠物不能进去
            {
                return GameErrorCode.PlayerTryToChangeLockedPokemon;
            }
            else
            {
                // 精力不足可以购买
                GameErrorCode errorCode;
                // Lacking generate count is not an error by itself. CanBuyGenerateCount puts the
                // price of the top-up into useRealMoney, and an error is returned only when the
                // player cannot pay it.
                if (!pokemonOperator.HasEnoughGenerateCount())
                {
                    // 看需要花费多少钱才能增加足够的精力
                    errorCode = pokemonOperator.CanBuyGenerateCount(playerOperator, out useRealMoney);
                    if (errorCode != GameErrorCode.Ok)
                    {
                        return errorCode;
                    }
                    buyGenerateCount = true;
                }
                // 性别需要的道具——先检测
                errorCode = pokemonOperator.RearchGenerateLevel();
                if (errorCode != GameErrorCode.Ok)
                {
                    return errorCode;
                }
                // userItem only marks that one MaleGenerateItem must be consumed later; nothing is
                // taken from the inventory here.
                if (pokemonOperator.NeedEquipment())   // 男性需要装备
                {
                    errorCode = HaveEnoughtMaleEquipment(itemInventory);
                    if (errorCode != GameErrorCode.Ok)
                    {
                        return errorCode;
                    }
                    userItem = true;
                }
                return GameErrorCode.Ok;
            }
        }

        /// <summary>
        /// 真正创建生长室队列时调用
        /// </summary>
        /// <param name="playerOperator"></param>
        /// <param name="pokemonOperator"></param>
        /// <param name="itemInventory"></param>
        /// <param name="userItem"></param>
        /// <returns></returns>
        public GameErrorCode CanRealCreateGenerateRoom(PlayerOperator playerOperator, PokemonOperator pokemonOperator, IItemInventoryEntity itemInventory, out bool userItem, DateTime serverNow)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!itemInventory.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            userItem = false;

            // Repeats the player cap test of CanCreateGenerateRoom, then runs the narrower
            // VerifyCreatePokemon instead of CanAddPokemon. This path reports no purchase.
            if (!playerOperator.CanCreateGenerateRoom())
            {
                return GameErrorCode.PlayerReachInGenerateRoomMaxCount;
            }

            return VerifyCreatePokemon(pokemonOperator, itemInventory, out userItem, serverNow);
        }

        /// <summary>
        /// Stricter recheck that never buys. Unlike CanAddPokemon it does not test fights or
        /// generate level. A pokemon lacking generate count fails with PokemonPoisonDatumReachMax
        /// instead of having count bought. It still sets userItem when male equipment is needed and
        /// held.
        /// </summary>
        private GameErrorCode VerifyCreatePokemon(PokemonOperator pokemonOperator, IItemInventoryEntity itemInventory, out bool userItem, DateTime serverNow)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!itemInventory.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            userItem = false;
            if (pokemonOperator.IsVariant())  // 进化型宠物不能去生长室
            {
                return GameErrorCode.VariantPokemonCanNotInGenerateRoom;
            }
            else if (pokemonOperator.IsLockByGenerate(serverNow))	// 被其他玩家锁定的宠物不能进去
            {
                return GameErrorCode.PlayerTryToChangeLockedPokemon;
            }
            else if (!pokemonOperator.HasEnoughGenerateCount())
            {
                return GameErrorCode.PokemonPoisonDatumReachMax;
            }
            else
            {
                // 性别需要的道具
                if (pokemonOperator.NeedEquipment())   // 男性需要装备
                {
                    GameErrorCode errorCode = HaveEnoughtMaleEquipment(itemInventory);
                    if (errorCode != GameErrorCode.Ok)
                    {
                        return errorCode;
                    }
                    userItem = true;
                }
                return GameErrorCode.Ok;
            }
        }
        /// <summary>
        /// 使用男性装备，在GenerateRoom会自动购买精力所以不会返回是否增加了精力
        /// </summary>
        /// <param name="itemInventory"></param>
        public void UseMaleEquipment(IItemInventoryEntity itemInventory)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!itemInventory.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            // Removes exactly one MaleGenerateItem, the same count HaveEnoughtMaleEquipment tests
            // for and CancelPokemon and CancelRoom give back.
            itemInventory.ConsumeItem(CoreSetting.MaleGenerateItem, 1, LogEventTypes.ItemChangeReason.GenerateRoomConsume);
        }
        /// <summary>
        /// 进入生长室成功后修改Player和Pokemon的状态
        /// </summary>
        /// <param name="player"></param>
        /// <param name="pokemon"></param>
        /// <param name="roomId"></param>
        public void ChangePokemonAndPlayerWhenRealCreateSuccess(IPlayerEntity player, IPokemonEntity pokemon, UInt64 roomId)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!player.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");
            // 这个方法只能在Server端使用共享Entity
            if (!pokemon.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            // Makes three changes: sets IsLock, stores roomId on the player, and adds the
            // pokemon's Id to the player's list. CancelPokemon and CancelRoom undo all three.
            pokemon.IsLock = true;
            player.GenerateRoomId = roomId;
            player.AddPokemon(pokemon.Id);
        }
        /// <summary>
        /// 进入生长室前调用
        /// </summary>
        /// <param name="generateRoomEntity"></param>
        /// <param name="playerOperator"></param>
        /// <param name="pokemonOperator"></param>
        /// <param name="itemInventory"></param>
        /// <param name="buyGenerateCount"></param>
        /// <param name="useRealMoney"></param>
        /// <param name="useItem"></param>
        /// <returns></returns>
        public GameErrorCode CanAddRequestPokemon(IGenerateRoomEntity generateRoomEntity, PlayerOperator playerOperator, PokemonOperator pokemonOperator, IItemInventoryEntity itemInventory, out bool buyGenerateCount, out UInt32 useRealMoney, out bool userItem, DateTime serverNow)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!generateRoomEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");
            // 这个方法只能在Server端使用共享Entity
            if (!itemInventory.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            buyGenerateCount = false;
            useRealMoney = 0;
            userItem = false;

            // The pokemon may join only when the room's IsDifferentSex returns true for its IsMale
            // value; a false result gives PokemonSexDifferent.
            if (!generateRoomEntity.IsDifferentSex(pokemonOperator.IsMale()))
            {
                return GameErrorCode.PokemonSexDifferent;
            }

            if (!generateRoomEntity.HasEmptyPosition())
            {
                return GameErrorCode.QueueIsFull;
            }
            // 开启生长之心
            if (playerOperator.HasEnterOrCreateRoom())
            {
                if (!generateRoomEntity.IsCreator(playerOperator.GetPlayerId()))
                {
                    return GameErrorCode.PlayerReachInGenerateRoomMaxCount;
                }
            }


            return CanAddPokemon(pokemonOperator, playerOperator, itemInventory, out buyGenerateCount, out useRealMoney, out userItem, serverNow);
        }
        /// <summary>
        /// 资源消耗
        /// </summary>
        /// <param name="playerOperator"></param>
        /// <param name="pokemonOperator"></param>
        /// <param name="itemInventory"></param>
        /// <param name="buyGenerateCount"></param>
        /// <param name="useRealMoney"></param>
        /// <param name="userItem"></param>
        public void ResumeResourceForGenerateRoom(PlayerOperator playerOperator, PokemonOperator pokemonOperator, IItemInventoryEntity itemInventory, bool buyGenerateCount, UInt32 useRealMoney, bool userItem)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!itemInventory.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            // Spends exactly what the check reported. Bought generate count is charged at the
            // useRealMoney price from CanBuyGenerateCount, then one MaleGenerateItem is consumed.
            // Passing flags from a check that did not return Ok would charge for an entry that was
            // refused.
            if (buyGenerateCount)
            {
                pokemonOperator.BuyGenerateCount(playerOperator, useRealMoney);
            }
            if (userItem)
            {
                UseMaleEquipment(itemInventory);
            }
        }
        /// <summary>
        /// 加入生长室成功后修改Player和Pokemon的状态
        /// </summary>
        /// <param name="player"></param>
        /// <param name="pokemon"></param>
        /// <param name="roomId"></param>
        public void ChangePokemonAndPlayerWhenAddSuccess(IPlayerEntity player, IPokemonEntity pokemon, UInt64 roomId)
        {
            // Makes the same three changes as ChangePokemonAndPlayerWhenRealCreateSuccess, but
            // without the IsClientEntity guards.
            pokemon.IsLock = true;
            player.GenerateRoomId = roomId;

            player.AddPokemon(pokemon.Id);
        }
        /// <summary>
        /// 取消宠物放入生长室队列
        /// </summary>
        /// <param name="playerOperator"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public bool CanCancelPokemon(PlayerOperator playerOperator, UInt64 roomId)
        {
            // Only a player who has entered roomId may withdraw a pokemon from it.
            return playerOperator.HasEnterTheRoom(roomId);
        }
        /// <summary>
        /// 取消宠物放入生长室队列
        /// </summary>
        /// <param name="player"></param>
        /// <param name="pokemonEntity"></param>
        public void CancelPokemon(IPlayerEntity player, IPokemonEntity pokemonEntity, IItemInventoryEntity itemInventoryEntity)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!pokemonEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");
            // 这个方法只能在Server端使用共享Entity
            if (!itemInventoryEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            player.RemovePokemon(pokemonEntity.Id);
            // The player's room id is cleared only when the last pokemon leaves. A player with
            // other pokemon still queued stays linked to the room.
            if (player.PokemonsInGenerateRoom.Count == 0)
            {
                player.GenerateRoomId = 0;
            }
            pokemonEntity.IsLock = false;

            // Refunds the male equipment: one MaleGenerateItem goes back when the pokemon IsMale,
            // logged as GenerateRoomCancel.
            if (pokemonEntity.IsMale)
            {
                itemInventoryEntity.AddItem(CoreSetting.MaleGenerateItem, 1, LogEventTypes.ItemChangeReason.GenerateRoomCancel);
            }

        }
        /// <summary>
        /// 取消生长室
        /// </summary>
        /// <param name="generateRoomEntity"></param>
        /// <param name="playerId"></param>
        public bool CanCancelRoom(Guid playerId, IGenerateRoomEntity generateRoomEntity)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!generateRoomEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            // Only the room's creator may cancel the whole room.
            return generateRoomEntity.IsCreator(playerId);
        }
        /// <summary>
        /// 取消生长室
        /// </summary>
        /// <param name="player"></param>
        /// <param name="selfPokemonEntities"></param>
        /// <param name="itemInventoryEntity"></param>
        public void CancelRoom(IPlayerEntity player, IEnumerable<IPokemonEntity> selfPokemonEntities, IItemInventoryEntity itemInventoryEntity)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!itemInventoryEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            // Unlike CancelPokemon, this clears the room id unconditionally and lets ClearPokemons
            // drop every entry at once. Each pokemon in selfPokemonEntities is unlocked, and one
            // item is refunded if it is male. An empty sequence only resets the player.
            player.GenerateRoomId = 0;
            foreach (var pokemon in selfPokemonEntities)
            {
                pokemon.IsLock = false;
                if (pokemon.IsMale)
                {
                    itemInventoryEntity.AddItem(CoreSetting.MaleGenerateItem, 1, LogEventTypes.ItemChangeReason.GenerateRoomCancelRoom);
                }
            }
            player.ClearPokemons();
        }

        /// <summary>
        /// 检测是否有足够的男性装备
        /// </summary>
        /// <param name="itemInventory"></param>
        private GameErrorCode HaveEnoughtMaleEquipment(IItemInventoryEntity itemInventory)
        {
            // The shared equipment test used by both CanAddPokemon and VerifyCreatePokemon; it
            // always asks for exactly one MaleGenerateItem.
            return itemInventory.HasEnoughItem(CoreSetting.MaleGenerateItem, 1);
        }
    }
}

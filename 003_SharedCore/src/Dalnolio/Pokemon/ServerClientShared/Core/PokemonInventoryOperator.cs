/*
 * Manages a player's Pokemon bag: it checks and performs wonder trades that consume Pokemon, and
 * it expands bag capacity through a chain of paid expand templates. Each Check method returns the
 * first failing GameErrorCode, or GameOk, without changing anything. The matching action method
 * mutates the entity without checking again. The cached expand template always describes the next
 * expansion and is reloaded after each purchase.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core {
	public class PokemonInventoryOperator<T> : OperatorBase where T : IPokemonEntity {
		private readonly IPokemonInventoryEntity<T> _pokemonInventoryEntity;
		private PokemonBagExpandTemplate _bagExpandTemplate;

		public PokemonInventoryOperator(IPokemonInventoryEntity<T> pokemonInventoryEntity) {
			// Construction fails unless the entity reports IsClientEntity as true.
			if (!((IEntity)pokemonInventoryEntity).IsClientEntity) throw new InvalidOperationException("Cannot use shared entities in Client.");
			_pokemonInventoryEntity = pokemonInventoryEntity;
			// The cache holds the next purchasable expansion. Null means no further step exists.
			_bagExpandTemplate = TemplateManager.FindTemplateFromCache<PokemonBagExpandTemplate>(_pokemonInventoryEntity.PokemonBagExpandId);
		}

		public GameErrorCode CheckCanWonderTradePokemon(PlayerOperator playerOperator, List<T> consumePokemons, DateTime serverTime, out byte totalEvolveCount) {
			totalEvolveCount = 0;

			// Because the count must match exactly, indexing element 0 below is safe when the
			// setting is positive.
			if (consumePokemons.Count != CoreSetting.WonderTradeConsumePokemonCount) {
				return GameErrorCode.WonderTradeConsumptionNotMatched;
			}

			if (playerOperator.Level < CoreSetting.WonderTradeLevelLimited) {
				return GameErrorCode.InadequatePlayerLevel;
			}
			
			var templateParent = TemplateManager.FindTemplateFromCache<PokemonTemplate>(consumePokemons[0].TemplateId);
			// The first Pokemon's rarity becomes the rarity that every other consumed Pokemon must
			// match.
			var rarity = templateParent.Rarity;

			foreach (var pokemonEntity in consumePokemons) {
				if (playerOperator.PlayerEntity.FightPokemons.Contains(pokemonEntity.Id)) {
					return GameErrorCode.FightingPokemonCannotExchangeOrConsume;
				}

				if (!_pokemonInventoryEntity.Pokemons.ContainsKey(pokemonEntity.Id)) {
					return GameErrorCode.ConsumePokemonIdNotExists;
				}

				if (PokemonOperator.IsLockByGenerate(pokemonEntity, serverTime)) {
					return GameErrorCode.ConsumePokemonLockByGenerate;
				}

				if (pokemonEntity.ForbiddenWonder) {
					return GameErrorCode.ForbiddenWonderTradePokemon;
				}
				
				var template = TemplateManager.FindTemplateFromCache<PokemonTemplate>(pokemonEntity.TemplateId);

				if (template.Rarity != rarity) {
					return GameErrorCode.WonderTradeRarityMixed;
				}
				// The byte sum adds each template's RaceSerialNumber; for example, 1 and 2 give 3.
				totalEvolveCount += template.RaceSerialNumber;
			}
			
			return GameErrorCode.GameOk;
		}

		/// <summary>
		/// Call this only after CheckCanWonderTradePokemon returns GameOk, because no checks happen
		/// here.
		/// </summary>
		public void WonderTradePokemon(Guid playerId, IEnumerable<T> consumePokemons) {
			foreach (var pokemonEntity in consumePokemons) {
				_pokemonInventoryEntity.DeletePokemon(pokemonEntity.Id);
				Logger.LogPokemon(playerId, pokemonEntity.Id, pokemonEntity.TemplateId, false, LogEventTypes.PokemonChangeReason.WonderTrade);
			}
		}

		public GameErrorCode CheckCanExpandPokemonBag(PlayerOperator playerOperator) {
			if (_bagExpandTemplate == null) {
				return GameErrorCode.ExpandPokemonBagAlreadyExceedTopLimit;
			}

			var result = playerOperator.HaveEnoughRealMoney(ExpandPokemonBagCost);
			if (result != GameErrorCode.GameOk) {
				return result;
			}

			return GameErrorCode.GameOk;
		}

		public uint ExpandPokemonBagCost {
			get {return _bagExpandTemplate == null ? 0 : _bagExpandTemplate.ConsumeRealMoney; }
		}

		public uint ExpandPokemonBagTopLimit {
			get { return (uint)(_bagExpandTemplate == null ? 0 : _bagExpandTemplate.BagTopLimit); }
		}

		/// <summary>
		/// The bag is full only when it would exceed capacity: 48 held plus 3 new against 50 cells
		/// is 51, which is full, while 48 plus 2 is not.
		/// </summary>
		public bool IsPokemonInventoryFull(int newPokemonCount) {
			return _pokemonInventoryEntity.Pokemons.Count + newPokemonCount > _pokemonInventoryEntity.PokemonBagCellCount;
		}

		public void ExpandPokemonBag(PlayerOperator playerOperator, out uint decreaseRealMoney, out int increaseBagTopLimit) {
			// For example, 40 cells growing to a BagTopLimit of 60 gives an increase of 20. This
			// must be read before the cell count is overwritten.
			increaseBagTopLimit = _bagExpandTemplate.BagTopLimit - _pokemonInventoryEntity.PokemonBagCellCount;
			_pokemonInventoryEntity.PokemonBagCellCount = _bagExpandTemplate.BagTopLimit;
			_pokemonInventoryEntity.PokemonBagExpandId = _bagExpandTemplate.NextId;
			// The cost is read from the current template before the reload below replaces it.
			decreaseRealMoney = ExpandPokemonBagCost;
			playerOperator.UseRealMoney(decreaseRealMoney, decreaseRealMoney, LogEventTypes.RealMoneyChangeReasons.ExpandPackage, String.Empty, String.Empty);
		
			// The reload may yield null, which makes the cost 0 and makes the check report the top
			// limit.
			_bagExpandTemplate = TemplateManager.FindTemplateFromCache<PokemonBagExpandTemplate>(_pokemonInventoryEntity.PokemonBagExpandId);
		}

	}
}

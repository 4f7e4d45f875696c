/*
 * Folds one piece of player equipment into a single PokemonAttribute by adding up its fixed and
 * random attribute entries, each routed by its FightAttributeTypes value to the matching stat.
 * Three views each read a different value from every entry: the total, the base part or the
 * enhance part. The total and enhance views also add the stat block of every socketed jewel,
 * looked up through the shared template cache. The base and enhance views are then turned into
 * fight points by FightPointUtility. All methods are stateless extensions that build a fresh
 * result on each call.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Core
{
	using System;
	using Dalnolio.Pokemon.ServerClientShared.Definations;
	using Dalnolio.Pokemon.ServerClientShared.Entities;
	using Dalnolio.Pokemon.ServerClientShared.Templates;

	public static class PlayerEquipmentUtility
	{
		/// <summary>
		/// Sums TotalAttributeValue of every fixed and random entry, then adds each jewel's full
		/// stat block. Example: a fixed Attack of 10, a random Attack of 5 and one jewel with
		/// Attack 3 give Attack 18, while GetPlayerEquipmentAttribute would give 15 for the same
		/// item.
		/// </summary>
		public static PokemonAttribute GetPlayerEquipmentTotalAttribute(this IPlayerEquipmentEntity entity)
		{
			var retAttr = new PokemonAttribute();
			// Several entries of the same type accumulate rather than overwrite, since every case
			// uses +=. Empty dictionaries leave the stats at whatever a new PokemonAttribute
			// starts with.
			foreach (var attribute in entity.FixedAttributes.Values)
			{
				var playerEquipAttribute = attribute;
				switch (playerEquipAttribute.Type)
				{
					case FightAttributeTypes.Hp:
						retAttr.Hp += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Attack:
						retAttr.Attack += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Defense:
						retAttr.Defense += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.SpAtk:
						retAttr.SpAtk += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.SpDef:
						retAttr.SpDef += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Speed:
						retAttr.Speed += playerEquipAttribute.TotalAttributeValue;
						break;
					default:
						// Any type outside the six handled stats aborts the whole sum with an
						// exception. A new stat type added to FightAttributeTypes therefore needs
						// a case here and in every other switch in this class.
						throw new ArgumentOutOfRangeException();
				}
			}

			// Random entries go through the same mapping as fixed ones, so the result does not
			// tell them apart.
			foreach (var attribute in entity.RandomAttributes.Values)
			{
				var playerEquipAttribute = attribute;
				switch (playerEquipAttribute.Type)
				{
					case FightAttributeTypes.Hp:
						retAttr.Hp += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Attack:
						retAttr.Attack += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Defense:
						retAttr.Defense += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.SpAtk:
						retAttr.SpAtk += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.SpDef:
						retAttr.SpDef += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Speed:
						retAttr.Speed += playerEquipAttribute.TotalAttributeValue;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// Jewels are the only source of Critical and AvoidCritical in the result, because the
			// attribute entries above never set them.
			foreach (var jewelInfo in entity.JewelList.Values)
			{
				// A slot with a null or empty item id counts as empty and adds nothing.
				if (string.IsNullOrEmpty(jewelInfo.JewelItemId))
				{
					continue;
				}

				// Two lookups are chained: the slot's item id yields an item template, and that
				// template's JewelId in turn names the jewel template holding the stats.
				var item = OperatorBase.TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelInfo.JewelItemId);
				var jewelTemplate = OperatorBase.TemplateManager.FindTemplateFromCache<JewelTemplate>(item.JewelId);

				retAttr.Hp += jewelTemplate.Attributes.Hp;
				retAttr.Attack += jewelTemplate.Attributes.Attack;
				retAttr.Defense += jewelTemplate.Attributes.Defense;
				retAttr.SpAtk += jewelTemplate.Attributes.SpAtk;
				retAttr.SpDef += jewelTemplate.Attributes.SpDef;
				retAttr.Speed += jewelTemplate.Attributes.Speed;
				retAttr.Critical += jewelTemplate.Attributes.Critical;
				retAttr.AvoidCritical += jewelTemplate.Attributes.AvoidCritical;
			}

			return retAttr;
		}

		/// <summary>
		/// Gives the same sum of TotalAttributeValue as the total view but without jewels, so it
		/// reflects only the equipment's own entries.
		/// </summary>
		public static PokemonAttribute GetPlayerEquipmentAttribute(this IPlayerEquipmentEntity entity)
		{
			var retAttr = new PokemonAttribute();
			foreach (var attribute in entity.FixedAttributes.Values)
			{
				var playerEquipAttribute = attribute;
				switch (playerEquipAttribute.Type)
				{
					case FightAttributeTypes.Hp:
						retAttr.Hp += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Attack:
						retAttr.Attack += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Defense:
						retAttr.Defense += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.SpAtk:
						retAttr.SpAtk += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.SpDef:
						retAttr.SpDef += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Speed:
						retAttr.Speed += playerEquipAttribute.TotalAttributeValue;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			foreach (var attribute in entity.RandomAttributes.Values)
			{
				var playerEquipAttribute = attribute;
				switch (playerEquipAttribute.Type)
				{
					case FightAttributeTypes.Hp:
						retAttr.Hp += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Attack:
						retAttr.Attack += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Defense:
						retAttr.Defense += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.SpAtk:
						retAttr.SpAtk += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.SpDef:
						retAttr.SpDef += playerEquipAttribute.TotalAttributeValue;
						break;
					case FightAttributeTypes.Speed:
						retAttr.Speed += playerEquipAttribute.TotalAttributeValue;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return retAttr;
		}

		/// <summary>
		/// Sums only BaseAttributeValue of fixed and random entries and leaves jewels out, so
		/// socketing a jewel changes neither this view nor CalculateBaseFightPoint.
		/// </summary>
		public static PokemonAttribute GetPlayerEquipmentBaseAttribute(this IPlayerEquipmentEntity entity)
		{
			var retAttr = new PokemonAttribute();
			foreach (var attribute in entity.FixedAttributes.Values)
			{
				var playerEquipAttribute = attribute;
				switch (playerEquipAttribute.Type)
				{
					case FightAttributeTypes.Hp:
						retAttr.Hp += playerEquipAttribute.BaseAttributeValue;
						break;
					case FightAttributeTypes.Attack:
						retAttr.Attack += playerEquipAttribute.BaseAttributeValue;
						break;
					case FightAttributeTypes.Defense:
						retAttr.Defense += playerEquipAttribute.BaseAttributeValue;
						break;
					case FightAttributeTypes.SpAtk:
						retAttr.SpAtk += playerEquipAttribute.BaseAttributeValue;
						break;
					case FightAttributeTypes.SpDef:
						retAttr.SpDef += playerEquipAttribute.BaseAttributeValue;
						break;
					case FightAttributeTypes.Speed:
						retAttr.Speed += playerEquipAttribute.BaseAttributeValue;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			foreach (var attribute in entity.RandomAttributes.Values)
			{
				var playerEquipAttribute = attribute;
				switch (playerEquipAttribute.Type)
				{
					case FightAttributeTypes.Hp:
						retAttr.Hp += playerEquipAttribute.BaseAttributeValue;
						break;
					case FightAttributeTypes.Attack:
						retAttr.Attack += playerEquipAttribute.BaseAttributeValue;
						break;
					case FightAttributeTypes.Defense:
						retAttr.Defense += playerEquipAttribute.BaseAttributeValue;
						break;
					case FightAttributeTypes.SpAtk:
						retAttr.SpAtk += playerEquipAttribute.BaseAttributeValue;
						break;
					case FightAttributeTypes.SpDef:
						retAttr.SpDef += playerEquipAttribute.BaseAttributeValue;
						break;
					case FightAttributeTypes.Speed:
						retAttr.Speed += playerEquipAttribute.BaseAttributeValue;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return retAttr;
		}

		/// <summary>
		/// Sums EnhanceAttributeValue of fixed and random entries and adds all jewel stats, so
		/// jewels count toward the enhance side rather than the base side.
		/// </summary>
		public static PokemonAttribute GetPlayerEquipmentEnhanceAttribute(this IPlayerEquipmentEntity entity)
		{
			var retAttr = new PokemonAttribute();
			foreach (var attribute in entity.FixedAttributes.Values)
			{
				var playerEquipAttribute = attribute;
				switch (playerEquipAttribute.Type)
				{
					case FightAttributeTypes.Hp:
						retAttr.Hp += playerEquipAttribute.EnhanceAttributeValue;
						break;
					case FightAttributeTypes.Attack:
						retAttr.Attack += playerEquipAttribute.EnhanceAttributeValue;
						break;
					case FightAttributeTypes.Defense:
						retAttr.Defense += playerEquipAttribute.EnhanceAttributeValue;
						break;
					case FightAttributeTypes.SpAtk:
						retAttr.SpAtk += playerEquipAttribute.EnhanceAttributeValue;
						break;
					case FightAttributeTypes.SpDef:
						retAttr.SpDef += playerEquipAttribute.EnhanceAttributeValue;
						break;
					case FightAttributeTypes.Speed:
						retAttr.Speed += playerEquipAttribute.EnhanceAttributeValue;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			foreach (var attribute in entity.RandomAttributes.Values)
			{
				var playerEquipAttribute = attribute;
				switch (playerEquipAttribute.Type)
				{
					case FightAttributeTypes.Hp:
						retAttr.Hp += playerEquipAttribute.EnhanceAttributeValue;
						break;
					case FightAttributeTypes.Attack:
						retAttr.Attack += playerEquipAttribute.EnhanceAttributeValue;
						break;
					case FightAttributeTypes.Defense:
						retAttr.Defense += playerEquipAttribute.EnhanceAttributeValue;
						break;
					case FightAttributeTypes.SpAtk:
						retAttr.SpAtk += playerEquipAttribute.EnhanceAttributeValue;
						break;
					case FightAttributeTypes.SpDef:
						retAttr.SpDef += playerEquipAttribute.EnhanceAttributeValue;
						break;
					case FightAttributeTypes.Speed:
						retAttr.Speed += playerEquipAttribute.EnhanceAttributeValue;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// Handles jewels as GetPlayerEquipmentTotalAttribute does, including the skip of empty
			// slots and the Critical and AvoidCritical stats.
			foreach (var jewelInfo in entity.JewelList.Values)
			{
				if (string.IsNullOrEmpty(jewelInfo.JewelItemId))
				{
					continue;
				}

				var item = OperatorBase.TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelInfo.JewelItemId);
				var jewelTemplate = OperatorBase.TemplateManager.FindTemplateFromCache<JewelTemplate>(item.JewelId);

				retAttr.Hp += jewelTemplate.Attributes.Hp;
				retAttr.Attack += jewelTemplate.Attributes.Attack;
				retAttr.Defense += jewelTemplate.Attributes.Defense;
				retAttr.SpAtk += jewelTemplate.Attributes.SpAtk;
				retAttr.SpDef += jewelTemplate.Attributes.SpDef;
				retAttr.Speed += jewelTemplate.Attributes.Speed;
				retAttr.Critical += jewelTemplate.Attributes.Critical;
				retAttr.AvoidCritical += jewelTemplate.Attributes.AvoidCritical;
			}

			return retAttr;
		}

		/// <summary>
		/// Gives the fight point of the base view alone. It uses the same FightPointUtility formula
		/// as CalculateEnhanceFightPoint, so the two differ only in the attribute they pass.
		/// </summary>
		public static uint CalculateBaseFightPoint(this IPlayerEquipmentEntity entity)
		{
			var attribute = GetPlayerEquipmentBaseAttribute(entity);

			return FightPointUtility.CalculatePlayerEquipmentFightPoint(attribute);
		}

		/// <summary>
		/// Gives the fight point of the enhance values plus jewels, computed from
		/// GetPlayerEquipmentEnhanceAttribute.
		/// </summary>
		public static uint CalculateEnhanceFightPoint(this IPlayerEquipmentEntity entity)
		{
			var attribute = GetPlayerEquipmentEnhanceAttribute(entity);

			return FightPointUtility.CalculatePlayerEquipmentFightPoint(attribute);
		}
	}
}

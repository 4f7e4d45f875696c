/*
 * Simulates feeding experience potions to one pokemon without changing the pokemon entity. It
 * copies the level and experience, applies each potion to those copies, and totals the items used
 * per template. Checking a later batch adds the earlier totals, so the inventory must hold
 * everything eaten so far. Levels stop at the lower of the player's level and the template's
 * maximum level.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class EatExperiencePotionHelper
    {
        private readonly IItemInventoryEntity _itemInventory;
        private readonly byte _limitedLevel;

        

        public EatExperiencePotionHelper(IBasePlayerEntity player, IPokemonEntity pokemonEntity, IItemInventoryEntity itemInventory)
        {
            EatTemplateCounts = new Dictionary<string, int>();
            PokemonTemplate pokemonTemplate = OperatorBase.TemplateManager.FindTemplateFromCache<PokemonTemplate>(pokemonEntity.TemplateId);
            _limitedLevel = System.Math.Min(player.Level, pokemonTemplate.MaxLevel);
            _itemInventory = itemInventory;
            Exp = pokemonEntity.Exp;
            Level = pokemonEntity.Level;
        }

        public Dictionary<string, int> EatTemplateCounts { get; set; }

        public byte Level { get; set; }

        public uint Exp { get; set; }

        public GameErrorCode CanEatExperiencePotion(string templateId, int itemCount)
        {
            // Once the copied level reaches the cap, no further potion is accepted.
            if (Level < _limitedLevel)
            {
                PokemonItemTemplate experiencePotionItemTemplate = OperatorBase.TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(templateId);
                if(experiencePotionItemTemplate.IncreaseExp != 0)
                {
                    int count = EatTemplateCounts.ContainsKey(templateId) ? EatTemplateCounts[templateId] : 0;
                    return _itemInventory.HasEnoughItem(templateId, count + itemCount);
                }
                else
                {
                    return GameErrorCode.UseNotExpIncreasableItemToPokemon;
                }
            }
            return GameErrorCode.LevelExceedLimitedLevel;
        }

        public void EatExperiencePotion(string templateId, int itemCount)
        {
            PokemonItemTemplate experiencePotionItemTemplate = OperatorBase.TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(templateId);
            uint totalIncreaseExp = (uint)(experiencePotionItemTemplate.IncreaseExp * itemCount);
            totalIncreaseExp += Exp;

            // Example: at level 5 with 30 exp, potions worth 100, and 100 needed for level 5, the
            // 130 total exceeds 100, so the pokemon reaches level 6 with 30 left to place. Only
            // exceeding the requirement levels up, not reaching it exactly. Exp left over when the
            // cap is hit is dropped, with Exp at 0.
            while (totalIncreaseExp != 0 && Level < _limitedLevel)
            {
                uint requiredExp = PokemonConfig.GetPokemonLevelUpExperice(Level);
                if (totalIncreaseExp <= requiredExp)
                {
                    Exp = totalIncreaseExp ;
                    totalIncreaseExp = 0;
                }
                else
                {
                    Level += 1;
                    Exp = 0;
                    totalIncreaseExp -= requiredExp;
                }
            }

            // Counts are recorded even when the cap discarded some of the experience.
            if(EatTemplateCounts.ContainsKey(templateId))
            {
                EatTemplateCounts[templateId] += itemCount;
            }
            else
            {
                EatTemplateCounts[templateId] = itemCount;
            }
        }
        
    }
}

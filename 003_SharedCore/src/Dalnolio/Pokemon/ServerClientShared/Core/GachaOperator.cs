/*
 * Base for gacha handling. The static helpers resolve a template id to a display name or icon by
 * trying the Pokémon template first, then the item template, and return an empty string if neither
 * exists. The two price properties read the configured normal gacha item's game-money price and
 * the rare item's real-money price from the template cache on each access. Subclasses supply the
 * inventory check, the affordability check and the draw itself.
 */
using System.Linq.Expressions;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    //占卜系统操作算法
    public abstract class GachaOperator : OperatorBase
    {
        /// <summary>
        /// If an id exists as both a Pokémon and an item template, the Pokémon name wins.
        /// </summary>
        public static string GetGachaItemName(string templateId)
        {
            var pokemonTemplate = TemplateManager.FindTemplateFromCache<PokemonTemplate>(templateId);
            if (pokemonTemplate != null)
            {
                return pokemonTemplate.Name;
            }
            var tmp = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(templateId);
            if (tmp != null)
            {
                return tmp.Name;
            }
            return "";
        }

        /// <summary>
        /// Pokémon use their small picture, and items use their normal picture.
        /// </summary>
        public static string GetGachaItemIcon(string templateId)
        {
            var pokemonTemplate = TemplateManager.FindTemplateFromCache<PokemonTemplate>(templateId);
            if (pokemonTemplate != null)
            {
                return pokemonTemplate.PictureLittle;
            }
            var tmp = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(templateId);
            if (tmp != null)
            {
                return tmp.Picture;
            }
            return "";
        }

        public static uint NormalGachaItemPrice
        {
            get
            {
                var normalGachaItemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(CoreSetting.NormalGachaItemTemplateId);
                return normalGachaItemTemplate.BuyGameMoney;
            }
        }

        public static uint RareGachaItemPrice
        {
            get
            {
                var rareGachaItemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(CoreSetting.RareGachaItemTemplateId);
                return rareGachaItemTemplate.BuyRealMoney;
            }
        }
        public abstract bool HasEnoughGachaItem { get; }

        public abstract GameErrorCode CheckCanGacha(PlayerOperator playerOperator, out bool needCostGameMoney);

        public abstract void Gacha(PlayerOperator playerOperator, out ulong decreaseGameMoney);
    }
}

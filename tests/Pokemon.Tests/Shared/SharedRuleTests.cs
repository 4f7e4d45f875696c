/*
 * Pins shared game rules: the result codes of player-name validation and shop prices derived from
 * templates. The shop test installs a dictionary-backed template manager into the static
 * OperatorBase.TemplateManager. It then checks costs computed from a shop entry's item id, count
 * and discount, including an item that does not exist.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Xunit;

namespace Pokemon.Tests.Shared
{
    // the operators' statics it sets are the game server's too: not beside the game's tests
    [Collection("game")]
    public class SharedRuleTests
    {
        /// <summary>
        /// Minimal template source holding templates in a dictionary keyed by id.
        /// </summary>
        private sealed class Templates : ITemplateManager
        {
            public readonly Dictionary<string, ITemplate> ById = new Dictionary<string, ITemplate>();

            public T FindTemplateFromCache<T>(string templateId) where T : class, ITemplate
            {
                ITemplate template;
                // Returns null both for an unknown id and for a template of another type, since
                // the as cast yields null.
                return ById.TryGetValue(templateId, out template) ? template as T : null;
            }
        }

        [Theory]
        [InlineData("Ash01", GameErrorCode.Success)]
        [InlineData("小智小智", GameErrorCode.Success)]
        [InlineData("Ash", GameErrorCode.PlayerNameErrorLengthShort)]
        [InlineData("AshKetchumPallet", GameErrorCode.PlayerNameErrorLengthLong)]
        [InlineData("Ash Ketchum", GameErrorCode.PlayerNameErrorInvalidCharacter)]
        public void PlayerNameCheckerCountsChineseAsTwoAndRefusesOtherCharacters(string name, GameErrorCode expected)
        {
            // Expected results: weighted lengths 5 and 8 pass, 3 is too short and 16 too long. The
            // four Chinese characters count as 8 and pass, while a space is refused.
            Assert.Equal(expected, PlayerNameChecker.ValidatePlayeName(name));
        }

        [Fact]
        public void ShopCostsComeFromItemOrEquipmentPriceTimesCountAndDiscount()
        {
            var templates = new Templates();
            templates.ById["shop1"] = new ShopTemplate { Id = "shop1", ItemId = "item1", ItemCount = 3, ItemDiscount = 0.5f };
            templates.ById["item1"] = new PokemonItemTemplate { Id = "item1", BuyGameMoney = 101, BuyRealMoney = 7 };
            templates.ById["shop2"] = new ShopTemplate { Id = "shop2", ItemId = "equip1", ItemCount = 1, ItemDiscount = 1f };
            templates.ById["equip1"] = new PlayerEquipmentTemplate { Id = "equip1", BuyGameMoney = 40, BuyRealMoney = 4 };
            templates.ById["shop3"] = new ShopTemplate { Id = "shop3", ItemId = "missing", ItemCount = 1, ItemDiscount = 1f };
            // The operators read templates through this static, so the cost calls below resolve
            // the shop entry and then its item or equipment here.
            OperatorBase.TemplateManager = templates;

            // Item price 101 times count 3 gives 303, and a discount of 0.5 gives 151.5, which
            // must come out as 152.
            Assert.Equal(152ul, ShopOperator.GameMoneyCost("shop1"));
            // Real money 7 times 3 gives 21, and half of that is 10.5, expected as 11.
            Assert.Equal(11u, ShopOperator.RealMoneyCost("shop1"));
            // Equipment templates are priced the same way as items: 40 times 1 with no discount.
            Assert.Equal(40ul, ShopOperator.GameMoneyCost("shop2"));
            Assert.Equal(4u, ShopOperator.RealMoneyCost("shop2"));
            // A shop entry whose item id has no template costs 0 instead of failing.
            Assert.Equal(0ul, ShopOperator.GameMoneyCost("shop3"));
        }
    }
}

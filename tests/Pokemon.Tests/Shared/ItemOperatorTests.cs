/*
 * Tests the shared ItemOperator rules on hand-built client entities, without the game or server.
 * Bag wraps an inventory entity created for the network and fills it from pairs of id and count;
 * PokemonBag only answers whether new pokemons fit. Each test calls a Check method for its error
 * code, then the matching action, and reads the counts back from the bag.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Xunit;
using ItemChangeReason = Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes.ItemChangeReason;

namespace Pokemon.Tests.Shared
{
    /// <summary>The shared item rules the backpack, treasure box and egg screens check before they ask the server.</summary>
    public class ItemOperatorTests
    {
        /// <summary>A client-side bag over the shared entity (ItemOperator takes client entities only).</summary>
        private sealed class Bag : IItemInventoryEntity
        {
            /// <summary>
            /// Every member passes through to this entity, except IsClientEntity, which reports
            /// true.
            /// </summary>
            private readonly IItemInventoryEntity _items = ItemInventoryEntity.CreateForNet();

            public Bag(params object[] idsAndCounts)
            {
                // Arguments are read two at a time, an id then its count.
                for (var i = 0; i < idsAndCounts.Length; i += 2)
                    AddItem((string)idsAndCounts[i], (int)idsAndCounts[i + 1], default(ItemChangeReason));
            }

            public bool IsClientEntity { get { return true; } }
            public uint LevelUpJewelLuckPoint { get { return _items.LevelUpJewelLuckPoint; } set { _items.LevelUpJewelLuckPoint = value; } }
            public Dictionary<string, TemplateWithCount> Items { get { return _items.Items; } set { _items.Items = value; } }
            public void AddItem(string templateId, int count, ItemChangeReason reason) { _items.AddItem(templateId, count, reason); }
            public GameErrorCode ConsumeItem(string templateId, int count, ItemChangeReason reason) { return _items.ConsumeItem(templateId, count, reason); }
            public GameErrorCode HasEnoughItem(string templateId, int count) { return _items.HasEnoughItem(templateId, count); }
            public int GetItemCount(string templateId) { return _items.GetItemCount(templateId); }
        }

        private sealed class PokemonBag : IPokemonInventoryEntity<IPokemonEntity>
        {
            /// <summary>
            /// Free is how many pokemons still fit, and IsFull is true once the new count exceeds
            /// it; adding and deleting throw, so the tests never reach them.
            /// </summary>
            public int Free;
            public bool IsClientEntity { get { return true; } }
            public Dictionary<Guid, IPokemonEntity> Pokemons { get; set; }
            public GameErrorCode AddPokemon(Guid id, IPokemonEntity pokemon) { throw new NotSupportedException(); }
            public bool DeletePokemon(Guid pokemonId) { throw new NotSupportedException(); }
            public ushort PokemonBagCellCount { get; set; }
            public string PokemonBagExpandId { get; set; }
            public bool IsFull(int newPokemonCount) { return newPokemonCount > Free; }
        }

        /// <summary>
        /// Box item0057 needs key item0054 and has a diamond price of 20.
        /// </summary>
        private static readonly TreasureBoxTemplate CopperBox =
            new TreasureBoxTemplate { Id = "box", TreasureBoxId = "item0057", RequireItem = "item0054", RequireRealMoney = 20, LootCount = 2 };

        [Fact]
        public void ATreasureBoxOpensWithItsKeysAndNeedsABoxAndACountAboveZero()
        {
            bool needMoney;
            var bag = new Bag("item0057", 2, "item0054", 2);
            var items = new ItemOperator(bag);

            // A count of 0 is refused; two boxes with two keys pass without needing diamonds, and
            // opening one takes one of each.
            Assert.Equal(GameErrorCode.ErrorNumber, items.CheckOpenTreasureBox(null, CopperBox, 0, out needMoney));
            Assert.Equal(GameErrorCode.Success, items.CheckOpenTreasureBox(null, CopperBox, 2, out needMoney));
            Assert.False(needMoney);

            items.OpenTreasureBox(null, CopperBox, 1);
            Assert.Equal(1, bag.GetItemCount("item0057"));
            Assert.Equal(1, bag.GetItemCount("item0054"));

            // Without the box the keys do not matter: the check fails on the box count and asks
            // for no diamonds.
            var noBox = new ItemOperator(new Bag("item0054", 3));
            Assert.Equal(GameErrorCode.ItemNumNotEnough, noBox.CheckOpenTreasureBox(null, CopperBox, 1, out needMoney));
            Assert.False(needMoney);
        }

        [Fact]
        public void SellingOrUsingNeedsEnoughOfEveryItem()
        {
            var items = new ItemOperator(new Bag("item0053", 10, "item0010", 5));

            // Selling needs the full count of every listed item: exact counts pass, and one short
            // item fails the whole list.
            Assert.Equal(GameErrorCode.Success, items.CheckCanSellItems(new[]
            {
                new TemplateWithCount { TemplateId = "item0053", Count = 10 }, new TemplateWithCount { TemplateId = "item0010", Count = 5 }
            }));
            Assert.Equal(GameErrorCode.PlayerInventoryItemNotEnough, items.CheckCanSellItems(new[]
            {
                new TemplateWithCount { TemplateId = "item0053", Count = 1 }, new TemplateWithCount { TemplateId = "item0010", Count = 6 }
            }));
            Assert.Equal(GameErrorCode.Success, items.CheckCanUseItems("item0010"));
            // item0001 is not in the bag, so it cannot be used.
            Assert.Equal(GameErrorCode.PlayerInventoryItemNotEnough, items.CheckCanUseItems("item0001"));
        }

        [Fact]
        public void AnEggOpensWhenItIsKnownInTheBagAndThePokemonBagHasRoom()
        {
            var egg = new PokemonEggTemplate { Id = "pokemonegg01", PokemonEggId = "item0030", LootCount = 1 };
            var bag = new Bag("item0030", 1);
            var items = new ItemOperator(bag);
            var pokemons = new PokemonBag { Free = 1 };

            // Each failing call breaks one rule: a null template, two eggs wanted with one held,
            // or no free room in the pokemon bag.
            Assert.Equal(GameErrorCode.PokemonEggTemplateNotFound, items.CheckCanOpenPokemonEgg<IPokemonEntity>(null, pokemons, 1));
            Assert.Equal(GameErrorCode.PlayerInventoryItemNotEnough, items.CheckCanOpenPokemonEgg(egg, pokemons, 2));
            Assert.Equal(GameErrorCode.PokemonInventoryFull, items.CheckCanOpenPokemonEgg(egg, new PokemonBag { Free = 0 }, 1));
            Assert.Equal(GameErrorCode.Success, items.CheckCanOpenPokemonEgg(egg, pokemons, 1));

            // Opening takes the bag's one egg.
            items.OpenPokemonEgg(egg, 1);
            Assert.Equal(0, bag.GetItemCount("item0030"));
        }
    }
}

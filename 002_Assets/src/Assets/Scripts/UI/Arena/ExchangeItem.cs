/*
 * One cell of the arena exchange shop. UpdateData resolves the shop entry's template to the id it
 * sells, then shows a pokemon's or an item's name depending on which lookup succeeds. It also
 * shows the count and honor price, and enables the button only while the entry is unsold. The
 * helpers look up template data by id for callers.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.Arena
{
    /// <summary>
    /// 竞技场商店（兑换）列表的一格
    /// </summary>
    internal class ExchangeItem : ExtendedMonoBehaviour
    {
        public UITexture texIcon;
        public UILabel lblName;
        public UILabel lblCount;
        public UILabel lblPrice;

        //兑换按钮
        public UIButton exchangeBtn;

        /// <summary>
        /// 格子里的商品
        /// </summary>
        public ArenaShopItemInfo ShopInfo { get; private set; }

        /// <summary>
        /// 商品是宠物（否则是物品）
        /// </summary>
        public bool IsPokemon { get; private set; }

        public void UpdateData(ArenaShopItemInfo info)
        {
            ShopInfo = info;
            texIcon.mainTexture = null;

            // The shop template is used without a null check, so one must exist for
            // info.TemplateId.
            var shopTemplate = ArenaOperations.GetShopTempByTempId(info.TemplateId);
            var pokemon = ArenaOperations.GetPokemonByTempId(shopTemplate.ItemId);
            // A shop entry sells either a pokemon or an item: when the pokemon lookup by ItemId
            // returns null, the item template with the same ItemId is used for the name.
            IsPokemon = pokemon != null;
            lblName.text = IsPokemon ? pokemon.Name : ArenaOperations.GetPokemonItemByTempId(shopTemplate.ItemId).Name;
            lblCount.text = string.Format("x{0}", shopTemplate.ItemCount);
            lblPrice.text = ArenaShopOperator.HonorCost(info.TemplateId).ToString();
            // A sold entry disables the button; an unsold one enables it.
            SetButton(!info.HaveBeenSold);
        }

        public void SetIcon(Texture2D tex)
        {
            texIcon.mainTexture = tex;
        }

        /// <summary>
        /// 能否兑换（已兑换的商品不能再兑换）
        /// </summary>
        public void SetButton(bool canExchange)
        {
            exchangeBtn.isEnabled = canExchange;
        }

        /// <summary>
        /// 商店模版对应的物品或宠物的模版Id
        /// </summary>
        public string GetShopTemplateItemId(string shopTemplateId)
        {
            return ArenaOperations.GetShopTempByTempId(shopTemplateId).ItemId;
        }

        /// <summary>
        /// 物品或宠物的稀有度
        /// </summary>
        public byte GetItemOrPokemonRarityByTempId(string tempId)
        {
            // Tries the pokemon template cache first, then the item cache; an id found in neither
            // gives rarity 0.
            var pokemon = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(tempId);
            if (pokemon != null) return pokemon.Rarity;
            var item = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(tempId);
            return item != null ? item.Rarity : (byte)0;
        }
    }
}

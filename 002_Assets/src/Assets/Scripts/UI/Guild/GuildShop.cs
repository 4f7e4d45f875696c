/*
 * Builds the guild contribution shop's entries and handles buying from them with guild
 * contribution. InitializeComponents must run before ResetForm, because ResetForm uses the label,
 * grid and template it looks up. ResetForm clones the hidden template under the grid once per
 * GuildLogic shop template and subscribes to each entry's BuyClicked. A click passes the id to
 * GuildLogic.Buy. BuyCallback then refreshes the contribution label, or shows the error and opens
 * the donate popup when contribution is short. The donate popup's GuildInfoChanged event also
 * refreshes the label.
 */
using System.Collections.Generic;
using UnityEngine;

using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.Guild
{
    /// <summary>
    /// The guild screen's contribution shop: lists the guild shop templates and buys one with guild contribution.
    /// Short of contribution, it opens the donate popup.
    /// </summary>
    public class GuildShop : ExtendedMonoBehaviour
    {
        /// <summary>What a shop entry (GuildShopItem) shows.</summary>
        public class ShopItemData
        {
            /// <summary>
            /// The GuildShopTemplate's own id, not the id of the pokemon or item it sells.
            /// </summary>
            public string Id;
            public string Name;
            public string IconId;
            /// <summary>
            /// The template's Contribution cost.
            /// </summary>
            public uint Price;
            public byte Rarity;
            public byte Count;
        }

        private GuildDonatePopup _donatePopup;
        private UILabel _lblContribution;
        private UIGrid _grid;
        private GameObject _itemTemplate;
        /// <summary>
        /// Filled only on the first ResetForm that finds shop templates; while it has entries, the
        /// grid is not rebuilt.
        /// </summary>
        private readonly List<GuildShopItem> _items = new List<GuildShopItem>();

        public void InitializeComponents(GuildDonatePopup donatePopup)
        {
            _donatePopup = donatePopup;
            _donatePopup.GuildInfoChanged += ShowContribution;

            transform.Find("Content/lblTitle").GetComponent<UILabel>().text = _("贡献商店");
            _lblContribution = transform.Find("Content/lblContribution").GetComponent<UILabel>();

            _grid = transform.Find("Content/Container/Grid").GetComponent<UIGrid>();
            _itemTemplate = transform.Find("Content/Container/Grid/Item").gameObject;
            // Hidden so the template itself never shows as an entry; each clone is activated on
            // its own.
            _itemTemplate.SetActive(false);

            transform.Find("Window/btnClose").GetComponent<UIButton>().onClick.Add(new EventDelegate(CloseWindow));
        }

        public void ResetForm()
        {
            ShowContribution();

            // Later opens only refresh the contribution. If GetShopItems returned nothing, the
            // list stays empty and the next call tries again.
            if (_items.Count > 0) return;

            foreach (var tp in GameManager.Instance.GuildLogic.GetShopItems())
            {
                // AddChild clones the template as a new child of the grid.
                var item = NGUITools.AddChild(_grid.gameObject, _itemTemplate).GetComponent<GuildShopItem>();
                item.gameObject.SetActive(true);
                item.InitializeComponents();
                item.SetData(ToShopItemData(tp));
                item.BuyClicked += OnBuyClicked;
                _items.Add(item);
            }

            // Lays out the entries once, after all of them are added.
            _grid.Reposition();
        }

        public void CloseWindow()
        {
            gameObject.SetActive(false);
        }

        private static ShopItemData ToShopItemData(GuildShopTemplate tp)
        {
            // Looks up the pokemon template first, then the item template. If neither matches
            // ItemId, Name and IconId stay null and Rarity stays 0.
            var data = new ShopItemData { Id = tp.Id, Price = tp.Contribution, Count = tp.Count };

            var pokemon = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(tp.ItemId);
            if (pokemon != null)
            {
                data.Name = pokemon.Name;
                data.IconId = pokemon.PictureLittle;
                data.Rarity = pokemon.Rarity;
                return data;
            }

            var item = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(tp.ItemId);
            if (item != null)
            {
                data.Name = item.Name;
                data.IconId = item.Picture;
                data.Rarity = item.Rarity;
            }
            return data;
        }

        private void ShowContribution()
        {
            // Reads the player's current GuildContribution each time, so it shows whatever the
            // last buy or donation left.
            _lblContribution.text = string.Format(_("我的贡献:{0}"), ClientApplication.Instance.CurrentPlayer.GuildContribution);
        }

        private void OnBuyClicked(string itemId)
        {
            GameManager.Instance.GuildLogic.Buy(itemId, BuyCallback);
        }

        private void BuyCallback(GameErrorCode err)
        {
            if (err != GameErrorCode.NoError)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(err), 2f);
                // Only short contribution opens the donate popup; any other error just shows its
                // tip. The popup is activated before its ResetForm runs.
                if (err == GameErrorCode.NotEnoughGuildContribution)
                {
                    _donatePopup.gameObject.SetActive(true);
                    _donatePopup.ResetForm();
                }
                return;
            }

            // A successful buy refreshes only the label; the entries stay as they are.
            ShowContribution();
            UIManager.Instance.ShowTipBox(_("兑换成功"), 2f);
        }
    }
}

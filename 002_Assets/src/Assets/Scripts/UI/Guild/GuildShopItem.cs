/*
 * Shows one guild shop entry, wiring both the entry button and the buy button to raise BuyClicked
 * with the stored item id. InitializeComponents wires the buttons and blanks the count and icon.
 * SetData then fills name, price, count and rarity stars and starts loading the icon. OnDestroy
 * hands the loaded icon texture back to ResourceManager.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using UnityEngine;

using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;

namespace Assets.Scripts.UI.Guild
{
    internal class GuildShopItem : ExtendedMonoBehaviour
    {
        private string _itemId;

        private UILabel _lblName;
        private UILabel _lblPrice;
        private UILabel _lblNum;
        private UITexture _texIcon;

        public event Action<string> BuyClicked;


        public void InitializeComponents()
        {
            // Clears stale subscribers when the item is initialized again.
            BuyClicked = null;

            _lblName = transform.Find("btnEntry/lblName").GetComponent<UILabel>();
            _lblPrice = transform.Find("btnEntry/lblPrice").GetComponent<UILabel>();
            _lblNum = transform.Find("btnEntry/lblNum").GetComponent<UILabel>();
            _lblNum.text = string.Empty;


            _texIcon = transform.Find("btnEntry/sprIconBG/Texture").GetComponent<UITexture>();
            _texIcon.mainTexture = null;
            
            transform.Find("btnEntry").GetComponent<UIButton>().onClick.Clear();
            transform.Find("btnEntry").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnBuyClicked));

            var btnBuy = transform.Find("btnBuy").GetComponent<UIButton>();
            btnBuy.onClick.Clear();
            btnBuy.onClick.Add(new EventDelegate(OnBuyClicked));

            transform.Find("btnBuy/Label").GetComponent<UILabel>().text = _("兑换");
            
        }

        public void SetData(GuildShop.ShopItemData data)
        {
            _itemId = data.Id;
            // SetData also drops subscribers, so listeners must subscribe after each SetData call.
            BuyClicked = null;

            _lblPrice.text = data.Price.ToString();
            _lblName.text = data.Name;
            _lblNum.text = string.Empty;
            SetRarity(data.Rarity);

            // A count of 1 or less leaves the label blank, and a count of 3 shows "X3".
            if (data.Count > 1)
            {
                _lblNum.text = string.Format("X{0}", data.Count);
            }

            // The loader callback assigns the loaded object straight to the icon. The load runs as
            // a coroutine on this component.
            StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(data.IconId, (id, o, s, result, d) => _texIcon.mainTexture = o, true, false, false, null));
        }

        private void SetRarity(byte rarity)
        {
            var grid = transform.Find("Stars").GetComponent<UIGrid>();
            // With hideInactive set, Reposition lays out only the stars left active.
            grid.hideInactive = true;

            var stars = grid.GetComponentsInChildren<UISprite>(true);
            var index = 0;

            foreach (var star in stars)
            {
                star.gameObject.SetActive(false);

                // With 5 stars and rarity 3, indices 0–2 stay active and 3–4 are hidden. A rarity
                // above the star count shows every star.
                if (index < rarity)
                {
                    star.gameObject.SetActive(true);
                }

                index++;
            }

            grid.Reposition();
        }









        public void OnBuyClicked()
        {
            if (BuyClicked != null) BuyClicked(_itemId);
        }

        public void OnDestroy()
        {
            // _texIcon is null if InitializeComponents never ran.
            if (_texIcon == null) return;

            var texture = _texIcon.mainTexture;
            if (texture != null)
            {
                // Returns the loaded texture to the ResourceManager cache when the item is
                // destroyed.
                SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(texture);
            }
        }
    }
}

/*
 * Shows one shop entry, a single item or equipment offer, in a list owned by a UIShop, and handles
 * its detail and buy clicks. Awake wires the two buttons, SetBackpackScript stores the owning
 * shop, and UpdateData fills the labels, price, discount badge and icon from a ShopItemInfo. The
 * owning shop is used by the icon callback and by both click handlers, so SetBackpackScript has to
 * run before an icon finishes loading or a button is pressed. Buying goes through a pre-check and
 * then a coroutine that reports the result in a tip box and refreshes the buy button.
 */
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using UnityEngine;

using Assets.Scripts.UI.Tools;

using Dalnolio.Pokemon.ClientLibrary.Core.Events;
namespace Assets.Scripts.UI.UIShop
{
    class UIShopItem : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Details built from the last ShopItemInfo passed to UpdateData; every click handler reads
        /// it.
        /// </summary>
        Dalnolio.Pokemon.ClientLibrary.Core.Operations.ShopOperations.ShopItemInfoDetails _entryData;
        UIShop _shopScript;

        public UIButton BtnEntry;
        public UIButton BtnBuy;
        public UILabel LblName;
        public UITexture TexIcon;
        public UILabel LblPrice;
        public UISprite SprMoneyIcon;
        public UILabel LblNum;

        public UISprite SprDiscount;
        public UILabel LblDiscount;
        public UISprite SprFrame;
        public UITexture TexFrame;
        public UILabel LblLevel;

        private void Awake()
        {
            UIEventListener.Get(BtnEntry.gameObject).onClick = btnEntry_Click;
            UIEventListener.Get(BtnBuy.gameObject).onClick = btnBuy_Click;
            BtnBuy.transform.FindChild("Label").GetComponent<UILabel>().text = _(@"购买");
            // Replaces any inspector value for LblLevel with the label found at this child path
            // under the entry button.
            LblLevel = transform.Find("btnEntry/lblLevel").GetComponent<UILabel>();
        }

        internal void SetBackpackScript(UIShop shopScript)
        {
            _shopScript = shopScript;
        }

        /// <summary>
        /// When the details cannot be built, returns before touching any widget, so the entry keeps
        /// whatever it showed before.
        /// </summary>
        internal void UpdateData(ShopItemInfo shopItemInfo)
        {
            _entryData = Dalnolio.Pokemon.ClientLibrary.Core.Operations.ShopOperations.ShopItemInfoDetails.CreateByShopItemInfo(shopItemInfo);
            if (_entryData == null)
            {
                return;
            }

            UpdateBuyButtonState();

            // Item templates take priority over equipment templates; only equipment shows the
            // level label.
            if (_entryData.ItemTemplateInfo != null)
            {
                UITools.Instance.HideGameObject(LblLevel.gameObject);
                LblName.text = _entryData.ItemTemplateInfo.Name;
                SpriteTools.Instance.SetTextureColorByRarity(TexFrame, _entryData.ItemTemplateInfo.Rarity, SprFrame);
            }
            else if (_entryData.PlayerEquipmentTemplateInfo != null)
            {
                UITools.Instance.ShowGameObject(LblLevel.gameObject);
                LblLevel.text = string.Format(_(@"LV{0}"), _entryData.PlayerEquipmentTemplateInfo.Level);
                LblName.text = _entryData.PlayerEquipmentTemplateInfo.Name;
                SpriteTools.Instance.SetTextureColorByRarity(TexFrame, _entryData.PlayerEquipmentTemplateInfo.Rarity, SprFrame);
            }

            var gameMoneyCost = ShopOperator.GameMoneyCost(_entryData.ShopItemInfoData.TemplateId);
            var realMoneyCost = ShopOperator.RealMoneyCost(_entryData.ShopItemInfoData.TemplateId);

            // A zero gold cost means the entry is priced in real money, e.g. gold 0 and real 50
            // shows "50" with the diamond sprite; any non-zero gold cost is shown with the gold
            // sprite, whatever the real cost is.
            if (gameMoneyCost == 0)
            {
                LblPrice.text = realMoneyCost.ToString(CultureInfo.InvariantCulture);
                SprMoneyIcon.spriteName = "diamond";
            }
            else
            {
                LblPrice.text = gameMoneyCost.ToString(CultureInfo.InvariantCulture);
                SprMoneyIcon.spriteName = "gold";
            }

            LblNum.text = string.Format(_(@"×{0}"), _entryData.ShopTemplateInfo.ItemCount);

            // Checked from the smallest threshold up, so the first match wins: a discount of 0.3
            // fails 0.1 and gets the blue badge, exactly 0.8 gets green, and 1.0 hides the badge.
            if (_entryData.ShopTemplateInfo.ItemDiscount <= 0.1)
            {
                UITools.Instance.ShowGameObject(SprDiscount.gameObject);
                SprDiscount.spriteName = "purple";
                LblDiscount.text = _(@"1折促销");
            }
            else if (_entryData.ShopTemplateInfo.ItemDiscount <= 0.5)
            {
                UITools.Instance.ShowGameObject(SprDiscount.gameObject);
                SprDiscount.spriteName = "blue";
                LblDiscount.text = _(@"5折促销");
            }
            else if (_entryData.ShopTemplateInfo.ItemDiscount <= 0.8)
            {
                UITools.Instance.ShowGameObject(SprDiscount.gameObject);
                SprDiscount.spriteName = "green";
                LblDiscount.text = _(@"8折促销");
            }
            else
            {
                UITools.Instance.HideGameObject(SprDiscount.gameObject);
                LblDiscount.text = _(@"就是不降价！！怎样！！");
            }

            // If neither template is present no icon load starts, and the previous icon stays on
            // the texture.
            if (_entryData.ItemTemplateInfo != null)
            {
                StartCoroutine(CoLoadIcon(TexIcon, _entryData.ItemTemplateInfo.Picture));
            }
            else if (_entryData.PlayerEquipmentTemplateInfo != null)
            {
                StartCoroutine(CoLoadIcon(TexIcon, _entryData.PlayerEquipmentTemplateInfo.PictureSmall));
            }
        }

        void UpdateBuyButtonState()
        {
            // Buying is disabled once the slot's sold flag is set.
            BtnBuy.isEnabled = !_entryData.ShopItemInfoData.HaveBeenSold;
        }

        IEnumerator CoLoadIcon(UITexture assetTexture, string assetId)
        {
            // Releases the texture currently on the widget before loading the new one.
            DestroyIcon();

            yield return StartCoroutine(
                ResourceManager.Instance.CoLoadResource<Texture2D, string>(
                    assetId,
                    (id, o, v, result, data) => {
                            assetTexture.mainTexture = o;
                            // Only the first texture loaded for an asset id is recorded in the
                            // shop's icon dictionary; later loads of the same id are not added
                            // again.
                            if (!_shopScript.IconsDictionary.ContainsKey(assetId))
                            {
                                _shopScript.IconsDictionary.Add(assetId, o);
                            }
                        }));
        }

        /// <summary>
        /// Hands the current icon back to the resource manager when the entry is destroyed.
        /// </summary>
        void OnDestroy()
        {
            DestroyIcon();
        }

        void DestroyIcon()
        {
            var tex = TexIcon.mainTexture;
            // The widget reference is cleared before the release, so it never points at a
            // destroyed texture; with no texture there is nothing to release.
            TexIcon.mainTexture = null;
            if (tex == null)
            {
                return;
            }
            ResourceManager.Instance.DestroyCachedResource(tex);
        }

        /// <summary>
        /// Shows the shop's details panel and fills it, passing true for equipment and false for
        /// items; with neither template the panel opens without an update.
        /// </summary>
        void btnEntry_Click(GameObject go)
        {
            UITools.Instance.ShowGameObject(_shopScript.ShopDetails.gameObject);
            if (_entryData.ItemTemplateInfo != null)
            {
                _shopScript.ShopDetails.UpdateData(_entryData, false);
            }
            else if (_entryData.PlayerEquipmentTemplateInfo != null)
            {
                _shopScript.ShopDetails.UpdateData(_entryData, true);
            }
        }

        void btnBuy_Click(GameObject go)
        {
            // A local check against the slot runs first, and the purchase request is only sent on
            // Success.
            var errorCode = GameManager.Instance.ShopLogic.CheckCanBuyShopItems(_entryData.ShopItemInfoData.Slot);
            if (errorCode == GameErrorCode.Success)
            {
                StartCoroutine(CoBuyShopItems());
            }
            else if ((int) errorCode == -2147475455)
            {
                EventSenders.LogicEventHolder.OnNeedMoreRealMoney();
            }
            else if ((int) errorCode == -2147475453)
            {
                UIManager.Instance.ShowMessageBox(_(@"金币不足"),
                    _(@"金币不足，是否前往购买金币？"), _(@"确定"),
                    _(@"取消"), false, false, true, JumpToBuyGameMoney);
            }
            else
            {
                // Any other code is turned into text by the game manager and shown for two
                // seconds.
                UIManager.Instance.ShowTipBox(
                    string.Format(_(@"{0}。"),
                    GameManager.Instance.GetGameErrorCodeString(errorCode)), 2f);
            }
        }

        void JumpToBuyGameMoney()
        {
            StartCoroutine(UIManager.Instance.CoShowUI("UI_BuyGameMoney", _shopScript));
        }

        IEnumerator CoBuyShopItems()
        {
            // The typed coroutine wrapper exposes both the running coroutine and its return value;
            // the shop's UpdateData is passed in as a callback for the buy logic.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.ShopLogic.CoBuyShopItems(_entryData.ShopItemInfoData.Slot,
                _shopScript.UpdateData));
            // ReturnValue is only read after the coroutine has finished.
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                UIManager.Instance.ShowTipBox(
                    string.Format(_(@"购买商品失败，{0}。"),
                    GameManager.Instance.GetGameErrorCodeString(co.ReturnValue)), 2f);
            }
            else
            {
                if (_entryData.ItemTemplateInfo != null)
                {
                    UIManager.Instance.ShowTipBox(
                        string.Format(_(@"获得[ff0000]{0}[-] [0000ff]×{1}[-]。"),
                        _entryData.ItemTemplateInfo.Name,
                        _entryData.ShopTemplateInfo.ItemCount), 2f);
                }
                else
                {
                    UIManager.Instance.ShowTipBox(
                        string.Format(_(@"获得[ff0000]{0}[-] [0000ff]×{1}[-]。"),
                         _entryData.PlayerEquipmentTemplateInfo.Name,
                         _entryData.ShopTemplateInfo.ItemCount), 2f);
                }

                // Reads the sold flag again so the buy button reflects the slot after the
                // purchase.
                UpdateBuyButtonState();
            }
        }
    }
}

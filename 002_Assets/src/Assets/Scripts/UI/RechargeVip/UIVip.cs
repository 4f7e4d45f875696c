/*
 * Drives a VIP privilege browser. InitData must run first: it caches the child widgets of four
 * reward slots, the VIP and box template lists and the player's current level. After that,
 * UpdateData renders one level's requirement text, privilege description, up to four box rewards
 * and the box purchase button. The arrow handlers step _viewVip through the level range and
 * rerender, and clicking a reward slot opens a detail popup for that slot of the box at _viewVip.
 * A purchase is first checked locally through RechargeLogic, then sent in a coroutine, and
 * BuyVipBoxCallback refreshes the button or shows the error.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;

namespace Assets.Scripts.UI.RechargeVip
{
    class UIVip : ExtendedMonoBehaviour
    {
        #region field

        public UILabel VipUILabel;
        public UILabel TipUILabel;
        public UILabel VipDescUILabel;

        public UIButton BtnArrowLeft;
        public UIButton BtnArrowRight;

        public GameObject BtnBuyBoxGameObject;
        public UIButton BtnBuyBoxUIButton;
        public UILabel BtnBuyMoneyUILabel;

        public UIPanel ScrollView;
        /// <summary>
        /// Scroll view position and clip offset captured in InitData, so that UpdateData can put
        /// the scroll view back where it started each time a level is shown.
        /// </summary>
        private Vector3 _scrollViewVector3;
        private Vector2 _svClipOffetXY;

        private List<VipTemplate> _vipTemplates;
        private List<VipBoxTemplate> _vipBoxTemplates;
        #endregion

        /// <summary>
        /// _viewVip is the level on screen and _currentVip the player's own level, both set in
        /// InitData; _minVip and _maxVip bound the arrows and UpdateData.
        /// </summary>
        private uint _viewVip;
        private uint _currentVip;
        private uint _minVip;
        private uint _maxVip;

        /// <summary>
        /// Id of the box last matched by UpdateData or UpdateBuyRechargeState, and the Id the buy
        /// click checks and sends. UpdateData resets it to empty first, so a level with no box
        /// leaves it empty.
        /// </summary>
        private string _vipBoxId;

        #region Box

        /// <summary>
        /// Parallel lists indexed by slot 0 to 3, filled by InitData from the children Item1 to
        /// Item4. Each star list holds the sprites s1 to s6 of one slot.
        /// </summary>
        readonly List<GameObject> _itemGameObjects = new List<GameObject>();
        readonly List<UISprite> _itemBgUISprites = new List<UISprite>();
        readonly List<UITexture> _itemIconUITextures = new List<UITexture>();
        readonly List<UITexture> _itemBorderUITextures = new List<UITexture>();
        readonly List<UISprite> _itemBorder6UISprites = new List<UISprite>();
        readonly List<UILabel> _itemNameUILabels = new List<UILabel>();
        readonly List<UISprite> _item1StarUISprites = new List<UISprite>();
        readonly List<UISprite> _item2StarUISprites = new List<UISprite>();
        readonly List<UISprite> _item3StarUISprites = new List<UISprite>();
        readonly List<UISprite> _item4StarUISprites = new List<UISprite>();

        /// <summary>
        /// Widgets of the detail popup that OnClickItemDetail fills and OnClickBtnDetailClose
        /// hides.
        /// </summary>
        public GameObject ItemDetailGameObject;
        public UITexture ItemIconUITexture;
        public UILabel ItemNameUILabel;
        public UILabel ItemDescripUILabel;
        public UITexture ItemBorderUITexture;
        public UISprite ItemBorder6UISprite;
        public UISprite ItemBgUISprite;

        public void OnClickBtnDetailClose()
        {
            ItemDetailGameObject.SetActive(false);
        }

        /// <summary>
        /// The slot index comes from the clicked object's name: "Item3" gives 2, so slot objects
        /// must keep the ItemN naming. The icon is copied from the slot rather than loaded again.
        /// </summary>
        public void OnClickItemDetail(GameObject go)
        {
            ItemDetailGameObject.SetActive(true);
            //Update depth
            var baseD = transform.GetComponent<UIPanel>().depth / 1000 * 1000;
            UIPanel p = ItemDetailGameObject.GetComponent<UIPanel>();
            p.depth = baseD + (p.depth % 1000); 

            int index = int.Parse(go.name.Replace("Item", string.Empty)) - 1;
            ItemIconUITexture.mainTexture = _itemIconUITextures[index].mainTexture;

            // Every box at _viewVip is visited and the last match wins. An id with neither prefix
            // leaves the popup texts from the previous click.
            foreach (var vipBoxT in _vipBoxTemplates)
            {
                if (vipBoxT.RequireVipLevel != _viewVip) continue;
                var itemId = vipBoxT.Items[index].TemplateId;
                if (itemId.StartsWith("pm"))
                {
                    var pt = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(itemId);
                    ItemNameUILabel.text = pt.Name;
                    ItemDescripUILabel.text = pt.Description;
                    CommonUtility.SetBorderColor(UIBase.HSBShader, ItemBorderUITexture, ItemBorder6UISprite, pt.Rarity);
                    SpriteTools.Instance.SetIconBGByRarity(ItemBgUISprite, pt.Rarity);
                }
                else if (itemId.StartsWith("item"))
                {
                    var it = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(itemId);
                    ItemNameUILabel.text = it.Name;
                    ItemDescripUILabel.text = it.Discribe;
                    CommonUtility.SetBorderColor(UIBase.HSBShader, ItemBorderUITexture, ItemBorder6UISprite, it.Rarity);
                    SpriteTools.Instance.SetIconBGByRarity(ItemBgUISprite, it.Rarity);
                }
            }
        }

        #endregion

        /// <summary>
        /// Expects vipTemplates to be non-empty and ordered by Level, because its first and last
        /// entries become the range bounds. Child paths are resolved once here and reused by every
        /// later update.
        /// </summary>
        public void InitData(List<VipTemplate> vipTemplates, List<VipBoxTemplate> vipBoxTemplates, uint currentVip)
        {
            //background
            _scrollViewVector3 = ScrollView.transform.localPosition;
            _svClipOffetXY = ScrollView.clipOffset;

            //VIP礼包图片
            for (int i = 0; i < 4; i++)
            {
                _itemGameObjects.Add(transform.Find("Item" + (i + 1)).gameObject);
                _itemBgUISprites.Add(transform.Find("Item" + (i + 1)).GetComponent<UISprite>());
                _itemIconUITextures.Add(transform.Find("Item" + (i + 1) + "/Icon").GetComponent<UITexture>());
                _itemBorder6UISprites.Add(transform.Find("Item" + (i + 1) + "/Border6").GetComponent<UISprite>());
                _itemBorderUITextures.Add(transform.Find("Item" + (i + 1) + "/Border").GetComponent<UITexture>());
                _itemNameUILabels.Add(transform.Find("Item" + (i + 1) + "/Name").GetComponent<UILabel>());
            }

            // Each slot has six star sprites. UpdateBox passes a count to
            // CommonUtility.SetSpriteListEnable for the slot's list.
            for (int j = 0; j < 6; j++)
            {
                _item1StarUISprites.Add(transform.Find("Item1/Container/s" + (j + 1)).GetComponent<UISprite>());
                _item2StarUISprites.Add(transform.Find("Item2/Container/s" + (j + 1)).GetComponent<UISprite>());
                _item3StarUISprites.Add(transform.Find("Item3/Container/s" + (j + 1)).GetComponent<UISprite>());
                _item4StarUISprites.Add(transform.Find("Item4/Container/s" + (j + 1)).GetComponent<UISprite>());
            }

            _vipTemplates = vipTemplates;
            _vipBoxTemplates = vipBoxTemplates;
            _viewVip = _currentVip = currentVip;

            _minVip = _vipTemplates[0].Level;
            _maxVip = _vipTemplates[_vipTemplates.Count - 1].Level;

            OnClickBtnDetailClose();
        }

        /// <summary>
        /// Slots beyond the box's item count are hidden and left as they were. Ids starting with pm
        /// are read as Pokemon templates and get a star count equal to their rarity; ids starting
        /// with item use item templates and get zero. Any other id keeps rarity 1, with an empty
        /// name and an empty picture.
        /// </summary>
        void UpdateBox(int index, List<TemplateWithCount> twcList)
        {
            _itemGameObjects[index].SetActive(index < twcList.Count);

            if (index >= twcList.Count)
            {
                return;
            }

            bool isPm = false;

            var templateId = twcList[index].TemplateId;
            var rarity = (byte)1;
            var picLittle = string.Empty;
            var name = string.Empty;

            if (templateId.StartsWith("pm"))
            {
                isPm = true;
                var pt = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(templateId);
                rarity = pt.Rarity;
                picLittle = pt.PictureLittle;
                name = pt.Name;
            }
            else if (templateId.StartsWith("item"))
            {
                var it = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(templateId);
                rarity = it.Rarity;
                picLittle = it.Picture;
                name = it.Name;
            }

            SpriteTools.Instance.SetIconBGByRarity(_itemBgUISprites[index], rarity);
            CommonUtility.SetBorderColor(UIBase.HSBShader, _itemBorderUITextures[index], _itemBorder6UISprites[index], rarity);

            // Name and count go on two lines; a count of 5 adds the second line X5.
            _itemNameUILabels[index].text = name + "\nX" + twcList[index].Count;

            //Icon
            StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, int>(picLittle,
                (id, o, version, result, data) =>
                {
                    // The slot index travels as the load's data argument, so the callback writes
                    // to the slot it was started for. A failed load keeps the old texture, and a
                    // successful one releases it through FreeItemData before assigning the new
                    // one.
                    if (result != ResourceLoadResult.Success) return;
                    FreeItemData(data);
                    _itemIconUITextures[data].mainTexture = o;
                },
                true, false, false, index));

            //Stars
            int n = isPm ? rarity : 0;
            // Picks the star list for this slot; n is zero for non-Pokemon rewards.
            switch (index)
            {
                case 0:
                    CommonUtility.SetSpriteListEnable(_item1StarUISprites, n);
                    break;
                case 1:
                    CommonUtility.SetSpriteListEnable(_item2StarUISprites, n);
                    break;
                case 2:
                    CommonUtility.SetSpriteListEnable(_item3StarUISprites, n);
                    break;
                case 3:
                    CommonUtility.SetSpriteListEnable(_item4StarUISprites, n);
                    break;
            }
        }

        /// <summary>
        /// Levels outside _minVip to _maxVip, and calls made before InitData, are ignored. If no
        /// VipTemplate has this level, the first template supplies the texts.
        /// </summary>
        public void UpdateData(uint vipLevel)
        {
            if (_vipTemplates == null || vipLevel < _minVip || vipLevel > _maxVip) return;
            _vipBoxId = string.Empty;
            //label
            VipTemplate vt = _vipTemplates[0];
            foreach (var template in _vipTemplates)
            {
                if (template.Level != vipLevel) continue;
                vt = template;
            }

            const string tipStr = "累计充值 {0} 钻石即可享受该级特权\nVIP {1} 礼包";

            // From level 1 upward the description starts with a line naming the level below, so
            // level 3 names level 2; level 0 gets no such line.
            var payTip = vipLevel > 0 ? string.Format(_("包含VIP {0} 全部特权"), vipLevel - 1) + "\n" : string.Empty;
            VipUILabel.text = string.Empty + vipLevel;
            TipUILabel.text = string.Format(_(tipStr), vt.RealMoney, vipLevel);
            // Full-width semicolons in the privilege text become line breaks.
            VipDescUILabel.text = payTip + vt.PrivilegeDescription.Replace("；", "\n");

            VipBoxTemplate vip = null;
            // Every box with the matching level redraws all four slots, so if several match, the
            // last one is shown and its Id is kept.
            foreach (var p in _vipBoxTemplates)
            {
                if (p.RequireVipLevel != vipLevel) continue;
                vip = p;
                _vipBoxId = vip.Id;

                for (var i = 0; i < 4; i++)
                {
                    UpdateBox(i, p.Items);
                }
            }

            //button
            BtnBuyBoxGameObject.SetActive(vipLevel <= _currentVip);
            // The buy button appears only for levels the player has reached. It is enabled, and
            // _btnBuyReady set, only when RechargeLogic has no purchase record for this box.
            if (vipLevel <= _currentVip)
            {
                var gameManager = GameManager.Instance;
                BtnBuyMoneyUILabel.text = string.Empty + vip.ConsumeRealMoney;
                bool hasBuyRechargeRecord = gameManager.RechargeLogic.InBuyVipBoxRecords(_vipBoxId);
                CommonUtility.SetUiButtonActive(BtnBuyBoxUIButton, !hasBuyRechargeRecord);
                _btnBuyReady = !hasBuyRechargeRecord;
            }

            // Restores the scroll view saved in InitData, so each level's description starts from
            // the same position.
            ScrollView.transform.localPosition = _scrollViewVector3;
            ScrollView.clipOffset = new Vector2(_svClipOffetXY.x, _svClipOffetXY.y);

            // Arrows are disabled at the ends of the range; OnClickBtnLeft and OnClickBtnRight
            // also guard the ends themselves.
            CommonUtility.SetUiButtonActive(BtnArrowLeft, vipLevel != _minVip);
            CommonUtility.SetUiButtonActive(BtnArrowRight, vipLevel != _maxVip);
        }

        /// <summary>
        /// Clears slot i's texture before passing the old one to
        /// ResourceManager.DestroyCachedResource; an empty slot is skipped.
        /// </summary>
        void FreeItemData(int i)
        {
            var tempRes = _itemIconUITextures[i].mainTexture;
            _itemIconUITextures[i].mainTexture = null;
            if (tempRes != null)
            {
                ResourceManager.Instance.DestroyCachedResource(tempRes);
            }
        }

        /// <summary>
        /// Same release for all four slots, run from OnDestroy.
        /// </summary>
        void FreeRes()
        {
            for (int i = 0; i < 4; i++)
            {
                var tempRes = _itemIconUITextures[i].mainTexture;
                _itemIconUITextures[i].mainTexture = null;
                if (tempRes != null)
                {
                    ResourceManager.Instance.DestroyCachedResource(tempRes);
                }
            }
        }

        void OnDestroy()
        {
            FreeRes();
        }

        void Start()
        {

        }

        /// <summary>
        /// Runs after a successful purchase: it finds the box for _viewVip again and sets the
        /// button from the purchase record.
        /// </summary>
        void UpdateBuyRechargeState()
        {
            VipBoxTemplate vip = null;
            foreach (var p in _vipBoxTemplates)
            {
                if (p.RequireVipLevel != _viewVip) continue;
                vip = p;
                _vipBoxId = vip.Id;
            }
            bool hasBuyRechargeRecord = GameManager.Instance.RechargeLogic.InBuyVipBoxRecords(_vipBoxId);
            CommonUtility.SetUiButtonActive(BtnBuyBoxUIButton, !hasBuyRechargeRecord);
            _btnBuyReady = !hasBuyRechargeRecord;
        }
        /// <summary>
        /// On success, the tip names the RequireVipLevel of the box whose Id is in _vipBoxId, or 0
        /// if none matches. On failure, the text for the error code is shown.
        /// </summary>
        void BuyVipBoxCallback(GameErrorCode gec, string vipBoxId)
        {
            if (gec == GameErrorCode.Success)
            {
                UpdateBuyRechargeState();
                int n = 0;
                foreach (var p in _vipBoxTemplates)
                {
                    if (p.Id != _vipBoxId) continue;
                    n = p.RequireVipLevel;
                }
                UIManager.Instance.ShowTipBox(_("获得Vip " + n + "礼包！"), 2f);
            }
            else
            {
                UIManager.Instance.ShowMessageBox(_("购买失败"), GameManager.Instance.GetGameErrorCodeString(gec),
                    _("确定"), _("取消"), true, true, false, null, null);
            }
        }
        /// <summary>
        /// Gates OnClickBtnBuyGift. UpdateData and UpdateBuyRechargeState set it from the purchase
        /// record.
        /// </summary>
        bool _btnBuyReady = true;
        /// <summary>
        /// CheckBuyVipBox runs first, so a failing check shows the error without sending anything.
        /// Only a passing check starts the send coroutine, which reports back through
        /// BuyVipBoxCallback.
        /// </summary>
        public void OnClickBtnBuyGift()
        {
            if (!_btnBuyReady) return;
            var rechargeLogic = GameManager.Instance.RechargeLogic;
            //check
            var gec = rechargeLogic.CheckBuyVipBox(_vipBoxId);
            if (gec != GameErrorCode.Success)
            {
                UIManager.Instance.ShowMessageBox(_("购买失败"), GameManager.Instance.GetGameErrorCodeString(gec),
                    _("确定"), _("取消"), true, true, false, null, null);
                return;
            }

            //send
            StartCoroutine(rechargeLogic.CoSendBuyVipBoxMsg(_vipBoxId, BuyVipBoxCallback));
        }

        /// <summary>
        /// The bound check comes before the decrement, so a _minVip of 0 never wraps the unsigned
        /// value.
        /// </summary>
        public void OnClickBtnLeft()
        {
            if (_viewVip == _minVip) return;
            _viewVip--;
            UpdateData(_viewVip);
        }

        /// <summary>
        /// Mirror of OnClickBtnLeft, stopping at _maxVip.
        /// </summary>
        public void OnClickBtnRight()
        {
            if (_viewVip == _maxVip) return;
            _viewVip++;
            UpdateData(_viewVip);
        }
    }
}

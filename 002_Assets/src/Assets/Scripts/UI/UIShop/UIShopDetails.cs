/*
 * Shows the detail popup for one shop entry. UIShop gives it a reference to itself, and UpdateData
 * then fills the title, level or stars, part, description, rarity frame and icon, choosing between
 * the equipment template and the item template. Each icon load first releases the previous texture
 * and records the new one in the shop's icon cache. The exit button only hides the panel.
 */
using Assets.Scripts.UI.Tools;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using UnityEngine;

namespace Assets.Scripts.UI.UIShop
{
    class UIShopDetails : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Set by UIShop in Awake. CoLoadIcon uses it to record icons in the shop's cache, so it
        /// must be set before UpdateData runs.
        /// </summary>
        private UIShop _shopScript;
        public UIButton BtnExit;
        public UILabel LblTitle;
        public UITexture TexIcon;
        public UISprite SprStar;
        public UISprite SprFrame;
        public UITexture TexFrame;
        public UILabel LblNum;
        public UILabel LblPart;
        public UILabel LblIntro;

        #region UI初始化
        private void Awake()
        {
            UIEventListener.Get(BtnExit.gameObject).onClick = btnExit_Click;
        }
        #endregion UI初始化

        #region 基础设置
        internal void SetBackpackScript(UIShop shopScript)
        {
            _shopScript = shopScript;
        }

        internal void UpdateData(ShopOperations.ShopItemInfoDetails shopItemInfoDetails, bool isPlayerEqu)
        {
            // Both the level label and the star are hidden first, and the branch below shows only
            // the one that fits.
            UITools.Instance.HideGameObject(LblNum.gameObject
                                           , SprStar.gameObject);
            //设置显示的内容
            if (isPlayerEqu)
            {
                //显示等级
                UITools.Instance.ShowGameObject(LblNum.gameObject);
                //名称
                LblTitle.text = shopItemInfoDetails.PlayerEquipmentTemplateInfo.Name;
                // Equipment shows its level here; its real stats are rolled at random, so only a
                // fixed intro text is shown.
                LblNum.text = string.Format(_("LV.{0}"), shopItemInfoDetails.PlayerEquipmentTemplateInfo.Level);
                LblPart.text = CommonUtility.GetEquipPartName(shopItemInfoDetails.PlayerEquipmentTemplateInfo.Part);
                LblIntro.text = _("随机生成属性");
                //品质
                SpriteTools.Instance.SetTextureColorByRarity(TexFrame, shopItemInfoDetails.PlayerEquipmentTemplateInfo.Rarity, SprFrame);
                //图标
                StartCoroutine(CoLoadIcon(shopItemInfoDetails.PlayerEquipmentTemplateInfo.PictureSmall));
            }
            else
            {
                //显示星星
                UITools.Instance.ShowGameObject(SprStar.gameObject);
                //名称
                LblTitle.text = shopItemInfoDetails.ItemTemplateInfo.Name;
                // The star sprite is 29 units wide per rarity step; for example, rarity 3 gives a
                // width of 87.
                SprStar.width = 29 * shopItemInfoDetails.ItemTemplateInfo.Rarity;
                // Plain items have no equipment part, so the label is blanked to clear text left
                // from an earlier equipment entry.
                LblPart.text = string.Empty;
                LblIntro.text = shopItemInfoDetails.ItemTemplateInfo.Discribe;
                //品质
                SpriteTools.Instance.SetTextureColorByRarity(TexFrame, shopItemInfoDetails.ItemTemplateInfo.Rarity, SprFrame);
                //图标
                StartCoroutine(CoLoadIcon(shopItemInfoDetails.ItemTemplateInfo.Picture));
            }
        }

        /// <summary>
        /// 加载基础图标
        /// </summary>
        private IEnumerator CoLoadIcon(string assetId)
        {
            // Releases the texture from the previous entry before loading the new one.
            DestroyTexture();
            yield return
                StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) =>
                {
                    TexIcon.mainTexture = o;
                    // The check stops Add from throwing when the same asset is loaded again for
                    // another entry.
                    if (!_shopScript.IconsDictionary.ContainsKey(assetId))
                    {
                        _shopScript.IconsDictionary.Add(assetId, o);
                    }
                }, true, false, false));
        }

        void OnDestroy()
        {
            DestroyTexture();
        }

        private void DestroyTexture()
        {
            // The texture is taken off the widget before it is released, so the widget never
            // points at a released resource; an empty widget does nothing.
            var oldTexture = TexIcon.mainTexture;
            TexIcon.mainTexture = null;
            if (oldTexture == null)
            {
                return;
            }

            ResourceManager.Instance.DestroyCachedResource(oldTexture);
        }
        #endregion 基础设置

        private void btnExit_Click(GameObject go)
        {
            // Only hides the panel; the icon stays loaded until the next UpdateData or OnDestroy.
            UITools.Instance.HideGameObject(gameObject);
        }
    }
}
